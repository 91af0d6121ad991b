/*
 * Download response. The file id, attributes and stream length travel as message headers, and the
 * file contents travel as the streamed body. The caller owns the stream and releases it by
 * disposing this message.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;
	using System.Collections.Generic;
	using System.IO;
	using System;

    [System.ServiceModel.MessageContractAttribute()]
	public class FileDownloadMessageStream: IDisposable
	{
		[System.ServiceModel.MessageHeaderAttribute()]
		public string FileId { get; set; }

		[System.ServiceModel.MessageHeaderAttribute()]
		public IDictionary<string, object> Attributes { get; set; }

		[System.ServiceModel.MessageHeaderAttribute()]
		public long StreamLength { get; set; }

		[System.ServiceModel.MessageBodyMemberAttribute()]
		public Stream Stream { get; set; }
		
		/// <summary>
		/// Disposes the body stream and sets it to null, so a second Dispose does nothing.
		/// </summary>
		public void Dispose ()
		{
			if (Stream != null)
			{
				Stream.Dispose ();
				Stream = null;
			}
		}
	}
}
