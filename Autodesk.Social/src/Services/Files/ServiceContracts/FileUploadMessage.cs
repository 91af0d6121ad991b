/*
 * Chunk upload message. The upload id travels in a header, and the chunk data is the streamed
 * body.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using System.IO;

    [System.ServiceModel.MessageContractAttribute()]
	public class FileUploadMessage
	{
		[System.ServiceModel.MessageHeaderAttribute()]
		public string UploadId { get; set; }

		[System.ServiceModel.MessageBodyMemberAttribute()]
		public Stream Stream { get; set; }
	}
}
