/*
 * Exercises the file upload and download clients end to end over WCF. The constructor reads the
 * "upload" client endpoint from App.config and opens a service host through
 * FileServiceStandIn.Open, so each test talks to a live host, which Dispose closes. Uploads go
 * through the UploadFacade client. Downloads use FileDownloadServiceClient on the "download"
 * endpoint, either through the ref/out operation or through the message-contract Download helper,
 * which buffers the reply. The tests cover chunked and single-call uploads, the typed faults
 * callers receive, and how response messages wrap and dispose downloaded streams.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Message;
using Autodesk.Social.Services.Files.ServiceContracts;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;
using FileService;
using UploadFacade = Autodesk.Social.Services.Files.ServiceContracts.Client.FileUploadServiceClient;

namespace Autodesk.Tests.Files
{
    public class FileClientTests : IDisposable
    {
        private readonly ServiceHost _host;
        private readonly UploadFacade _upload = new UploadFacade();

        public FileClientTests()
        {
            // The stand-in is started at the address that App.config gives the "upload" endpoint.
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // Single throws unless App.config has exactly one endpoint named "upload", and that
            // failure stops the test class before any host starts.
            Uri upload = client.Endpoints.Cast<ChannelEndpointElement>().Single(e => e.Name == "upload").Address;
            // Resolving "." against the endpoint address drops its last path segment, so the
            // host's base address is the directory that contains the endpoint.
            _host = FileServiceStandIn.Open(new Uri(upload, "."), 1000);
        }

        public void Dispose()
        {
            _host.Close();
        }

        /// <summary>
        /// Builds a predictable payload whose byte i equals i, wrapping after 255, so content
        /// comparisons catch reordered, repeated or dropped chunks.
        /// </summary>
        private static byte[] Bytes(int count) => Enumerable.Range(0, count).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Calls the message-contract DownloadFile and copies the reply stream into memory before
        /// closing the channel. The returned message then no longer depends on the channel, and
        /// callers can cast its Stream to MemoryStream.
        /// </summary>
        private static Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.FileDownloadMessageStream Download(string fileId)
        {
            var client = new FileDownloadServiceClient("download");
            try
            {
                var message = ((Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.IFileDownloadService)client).DownloadFile(new Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.FileDownloadMessage(fileId));
                var copy = new MemoryStream();
                message.Stream.CopyTo(copy);
                message.Stream = new MemoryStream(copy.ToArray());
                client.Close();
                return message;
            }
            catch
            {
                // Abort is used rather than Close on failure, because Close on a faulted channel
                // throws itself and would hide the original exception that is rethrown next.
                client.Abort();
                throw;
            }
        }

        [Fact]
        public void ChunkedUploadDownloadsBackWithItsAttributes()
        {
            var attributes = new Dictionary<string, object> { { "ResourceFileName", "model.rvt" }, { "revision", 3 } };
            // Announces a 300-byte upload. The two chunks below carry bytes 0–99 and 100–299,
            // which together reach the declared length before UploadFinish.
            string id = _upload.UploadStart("app", "scope", 300, attributes, null);
            _upload.UploadChunk(new FileUploadMessage { UploadId = id, Stream = new MemoryStream(Bytes(300).Take(100).ToArray()) });
            _upload.UploadChunk(new FileUploadMessage { UploadId = id, Stream = new MemoryStream(Bytes(300).Skip(100).ToArray()) });
            _upload.UploadFinish(id);

            var client = new FileDownloadServiceClient("download");
            string fileId = id;
            // This operation passes the id by ref, returns the attributes, and gives the length
            // and content stream as out parameters. The stream is read to the end before
            // client.Close runs.
            Dictionary<string, object> downloaded = client.DownloadFile(ref fileId, out long length, out Stream stream);
            var content = new MemoryStream();
            stream.CopyTo(content);
            client.Close();

            Assert.Equal(id, fileId);
            Assert.Equal(300, length);
            Assert.Equal(Bytes(300), content.ToArray());
            // The attributes come back unchanged, including the non-string value 3 under
            // "revision".
            Assert.Equal(attributes, downloaded);
        }

        [Fact]
        public void SynchronousUploadReturnsTheNewIdAndRefusesLargeFiles()
        {
            SynchronousFileUploadResponseMessage response = _upload.SynchronousUpload(new SynchronousFileUploadMessage { ApplicationId = "app", ScopingId = "scope", ContentLength = 50, Stream = new MemoryStream(Bytes(50)) });

            Assert.Equal(Bytes(50), ((MemoryStream)Download(response.FileId).Stream).ToArray());
            // A message that declares 1001 bytes must fail with a typed FileTooLargeFault, not a
            // generic fault.
            Assert.Throws<FaultException<FileTooLargeFault>>(() => _upload.SynchronousUpload(new SynchronousFileUploadMessage { ContentLength = 1001, Stream = new MemoryStream(Bytes(1001)) }));
        }

        [Fact]
        public void FaultsReachTheCallerForShortAbortedAndUnknownUploads()
        {
            // Declares 10 bytes but sends only 5, so UploadFinish sees the shortfall and faults
            // with CorruptFileFault.
            string shortUpload = _upload.UploadStart("app", "scope", 10, null, null);
            _upload.UploadChunk(new FileUploadMessage { UploadId = shortUpload, Stream = new MemoryStream(Bytes(5)) });
            Assert.Throws<FaultException<CorruptFileFault>>(() => _upload.UploadFinish(shortUpload));

            // Once aborted, an upload cannot be finished (FileFault) or downloaded
            // (NotFoundFault). A chunk sent for an id that was never started also gets FileFault.
            string aborted = _upload.UploadStart("app", "scope", 0, null, null);
            _upload.AbortUpload(aborted);
            Assert.Throws<FaultException<FileFault>>(() => _upload.UploadFinish(aborted));
            Assert.Throws<FaultException<NotFoundFault>>(() => Download(aborted));
            Assert.Throws<FaultException<FileFault>>(() => _upload.UploadChunk(new FileUploadMessage { UploadId = "unknown", Stream = new MemoryStream(Bytes(1)) }));
        }

        [Fact]
        public void ReadDataResponseKeepsTheDownloadedMessageAndItsResourceFileName()
        {
            string id = _upload.SynchronousUpload(new SynchronousFileUploadMessage { ContentLength = 3, Attributes = new Dictionary<string, object> { { "ResourceFileName", "a.rvt" } }, Stream = new MemoryStream(Bytes(3)) }).FileId;
            var downloaded = Download(id);

            // ReadDataResponseMessage wraps the downloaded message rather than copying it. It
            // exposes the same stream instance, and setting ModelDataResourceFileName writes
            // through to the original Attributes dictionary.
            var response = new ReadDataResponseMessage(downloaded);

            Assert.Equal(id, response.FileId);
            Assert.Equal(3, response.StreamLength);
            Assert.Same(downloaded.Stream, response.Stream);
            Assert.Equal("a.rvt", response.ModelDataResourceFileName);
            response.ModelDataResourceFileName = "b.rvt";
            Assert.Equal("b.rvt", downloaded.Attributes["ResourceFileName"]);

            // A parameterless message reports an empty name. Wrapping a message whose attributes
            // lack "ResourceFileName" reports null. Assigning the name on the empty instance
            // creates the attribute entry.
            var empty = new ReadDataResponseMessage();
            Assert.Equal(string.Empty, empty.ModelDataResourceFileName);
            Assert.Null(new ReadDataResponseMessage(new Autodesk.Social.Services.Files.ServiceContracts.Client.Internals.FileDownloadMessageStream(new Dictionary<string, object>(), "id", 0, null)).ModelDataResourceFileName);
            empty.ModelDataResourceFileName = "c.rvt";
            Assert.Equal("c.rvt", empty.Attributes["ResourceFileName"]);
        }

        [Fact]
        public void ContractStreamMessageDisposesItsStreamOnce()
        {
            // CountingStream records each disposal. This lets the test prove the message disposes
            // its stream once, then clears Stream, so the second Dispose does nothing.
            var stream = new CountingStream();
            var message = new Autodesk.Social.Services.Files.ServiceContracts.FileDownloadMessageStream { Stream = stream };

            message.Dispose();
            message.Dispose();

            Assert.Equal(1, stream.Disposals);
            Assert.Null(message.Stream);
        }

        private class CountingStream : MemoryStream
        {
            public int Disposals { get; private set; }

            /// <summary>
            /// Each Stream.Dispose call passes through here once, so Disposals is 1 only if the
            /// message disposed the stream exactly once.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Disposals++;
                base.Dispose(disposing);
            }
        }
    }
}
