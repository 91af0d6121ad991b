/*
 * Client-side wrapper for the upload service. Each method creates a new
 * Internals.FileUploadServiceClient, makes exactly one call and then closes it, so no channel is
 * shared between calls. On any exception the client is aborted and the same exception is rethrown.
 * UploadChunk and SynchronousUpload unpack or wrap message objects around the inner client's
 * calls.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts.Client {
    using System.Collections.Generic;
    using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

    public class FileUploadServiceClient :  Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.IFileUploadService {
        
        public void AbortUpload(string uploadId) {
            // The string selects the client endpoint configuration named upload; every method here
            // uses the same one.
            Internals.FileUploadServiceClient client = new Internals.FileUploadServiceClient("upload");
            try {
                client.AbortUpload(uploadId);
                // Close is inside the try, so a failure while closing also reaches the Abort path.
                client.Close();
            }
            catch (System.Exception) {
                // Abort is used instead of Close, since closing a faulted channel throws again and
                // would hide the first exception. A bare throw keeps the original stack trace.
                client.Abort();
                throw;
            }
        }

        public SynchronousFileUploadResponseMessage SynchronousUpload (SynchronousFileUploadMessage request)
        {
            Internals.FileUploadServiceClient client = new Internals.FileUploadServiceClient ("upload");
            try
            {
				// The message fields are passed as separate arguments, and the returned string
				// becomes the response FileId.
				string fileId = client.SynchronousUpload (request.ApplicationId, request.Attributes, request.ContentLength, request.ScopingId, request.Stream);

				var retVal = new SynchronousFileUploadResponseMessage {
					FileId = fileId,
				};
            	
                // The response is returned only after the channel has closed without error.
                client.Close ();

				return retVal;


            }
            catch (System.Exception)
            {
                client.Abort ();
                throw;
            }
        }
        
        public string UploadStart(string applicationId, string scopingId, long contentLength, System.Collections.Generic.Dictionary<string, object> attributes, string finishedCallbackUrl) {
            Internals.FileUploadServiceClient client = new Internals.FileUploadServiceClient("upload");
            try {
				string fileId = client.UploadStart(applicationId, scopingId, contentLength, attributes, finishedCallbackUrl);
                client.Close();
                return fileId;
            } catch (System.Exception) {
                client.Abort();
                throw;
            }
        }

		public UploadChunkResponse UploadChunk(FileUploadMessage request)
        {
			var client = new Internals.FileUploadServiceClient("upload");
            try
            {
                client.UploadChunk(request.UploadId, request.Stream);
                client.Close();
				// A new empty response is returned; it carries nothing from the call.
				return new UploadChunkResponse();
            }
            catch (System.Exception)
            {
                client.Abort();
                throw;
            }
        }

		public void UploadFinish(string uploadId) {
            Internals.FileUploadServiceClient client = new Internals.FileUploadServiceClient("upload");
            try {
                client.UploadFinish(uploadId);
                client.Close();
            } catch (System.Exception) {
                client.Abort();
                throw;
            }
        }

    }
    
    
}
