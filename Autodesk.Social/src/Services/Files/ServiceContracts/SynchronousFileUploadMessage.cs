/*
 * One-call upload request. The application id, scoping id, declared content length and attributes
 * go as message headers, and the file contents go as the streamed body.
 * FileUploadServiceClient.SynchronousUpload passes these fields to the service call one by one.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;
	using System.Collections.Generic;
	using System.IO;

    [System.ServiceModel.MessageContractAttribute()]
	public class SynchronousFileUploadMessage
	{
		[System.ServiceModel.MessageHeaderAttribute()]
		public string ApplicationId { get; set; }

		[System.ServiceModel.MessageHeaderAttribute()]
		public string ScopingId { get; set; }

		[System.ServiceModel.MessageHeaderAttribute()]
		public long ContentLength { get; set; }

		[System.ServiceModel.MessageHeaderAttribute()]
		public Dictionary<string, object> Attributes { get; set; }
		
		[System.ServiceModel.MessageBodyMemberAttribute()]
		public Stream Stream { get; set; }
	}
}
