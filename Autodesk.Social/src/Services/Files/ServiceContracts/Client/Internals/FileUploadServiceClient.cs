using System;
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
	public class FileUploadServiceClient : ClientBase<IFileUploadService>, IFileUploadService
	{
		public FileUploadServiceClient()
		{
		}

		public FileUploadServiceClient(string endpointConfigurationName) : base(endpointConfigurationName)
		{
		}

		public FileUploadServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
		{
		}

		public FileUploadServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
		{
		}

		public FileUploadServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
		{
		}

		public string UploadStart(string applicationId, string scopingId, long contentLength, Dictionary<string, object> attributes, string finishedCallbackUrl)
		{
			return base.Channel.UploadStart(applicationId, scopingId, contentLength, attributes, finishedCallbackUrl);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		UploadChunkResponse IFileUploadService.UploadChunk(FileUploadMessage request)
		{
			return base.Channel.UploadChunk(request);
		}

		public void UploadChunk(string UploadId, Stream Stream)
		{
			FileUploadMessage request = new FileUploadMessage();
			request.UploadId = UploadId;
			request.Stream = Stream;
			((IFileUploadService)this).UploadChunk(request);
		}

		public void UploadFinish(string uploadId)
		{
			base.Channel.UploadFinish(uploadId);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		SynchronousFileUploadResponseMessage IFileUploadService.SynchronousUpload(SynchronousFileUploadMessage request)
		{
			return base.Channel.SynchronousUpload(request);
		}

		public string SynchronousUpload(string ApplicationId, Dictionary<string, object> Attributes, long ContentLength, string ScopingId, Stream Stream)
		{
			SynchronousFileUploadMessage request = new SynchronousFileUploadMessage();
			request.ApplicationId = ApplicationId;
			request.Attributes = Attributes;
			request.ContentLength = ContentLength;
			request.ScopingId = ScopingId;
			request.Stream = Stream;
			SynchronousFileUploadResponseMessage synchronousFileUploadResponseMessage = ((IFileUploadService)this).SynchronousUpload(request);
			return synchronousFileUploadResponseMessage.FileId;
		}

		public void AbortUpload(string uploadId)
		{
			base.Channel.AbortUpload(uploadId);
		}
	}
}
