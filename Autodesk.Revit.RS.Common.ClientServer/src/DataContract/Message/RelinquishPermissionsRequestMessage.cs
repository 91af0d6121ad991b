/*
 * Request to give up permissions. The client's local model version and a base permissions
 * transaction id travel as headers, and the relinquish operation data travels as the message body.
 */
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "RelinquishPermissionsRequestMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class RelinquishPermissionsRequestMessage : ModelSessionTokenRequestMessage
    {
        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelVersion LocalModelVersion
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public PermissionsTransactionId BasePermTransactionId
        {
            get;
            set;
        }

        /// <summary>
        /// The only body member, placed first by Order 0, while the other two values are headers.
        /// </summary>
        [MessageBodyMember(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", Order = 0)] 
        public RelinquishPermissionsOperationData RelinquishPermissionsData
        {
            get;
            set;
        }
    }
}
