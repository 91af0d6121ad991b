using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals
{
	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	public class FileDownloadServiceClient : ClientBase<IFileDownloadService>, IFileDownloadService
	{
		public FileDownloadServiceClient()
		{
		}

		public FileDownloadServiceClient(string endpointConfigurationName) : base(endpointConfigurationName)
		{
		}

		public FileDownloadServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
		{
		}

		public FileDownloadServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
		{
		}

		public FileDownloadServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		FileDownloadMessageStream IFileDownloadService.DownloadFile(FileDownloadMessage request)
		{
			return base.Channel.DownloadFile(request);
		}

		public Dictionary<string, object> DownloadFile(ref string FileId, out long StreamLength, out Stream Stream)
		{
			FileDownloadMessage request = new FileDownloadMessage();
			request.FileId = FileId;
			FileDownloadMessageStream fileDownloadMessageStream = ((IFileDownloadService)this).DownloadFile(request);
			FileId = fileDownloadMessageStream.FileId;
			StreamLength = fileDownloadMessageStream.StreamLength;
			Stream = fileDownloadMessageStream.Stream;
			return fileDownloadMessageStream.Attributes;
		}
	}
}
