/*
 * Timing settings for abandoned uploads: how often to check, and two upload timeouts.
 */
namespace Autodesk.Social.Services.Files.Internals
{

	internal interface IAbandonedUploadSettings
	{
		System.TimeSpan AbandonedUploadCheckFrequency { get; }

		System.TimeSpan UploadingToFileManagerTimeout { get; }

		System.TimeSpan UploadingToS3Timeout { get; }
	}
}
