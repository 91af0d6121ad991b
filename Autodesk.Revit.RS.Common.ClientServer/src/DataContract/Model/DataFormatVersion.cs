/*
 * Serializable format levels numbered from 0 (First) to 4 (HaveLinkDataStream). Latest is an alias
 * for 4 and has no EnumMember attribute of its own.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "DataFormatVersion", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum DataFormatVersion
    {
        [EnumMember]
        First = 0,
        [EnumMember]
        HaveContentDocumentsStream,
        [EnumMember]
        HaveTransmissionDataStream,
        [EnumMember]
        HaveProjectInformationStream,
        [EnumMember]
        HaveLinkDataStream,
        Latest = HaveLinkDataStream
    }
}
