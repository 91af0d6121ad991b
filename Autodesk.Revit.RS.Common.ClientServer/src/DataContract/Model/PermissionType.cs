/*
 * Serializable permission kinds. Unspecified is 0 and lies outside the range from
 * FirstPermissionType (1) to LastPermissionType (4).
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "PermissionType", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum PermissionType
    {
        [EnumMember]
        Unspecified = 0,
        [EnumMember]
        User = 1,
        [EnumMember]
        Element = 2,
        [EnumMember]
        Workset = 3,
        [EnumMember]
        Request = 4,

        FirstPermissionType = User,
        LastPermissionType = Request
    }
}
