// Stand-in for the file service that the upload and download clients call, which can't be had
// here: a WCF service over BasicHttpBinding (streamed) implementing the service contracts
// IFileUploadService and IFileDownloadService, keeping uploads and files in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Autodesk.Social.Services.Files.ServiceContracts;

namespace FileService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class FileServiceStandIn : IFileUploadService, IFileDownloadService
    {
        private readonly ConcurrentDictionary<string, StoredFile> _uploads = new ConcurrentDictionary<string, StoredFile>();
        private readonly ConcurrentDictionary<string, StoredFile> _files = new ConcurrentDictionary<string, StoredFile>();
        private readonly long _maxSynchronousUploadSize;

        public FileServiceStandIn(long maxSynchronousUploadSize)
        {
            _maxSynchronousUploadSize = maxSynchronousUploadSize;
        }

        /// <summary>
        /// Hosts a new service at baseAddress: uploads at "upload", downloads at "download".
        /// </summary>
        public static ServiceHost Open(Uri baseAddress, long maxSynchronousUploadSize)
        {
            var host = new ServiceHost(new FileServiceStandIn(maxSynchronousUploadSize), baseAddress);
            // Download requests carry only headers, so only their replies are streamed (Mono's host
            // never dispatches a header-only request over a fully streamed binding).
            host.AddServiceEndpoint(typeof(IFileUploadService), Binding(TransferMode.Streamed), "upload");
            host.AddServiceEndpoint(typeof(IFileDownloadService), Binding(TransferMode.StreamedResponse), "download");
            host.Open();
            return host;
        }

        private static BasicHttpBinding Binding(TransferMode transferMode)
        {
            return new BasicHttpBinding { TransferMode = transferMode, MaxReceivedMessageSize = int.MaxValue };
        }

        public string UploadStart(string applicationId, string scopingId, long contentLength, Dictionary<string, object> attributes, string finishedCallbackUrl)
        {
            string id = Guid.NewGuid().ToString("N");
            _uploads[id] = new StoredFile { ApplicationId = applicationId, ScopingId = scopingId, Length = contentLength, Attributes = attributes };
            return id;
        }

        public void UploadChunk(FileUploadMessage message)
        {
            StoredFile upload = Find(_uploads, message.UploadId, new FileFault());
            lock (upload)
            {
                message.Stream.CopyTo(upload.Content);
            }
        }

        public void UploadFinish(string uploadId)
        {
            StoredFile upload = Find(_uploads, uploadId, new FileFault());
            if (upload.Content.Length != upload.Length)
            {
                throw new FaultException<CorruptFileFault>(new CorruptFileFault(), $"Received {upload.Content.Length} of {upload.Length} bytes.");
            }

            _uploads.TryRemove(uploadId, out upload);
            _files[uploadId] = upload;
        }

        public SynchronousFileUploadResponseMessage SynchronousUpload(SynchronousFileUploadMessage message)
        {
            if (message.ContentLength > _maxSynchronousUploadSize)
            {
                throw new FaultException<FileTooLargeFault>(new FileTooLargeFault(), $"Synchronous uploads are limited to {_maxSynchronousUploadSize} bytes.");
            }

            var file = new StoredFile { ApplicationId = message.ApplicationId, ScopingId = message.ScopingId, Length = message.ContentLength, Attributes = message.Attributes };
            message.Stream.CopyTo(file.Content);
            if (file.Content.Length != file.Length)
            {
                throw new FaultException<CorruptFileFault>(new CorruptFileFault(), $"Received {file.Content.Length} of {file.Length} bytes.");
            }

            string id = Guid.NewGuid().ToString("N");
            _files[id] = file;
            return new SynchronousFileUploadResponseMessage { FileId = id };
        }

        public void AbortUpload(string uploadId)
        {
            StoredFile aborted;
            _uploads.TryRemove(uploadId, out aborted);
        }

        public FileDownloadMessageStream DownloadFile(FileDownloadMessage message)
        {
            StoredFile file = Find(_files, message.FileId, new NotFoundFault());
            return new FileDownloadMessageStream
            {
                FileId = message.FileId,
                Attributes = file.Attributes,
                StreamLength = file.Content.Length,
                Stream = new MemoryStream(file.Content.ToArray(), false),
            };
        }

        private static StoredFile Find<TFault>(ConcurrentDictionary<string, StoredFile> store, string id, TFault fault)
        {
            StoredFile file;
            if (id == null || !store.TryGetValue(id, out file))
            {
                throw new FaultException<TFault>(fault, $"No file or upload has the id '{id}'.");
            }

            return file;
        }

        private class StoredFile
        {
            public string ApplicationId { get; set; }
            public string ScopingId { get; set; }
            public long Length { get; set; }
            public Dictionary<string, object> Attributes { get; set; }
            public MemoryStream Content { get; } = new MemoryStream();
        }
    }
}
