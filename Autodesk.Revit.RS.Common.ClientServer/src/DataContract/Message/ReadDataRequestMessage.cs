/*
 * Request to read one model data resource. It extends the session-token request with a data access
 * token and a description of the resource to read, and both are sent as message headers rather
 * than in the body.
 */
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "ReadDataRequestMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class ReadDataRequestMessage : ModelSessionTokenRequestMessage
    {
        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataAccessToken DataAccessToken
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataResourceInfo ResourceInfoToRead
        {
            get;
            set;
        }

        public override string ToString()
        {
            // When ResourceInfoToRead is null the id part is empty, giving text that ends in
            // "ResourceId=)".
            return string.Format("ReadDataRequestMessage({0}, ResourceId={1})", base.ToString(), ResourceInfoToRead == null ? string.Empty : ResourceInfoToRead.ResourceId.ToString());
        }
    }
}
