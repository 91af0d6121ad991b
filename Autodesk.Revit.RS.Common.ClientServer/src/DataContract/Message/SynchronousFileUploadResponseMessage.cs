/*
 * Upload response that adds a stream GUID header to the base response, which carries the file id.
 */
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "SynchronousFileUploadResponseMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class SynchronousFileUploadResponseMessage : Social.Services.Files.ServiceContracts.Client.Internals.SynchronousFileUploadResponseMessage
    {
        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public GUIDValue StreamGuid
        {
            get;
            set;
        }

        public SynchronousFileUploadResponseMessage()
        {

        }

        /// <summary>
        /// Hands fileId to the base response and keeps streamGuid as the header value; the
        /// parameterless constructor leaves it unset.
        /// </summary>
        public SynchronousFileUploadResponseMessage(string fileId, GUIDValue streamGuid)
            : base(fileId)
        {
            StreamGuid = streamGuid;
        }
    }
}
