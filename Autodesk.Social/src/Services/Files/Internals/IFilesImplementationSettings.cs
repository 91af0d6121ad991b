/*
 * Settings for a temporary path and the largest allowed synchronous upload.
 */
namespace Autodesk.Social.Services.Files.Internals
{

	public interface IFilesImplementationSettings
	{
		string TempPath { get; }

		long MaxSynchronousUploadSize { get; }
	}
}
