/*
 * Serializable read modes from 0 to 3: latest or full revisions, each in a plain and a verbose
 * form.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [DataContract(Name = "ReadDataOption", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.ModelAccess")]
    public enum ReadDataOption
    {
        [EnumMember]
        LatestRevisions = 0,

        [EnumMember]
        LatestRevisionsVerbose,

        [EnumMember]
        FullRevisions,

        [EnumMember]
        FullRevisionsVerbose
    }
}
