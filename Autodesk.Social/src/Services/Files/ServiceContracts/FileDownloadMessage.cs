/*
 * Download request that carries only the file id, sent as a message header.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;

	[System.ServiceModel.MessageContract]
	public class FileDownloadMessage
	{

		[System.ServiceModel.MessageHeader]
		public string FileId { get; set; }

	}
}
