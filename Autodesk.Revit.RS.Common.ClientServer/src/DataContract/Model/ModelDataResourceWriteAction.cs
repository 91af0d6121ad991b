/*
 * Serializable action for a resource write, fixed at Add 0, Update 1 and Delete 2.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "ModelDataResourceWriteAction", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum ModelDataResourceWriteAction
    {
        [EnumMember]
        Add = 0,
        [EnumMember]
        Update = 1,
        [EnumMember]
        Delete = 2
    }
}
