/*
 * Reply to a write request with two headers, a file id and a stream GUID, and no body.
 */
using System.ServiceModel;

using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "WriteDataResponseMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class WriteDataResponseMessage 
    {
        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public string FileId
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public GUIDValue StreamGuid
        {
            get;
            set;
        }

        public WriteDataResponseMessage() { }

        /// <summary>
        /// The streamName argument becomes FileId; the parameterless constructor leaves both
        /// headers unset.
        /// </summary>
        public WriteDataResponseMessage(string streamName, GUIDValue streamGuid)
        {
            FileId = streamName;
            StreamGuid = streamGuid;
        }
    }
}
