/*
 * Outcome of an upload. Success is zero, so it is the default value.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{
	public enum UploadFinishResult
	{
		Success = 0,
		Error = 1,
		Aborted = 2
	}
}
