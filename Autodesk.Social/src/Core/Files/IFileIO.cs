namespace Autodesk.Social.Core.Files
{
	using System.IO;

	/// <summary>
	/// Defines an interface that allows for IO for testability i.e. I can mock out the file system and test
	/// retry code more easily
	/// </summary>
	public interface IFileIO
	{
		/// <summary>
		/// Opens a file on the system
		/// </summary>
		/// <param name="path">path of the file to open</param>
		/// <param name="mode">mode to open the file</param>
		/// <param name="access">desired file access</param>
		/// <returns>stream on opened file </returns>
		Stream Open(string path, FileMode mode, FileAccess access);

		/// <summary>
		/// Delete a file from the system
		/// </summary>
		/// <param name="path">file to delete</param>
		void DeleteFile(string path);

		/// <summary>
		/// Gets a random file name
		/// </summary>
		/// <returns></returns>
		string GetRandomFileName();
	}
}
