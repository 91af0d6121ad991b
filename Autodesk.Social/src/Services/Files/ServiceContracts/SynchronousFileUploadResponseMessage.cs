/*
 * Reply to a one-call upload, carrying the new file's id in a message header.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{
	using Autodesk.Social.Services.Files.ServiceContracts;

    [System.ServiceModel.MessageContractAttribute()]
	public class SynchronousFileUploadResponseMessage
	{
		[System.ServiceModel.MessageHeaderAttribute]
		public string FileId { get; set; }
	}
}
