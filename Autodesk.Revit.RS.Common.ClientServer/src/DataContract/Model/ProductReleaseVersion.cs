/*
 * Serializable release levels numbered 0 to 4 in release order. Latest is an alias for Version2017
 * (4) and has no EnumMember of its own.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "ProductReleaseVersion", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum ProductReleaseVersion
    {
        [EnumMember]
        VersionPre2014 = 0,
        [EnumMember]
        Version2014,
        [EnumMember]
        Version2015,
        [EnumMember]
        Version2016,
        [EnumMember]
        Version2017,
        Latest = Version2017,
    }
}
