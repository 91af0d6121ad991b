/*
 * Upload request that adds a session token and a data access token as headers. It derives the
 * target model from the base message's ScopingId, which has to parse as a GUID. ModelSessionToken
 * joins that derived identity with the session token's fields.
 */
using System;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "SynchronousFileUploadRequestMessage", WrapperNamespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class SynchronousFileUploadRequestMessage : SynchronousFileUploadMessage, IServiceSessionToken, IModelIdentityExtractor
    {
        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ServiceSessionToken SessionToken
        {
            get;
            set;
        }

        [MessageHeader(Namespace = "http://Autodesk.Revit.RS.Common.ClientServer.DataContract.Message")]
        public ModelDataAccessToken DataAccessToken
        {
            get;
            set;
        }

        /// <summary>
        /// Any failure to build the GUID, such as a null or malformed ScopingId, returns
        /// ModelIdentity.InvalidModelIdentity instead of throwing.
        /// </summary>
        public ModelIdentity extractModelIdentity()
        {
            try
            {
                var identityUUID = new Guid(ScopingId);
                return new ModelIdentity(new GUIDValue(identityUUID));
            }
            catch (Exception)
            {
                return ModelIdentity.InvalidModelIdentity;
            }
        }

        public ServiceModelSessionToken ModelSessionToken
        {
            get
            {
                // A new token is built on every read, so SessionToken must already be set. The
                // seventh argument is always the empty string.
                return new ServiceModelSessionToken(extractModelIdentity(), SessionToken.UserName, SessionToken.SSO_UserName, SessionToken.SSO_AccessToken, SessionToken.ClientMachineName, SessionToken.OperationGUID, string.Empty, SessionToken.AccountGUID, SessionToken.ProjectGUID);
            }
        }
    }
}
