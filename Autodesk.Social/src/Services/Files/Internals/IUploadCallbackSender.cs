/*
 * Reports an upload's finish result for a given save-file callback context.
 */
namespace Autodesk.Social.Services.Files.Internals
{
	public interface IUploadCallbackSender
	{
		void MakeCallback(SaveFileCallbackContext context, ServiceContracts.UploadFinishResult result);
	}
}
