/*
 * Serializable model location. It has no zero member, so an unset value matches neither Server nor
 * Cloud.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "ModelLocationType", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum ModelLocationType
    {
        [EnumMember]
        Server = 1,
        [EnumMember]
        Cloud = 2
    }
}
