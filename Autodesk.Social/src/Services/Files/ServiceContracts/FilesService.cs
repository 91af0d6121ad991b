namespace Autodesk.Social.Services.Files.ServiceContracts
{
	using System.Collections.Generic;
	using Autodesk.Social.Services.Files.ServiceContracts;


	#region Service Contract Implementations

	/// <summary>
	/// This service contract defines the root for the file service.
	/// </summary>
	[System.ServiceModel.ServiceContractAttribute(Namespace = ServiceNamespaces.FilesService)]
	public interface IFilesService
	{
		/// <summary>
		/// Throws NotFoundFault when there is no file with the given id.
		/// </summary>
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(NotFoundFault))]
		FileElement GetFileById(string id);

		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(NotFoundFault))]
		void DeleteFile(string fileId);

		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(NotFoundFault))]
		void UpdateFileAttributes(string fileId, Dictionary<string, object> newAttributeValues);

		/// <summary>
		/// The match is restricted to the given application and scoping ids, in addition to the
		/// attribute values.
		/// </summary>
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		IList<FileElement> GetFilesThatMatchAttributes(string applicationId, string scopingId,
		                                                IDictionary<string, object> attributeValuesToMatch);
	}
	#endregion

	/// <summary>
	/// This service contract defines the methods for uploading files based on the resumable upload protocol as defined by Google docs.
	/// </summary>
	[System.ServiceModel.ServiceContractAttribute(Namespace = ServiceNamespaces.FilesService)]
	public interface IFileUploadService
	{
		//Initiate an upload
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		string UploadStart(string applicationId, string scopingId, long contentLength, Dictionary<string, object> attributes, string finishedCallbackUrl);

		//Upload a chunk
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		void UploadChunk(FileUploadMessage message);

		//Upload is finished
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(CorruptFileFault))]
		void UploadFinish(string uploadId);

		// Synchronously upload a file; this is for uploading smaller files that don't need a separate UploadStart call
		// and that will be free to the caller.
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileTooLargeFault))]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(CorruptFileFault))]
		SynchronousFileUploadResponseMessage SynchronousUpload(SynchronousFileUploadMessage message);

		/// <summary>
		/// Cancels an upload that UploadStart began.
		/// </summary>
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		void AbortUpload(string uploadId);
	}

	/// <summary>
	/// The reply is streamed, and the caller must dispose it to release the stream.
	/// </summary>
	[System.ServiceModel.ServiceContractAttribute(Namespace = ServiceNamespaces.FilesService)]
	public interface IFileDownloadService
	{
		[System.ServiceModel.OperationContractAttribute]
		[System.ServiceModel.FaultContract(typeof(FileFault))]
		[System.ServiceModel.FaultContract(typeof(NotFoundFault))]
		[System.ServiceModel.FaultContract(typeof(FileNotYetAvailableFault))]
		FileDownloadMessageStream DownloadFile(FileDownloadMessage message);
	}
}
