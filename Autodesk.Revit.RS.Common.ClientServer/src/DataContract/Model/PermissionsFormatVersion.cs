/*
 * Serializable permissions format levels from 0 to 3. AddModifierField and UseTransaction share
 * the value 1, so a stored 1 cannot tell them apart. Latest aliases 3.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "PermissionsFormatVersion", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum PermissionsFormatVersion
    {
        [EnumMember]
        First = 0,
        [EnumMember]
        AddModifierField = 1,
        [EnumMember]
        UseTransaction = 1,
        [EnumMember]
        AddReadableElementInfoInRequest = 2,
        [EnumMember]
        AddPermissionsData = 3,
        Latest = AddPermissionsData
    }
}
