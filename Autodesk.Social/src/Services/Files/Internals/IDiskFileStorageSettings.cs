/*
 * Supplies the storage path setting for disk-based file storage.
 */
namespace Autodesk.Social.Services.Files.Internals
{
	internal interface IDiskFileStorageSettings
	{
		string StoragePath { get; }
	}
}
