/*
 * Upload lifecycle states. Unknown is zero, so it is the value of an unset status.
 */
namespace Autodesk.Social.Services.Files.Repository
{
	public enum UploadStatus
	{
		Unknown = 0,
		Uploading = 1,
		Processing = 2,
		UploadComplete = 3
	}
}
