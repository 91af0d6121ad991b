/*
 * Deletes abandoned upload versions, using the given file repository and file storage.
 */
namespace Autodesk.Social.Services.Files.Internals
{
	public interface IAbandonedUploadChecker
	{
		void DeleteAbandonedVersions(Services.Files.Repository.IFileRepository fileRepository, IFileStorage<SaveFileCallbackContext> fileStorage);
	}
}
