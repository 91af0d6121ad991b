/*
 * Serializable kinds of model data resource, numbered 0 to 15, with Invalid at -1. The numbering
 * differs from ModelDataStreamType: ContentDocuments is 3 here but mdstContentDocuments is 9.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract(Name = "ModelDataResourceType", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public enum ModelDataResourceType
    {
        [EnumMember]
        Invalid = -1,
        [EnumMember]
        GlobalData = 0,
        [EnumMember]
        HistoryTable,
        [EnumMember]
        ElementTable,
        [EnumMember]
        ContentDocuments,
        [EnumMember]
        WorksetTable,
        [EnumMember]
        IncrementTable,
        [EnumMember]
        Formats,
        [EnumMember]
        Contents,
        [EnumMember]
        Preview,
        [EnumMember]
        BasicFileInfo,
        [EnumMember]
        TransmissionData,
        [EnumMember]
        ProjectInformation,
        [EnumMember]
        ElementStream,
        [EnumMember]
        PermissionsData,
        [EnumMember]
        BackupElementsAndWorksetsPermissionData,
        [EnumMember]
        LinkData,
        /// <summary>
        /// First and Last bound the range 0 to 15, so a loop between them visits every kind and
        /// skips Invalid.
        /// </summary>
        First = GlobalData,
        Last = LinkData,
    }
}
