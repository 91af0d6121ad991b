/*
 * The files service surface. UploadStart returns a string id, which the chunk, finish and abort
 * calls take as uploadId, so a chunked upload is tied together by that id. SynchronousUpload sends
 * a whole file in one message. Stored files are then read, fetched by id, updated, deleted, or
 * found by attribute values within an application and scoping id.
 */
namespace Autodesk.Social.Services.Files
{
	using System.Collections.Generic;

	public interface IFiles
	{
		string UploadStart(string applicationId, string scopingId, long contentLength,
		                   Dictionary<string, object> attributes, string finishedCallbackUrl);

        void UploadChunk(string uploadId, System.IO.Stream chunkStream);

        void UploadFinish(string uploadId);

		ServiceContracts.SynchronousFileUploadResponseMessage SynchronousUpload(ServiceContracts.SynchronousFileUploadMessage message);

		ServiceContracts.FileDownloadMessageStream GetFileContents(string fileId);

        void AbortUpload(string uploadId);

        ServiceContracts.FileElement GetFileById(string id);

        void DeleteFile(string id);

        void UpdateFileAttributes(string fileId, Dictionary<string, object> newAttributeValues);

        IEnumerable<ServiceContracts.FileElement> GetFilesThatMatchAttributes(string applicationId, string scopingId,
                                                                               IDictionary<string, object> attributeValuesToMatch);
	}
}
