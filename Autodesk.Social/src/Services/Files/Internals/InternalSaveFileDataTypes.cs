namespace Autodesk.Social.Services.Files.Internals
{

	public delegate void SaveFileSuccessCallback<T>(T callbackContext);

	public delegate void SaveFileErrorCallback<T>(T callbackContext, System.Exception e);

	public delegate void SaveFileAbortedCallback<T>(T callbackContext);

	/// <summary>
	/// Storage keyed by file name; the callback context must be comparable.
	/// </summary>
	public interface IFileStorage<TCallbackContext> where TCallbackContext : System.IComparable
	{
		//Save a file with an OPTIONAL callback.  The default is to save to temp storage (i.e. local disk)
		void SaveFile(System.IO.Stream streamToSave, string fileNameToSaveAs, SaveFileCallbackInfo<TCallbackContext> callbackInfo);

		/// <summary>
		/// Saves in one call; the input larger than maxInputStreamSize is the limit that applies.
		/// </summary>
		void SynchronousSaveFile(System.IO.Stream streamToSave, string fileNameToSaveAs, long maxInputStreamSize);

		/// <summary>
		/// Returns whether a save in progress was aborted.
		/// </summary>
		bool AbortSave(string fileNameToSaveAs);

		System.IO.Stream GetFileContents(string fileName);

		void DeleteFile(string fileName);
	}
}
