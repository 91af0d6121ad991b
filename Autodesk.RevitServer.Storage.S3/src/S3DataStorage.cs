using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Transfer;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.Dorvanex.Http;
using Autodesk.Dorvanex.Net.Http;
using Autodesk.RevitServer.Storage.Configuration;
using Microsoft.Practices.TransientFaultHandling;

namespace Autodesk.RevitServer.Storage.S3
{
    /// <summary>
    /// A component that interacts with data stored in Simple Storage Service (S3).
    /// </summary>
    public class S3DataStorage : IDataStorage
    {
        private static readonly ILog Log;

        private static AWSCredentials _credentials;

        private static readonly int InitialDownloadThreadsNum = 32;
        private static readonly int MaxDownloadThreadsNum = 128;

        /// <summary>
        /// Constructs this <see cref="S3DataStorage"/> instance using the default configuration.
        /// </summary>
        public S3DataStorage()
        {
            // real work while applying file transferring config of nonparameterized constructor,
            // but it may throw an exception when config is not correct which I think needs a timing
            // to throw, so constructor is a better choice than staying in DI container injecting.
            this._transferConfig = CreateTransferUtilityConfig();
        }

        /// <summary>
        /// Initializes the <see cref="S3DataStorage"/> class statically.
        /// </summary>
        static S3DataStorage()
        {
            // A value of 0 in configuration means "not set", so the built-in defaults of 32 and
            // 128 stay in place.
            if (Autodesk.RevitServer.Storage.Configuration.StorageConfiguration.Section.S3.Download.InitParallelNum != 0)
            {
                InitialDownloadThreadsNum = StorageConfiguration.Section.S3.Download.InitParallelNum;
            }

            if (Autodesk.RevitServer.Storage.Configuration.StorageConfiguration.Section.S3.Download.MaxParallelNum != 0)
            {
                MaxDownloadThreadsNum = StorageConfiguration.Section.S3.Download.MaxParallelNum;
            }

            // The logger is assigned before the HttpClient is built because the diagnostic handler
            // captures Log.
            Log = Autodesk.Dorvanex.ApplicationServices.Context.GetLogger(nameof(S3DataStorage));

            var webRequestHandler = new WebRequestHandler();

            // One HttpClient is shared by all instances and reused for every HTTP download, stream
            // and delete.
            _client = HttpClientFactory.Create(webRequestHandler, new HttpDiagnosticHandler(nameof(S3DataStorage), Log));
        }

        /// <summary>
        /// Gets the name of the storage
        /// </summary>
        public string Name => "S3";

        /// <summary>
        /// Tries to get configuration data from config sections
        /// </summary>
        /// <param name="tag">Name of tag in config section</param>
        /// <param name="value">The tag value</param>
        /// <returns>True if this component recognizes the specified tag</returns>
        public bool TryGetConfigurationValue(string tag, out object value)
        {
            Guard.IsNullOrWhiteSpace(tag, nameof(tag));

            value = null;
            // Tags are matched exactly and are case-sensitive. Any other tag returns false with
            // value set to null.
            if (tag == "DataLocation")
            {
                value = StorageConfiguration.Section.S3.Region.BucketName;
                return true;
            }

            if (tag == "Region")
            {
                value = StorageConfiguration.Section.S3.Region.SystemName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create "key" in S3 based our schema.
        /// </summary>
        /// <param name="projectId"> The ID of the project.</param>
        /// <param name="modelId">  The model ID.</param>
        /// <param name="key"> The object key.(Sha1Hash string)</param>
        public string CreateKey(Guid projectId, Guid modelId, string key)
        {
            // The key layout comes from configuration, and the invariant culture keeps the
            // formatting the same on every machine.
            return string.Format(CultureInfo.InvariantCulture, StorageConfiguration.Section.KeyPath.ModelDataFormat, projectId, modelId, key);
        }

        /// <summary>
        /// Create "path" in S3 based our schema.
        /// </summary>
        /// <param name="projectId">The ID of the project.</param>
        /// <param name="modelId">  The model ID.</param>
        public string CreatePath(Guid projectId, Guid modelId)
        {
            return string.Format(CultureInfo.InvariantCulture, StorageConfiguration.Section.KeyPath.PathFormat, projectId, modelId);
        }

        /// <summary>
        /// Create "message key" in S3 for the message result.
        /// </summary>
        /// <param name="keyPath">The keypath the message is associated with.</param>
        public string CreateMessageKey(string keyPath)
        {
            // The message root and keyPath are joined with '/', and backslashes are turned into
            // '/' so Windows-style paths become valid key segments.
            return String.Join("/", StorageConfiguration.Section.S3.MessageStore.Root, keyPath).Replace("\\", "/");
        }
        
        /// <summary>
        /// Gets the file using <see cref="Amazon.S3"/> SDK.
        /// </summary>
        /// <param name="request">Request that specifies the ProjectId, ModelId, Key for the file to retrieve.</param>
        /// <param name="filePath">Local filesystem path to save the file retrieved from the storage service.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task that represents the asynchronous file get operation.</returns>
        public async Task GetFileAsync(IGetModelDataRequest request, string filePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsNullOrWhiteSpace(filePath, nameof(filePath));

            using (var s3Client = this.CreateS3Client(request))
            {
                var bucket = this.GetBucketName(request);

                using (var transferUtility = new TransferUtility(s3Client, this._transferConfig))
                {
                    var key = this.CreateKey(request.ProjectId, request.ModelId, request.Key);

                    Log.DebugFormat(
                        "GetFileAsync (AWSSDK): using AWS SDK.  File: {0}, Bucket: {1}, Key: {2}.",
                        filePath,
                        bucket,
                        key);


                    // The SDK writes to filePath directly. No MD5 check is done on this path.
                    await transferUtility.DownloadAsync(filePath, bucket, key, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        public async Task GetMultipleFilesAysnc(IGetMultipleModelDataToFilesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            // The concurrency starts at the configured initial value and adapts inside the loop.
            int maxDownloadThreadNum = InitialDownloadThreadsNum;
            int retriedTimes = 3;
            // The outer loop allows three attempts. Each attempt creates a new S3 client and
            // restarts from the full KeyPathMapping, so files already downloaded are fetched
            // again. The concurrency reached so far carries over to the next attempt.
            while (retriedTimes-- > 0)
            {
                try
                {
                    using (var s3Client = this.CreateS3Client(request))
                    {
                        string bucket = this.GetBucketName(request);

                        Log.DebugFormat("GetMultipleFilesAsync (AWSSDK): Count: {0}, Bucket: {1}", request.KeyPathMapping.Count, bucket);

                        using (var transfer = new TransferUtility(s3Client, this._transferConfig))
                        {
                            // Parallel.ForEach blocks, so the whole adaptive loop runs on a pool
                            // thread instead of the caller's thread.
                            await Task.Run(() =>
                            {
                                int successfulRounds = 0;
                                // The copy lets finished entries be removed while other threads
                                // are still reading the collection. The request's own mapping is
                                // left unchanged.
                                var allToDownload = new ConcurrentDictionary<string, string>(request.KeyPathMapping);

                                while (allToDownload.Count > 0)
                                {
                                    try
                                    {
                                        var po = new ParallelOptions()
                                        {
                                            CancellationToken = cancellationToken,
                                            MaxDegreeOfParallelism = maxDownloadThreadNum
                                        };

                                        // Each round takes at most maxDownloadThreadNum entries,
                                        // so one round never starts more downloads than the
                                        // current concurrency limit. Entries that fail stay in
                                        // allToDownload and are picked up again by a later round.
                                        Parallel.ForEach(allToDownload.Take(maxDownloadThreadNum), po, entry =>
                                        {
                                            po.CancellationToken.ThrowIfCancellationRequested();

                                            var key = CreateKey(request.ProjectId, request.ModelId, entry.Key);

                                            transfer.Download(entry.Value, bucket, key);

                                            string strResult;
                                            // An entry leaves the pending set only after its
                                            // download returns without throwing, so the outer
                                            // while loop ends only once every mapping has been
                                            // downloaded.
                                            allToDownload.TryRemove(entry.Key, out strResult);
                                        });

                                        successfulRounds++;
                                    }
                                    catch (AggregateException ae)
                                    {
                                        // Any failure resets the success streak, so the
                                        // concurrency grows only after consecutive clean rounds.
                                        successfulRounds = 0;

                                        // Handle rethrows a new AggregateException holding the
                                        // inner exceptions that return false. Only reset
                                        // connections count as handled. Any other error leaves
                                        // this catch before the concurrency is halved.
                                        ae.Handle(x =>
                                        {
                                          bool handled = false;
                                          if (x is System.IO.IOException && x.InnerException is System.Net.Sockets.SocketException)//Multi-Threads downloads may lead some socket exceptions. Handle this case by reducing concurrency
                                          {
                                              System.Net.Sockets.SocketError err = (x.InnerException as System.Net.Sockets.SocketException).SocketErrorCode;
                                              handled = err == System.Net.Sockets.SocketError.ConnectionReset;
                                          }
                                          else if (x is System.Net.Sockets.SocketException)//Multi-Threads downloads may lead some socket exceptions. Handle this case by reducing concurrency
                                          {
                                              System.Net.Sockets.SocketError err = (x as System.Net.Sockets.SocketException).SocketErrorCode;
                                              handled = err == System.Net.Sockets.SocketError.ConnectionReset;
                                          }

                                          Log.Error(string.Format("GetMultipleFilesAsync ({3} concurrent downloads), {0} files of model {1}, error {2}", request.KeyPathMapping.Count, request.ModelId, handled ? "handled" : "unhandled", maxDownloadThreadNum), x);

                                          return handled;
                                        });

                                        // Every failed round halves the concurrency, for example
                                        // 32, 16, 8, 4, 2, 1, then 0. At 0 the loop gives up and
                                        // rethrows, so a run of failures cannot loop forever.
                                        maxDownloadThreadNum /= 2;
                                        if (maxDownloadThreadNum == 0)
                                        {
                                            // Reached when the limit has been halved down to 0. A
                                            // bare throw keeps the original AggregateException for
                                            // the outer retry loop.
                                            throw;
                                        }

                                        continue;
                                    }

                                    // After more than three clean rounds in a row (the fourth
                                    // success), the concurrency doubles. The limit can go past
                                    // MaxDownloadThreadsNum once: 96 becomes 192 when the maximum
                                    // is 128, because the check happens before the doubling.
                                    if (successfulRounds > 3 && maxDownloadThreadNum < MaxDownloadThreadsNum)
                                    {
                                        maxDownloadThreadNum *= 2;
                                        successfulRounds = 0;
                                    }
                                };
                            }).ConfigureAwait(false);

                            // Setting the counter to zero ends the outer retry loop after a full
                            // successful pass.
                            retriedTimes = 0;
                        }
                    }
                }
                catch (AggregateException ae)
                {
                    // Handle rethrows the inner exceptions that are not WebException, which ends
                    // all retries. If every inner exception is a WebException, the loop tries
                    // again, and after the last attempt the exception is rethrown.
                    ae.Handle(x =>
                    {
                        bool handled = x is WebException;
                        Log.Error(string.Format("GetMultipleFilesAsync (retry loop), {0} files of model {1}, error {2}", request.KeyPathMapping.Count, request.ModelId, handled ? "handled" : "unhandled"), x);

                        return handled;
                    });
                    if (retriedTimes == 0)
                    {
                        throw;
                    }
                }
                catch (WebException)
                {//retry 3 times
                    if (retriedTimes == 0)
                    {
                        throw;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Gets the file to the specified <paramref name="filePath"/> using HTTP.
        /// </summary>
        /// <param name="request">Request that specifies the ProjectId, ModelId, Key for the file to retrieve.</param>
        /// <param name="filePath">Local filesystem path to save the file retrieved from the storage service.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A Task that represents the asynchronous GET operation.</returns>
        public async Task GetFileAsync(IGetDataRequest request, string filePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsSupportedScheme(request.Uri.Scheme, this.SupportedSchemes);
            Guard.IsNullOrWhiteSpace(filePath, nameof(filePath));

            var correlationId = Guid.NewGuid();
            var cfId = "";

            HttpResponseMessage response = null;
            try
            {
                // Get retry options defaults -- use our own defaults so we can more easily customize in the future as opposed
                // to using the PE defaults
                var retryOptions = RetryOptions.DefaultExponential;
                var exponentialBackoffStrategy = new ExponentialBackoff(
                                null,
                                retryOptions.RetryCount,
                                retryOptions.MinBackoff,
                                retryOptions.MaxBackoff,
                                retryOptions.Backoff,
                                retryOptions.FirstFastRetry);

                var retryPolicy = new RetryPolicy(RetryPolicy.DefaultExponential.ErrorDetectionStrategy, exponentialBackoffStrategy);

                // Store the MD5 if its returned.  This allows us to retry MD5 mismatches if they occur.  Retrying here is defensive and generally
                // isn't expected to be an issue (network collisions should be caught at the HttpResponseMessage call level).
                byte[] lastMD5 = null;
                // The outer policy retries the whole fetch, write and verify sequence. The
                // GetWithRetryAsync call inside it retries only the request itself. Throwing
                // AmazonS3Exception inside the lambda is how a verification failure asks for
                // another attempt, if the error detection strategy treats it as transient.
                response = await retryPolicy.ExecuteAsync(
                    async () =>
                    {
                        // Set HttpCompletionOptions to return immediately after GetAsync returns (not waiting for the body)
                        Log.DebugFormat("GetFileAsync (HTTP): Correlation Id = {0}, Starting download from Uri {1} to File {2}", correlationId, request.Uri, filePath);
                        var responseInternal = await _client.GetWithRetryAsync(request.Uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

                        cfId = ExtractCFID(responseInternal);
                        Log.DebugFormat("GetFileAsync (HTTP): Correlation Id = {0}, Uri = {1}, Status code on HEADER retrieval = {2} (Success = 200-299), CFID = {3}", correlationId, request.Uri, responseInternal.StatusCode, ExtractCFID(responseInternal));

                        // If we have a good request, proceed.
                        if (responseInternal.IsSuccessStatusCode)
                        {
                            // Compare the content to what our md5 is (we set this when we upload).  If this doesn't exist,
                            // we will compare our file length later (for now we are being more strict).
                            var remoteMD5 = ExtractMD5(responseInternal);
                            // A missing MD5 header is checked against a separate HEAD request. If
                            // S3 does hold an MD5, the GET response lost it, so the attempt is
                            // retried rather than falling back to the length check.
                            if (remoteMD5 == null)
                            {
                                // Its possible we are getting not actually getting an MD5 because there is a bug in our fetch.  Do a second check if it exists in S3
                                // (as opposed to assuming its not there locally), if it is there (but we didnt retrieve it), force retries.
                                if (await CheckIfMD5ExistsInS3(request.Uri).ConfigureAwait(false))
                                {
                                    // The unread response is released before the next attempt.
                                    responseInternal.Dispose();
                                    throw new AmazonS3Exception("MD5 exists in S3 but wasn't sent to us, should trigger retry");
                                }

                                Log.InfoFormat("GetFileAsync (HTTP): Correlation Id = {0}, No remote MD5 supplied.  Will compare content-length header on download.", correlationId);
                            }

                            Log.DebugFormat("GetFileAsync (HTTP): CorrelationId = {0}, Downloading to {1}", correlationId, filePath);

                            // Create directory if it doesnt exist
                            var targetDir = new FileInfo(filePath);
                            // The target folder is created before File.Create, because File.Create
                            // fails when the folder does not exist.
                            Directory.CreateDirectory(targetDir.DirectoryName);


                            // Open filestream for writing downloaded item
                            using (var fs = File.Create(filePath))
                            {
                                await responseInternal.Content.CopyToAsync(fs).ConfigureAwait(false);
                            }


                            // Final check to make sure wile we were downloading no one updated the item
                            if (remoteMD5 != null)
                            {


                                var localMD5 = ComputeFileMD5(filePath);
                                // The hash is taken from the bytes written to disk, so both a
                                // transfer error and an object changed during the download show up
                                // as a mismatch.
                                if (!localMD5.SequenceEqual(remoteMD5))
                                {
                                    // Could be the file did not finish uploading yet.  Compare last MD5.
                                    if (lastMD5 != null && localMD5.SequenceEqual(lastMD5))
                                    {
                                        Log.WarnFormat("GetFileAsync (HTTP): CorrelationId = {0}, The file may not have been uploaded properly, the MD5 hash was calculated twice and yielded the same value which did not match the remote MD5.", correlationId);
                                        throw Exceptions.HttpRequestStatus(HttpStatusCode.InternalServerError);
                                    }

                                    // The hash is remembered so the next attempt can tell a
                                    // changing download from content that is consistently
                                    // different.
                                    lastMD5 = localMD5;
                                    throw new AmazonS3Exception("MD5 doesn't match repeatedly. Content is different every time.");
                                }
                            }
                            else//Content-Length is the backup for MD5, no MD5 when PUT to S3 and attributes of download is special case. Provide a check for that.
                            {
                                // No remote MD5.  Compare content length header.
                                // NOTE: This content length check cannot be done in all cases, namely if the content is coming in chunked encoding is added to HttpWebWait,
                                // which gzip compression does (so recheck if this is occurring).
                                var fileInfo = new FileInfo(filePath);
                                // Used only when there is no MD5. A missing Content-Length always
                                // fails this check.
                                if (!ValidateContentLength(responseInternal, fileInfo.Length))
                                {
                                    throw new AmazonS3Exception("Content length does not match file size");
                                }
                            }
                        }

                        return responseInternal;
                    },
                    cancellationToken)

                    .ConfigureAwait(false);

                // Cancellation is checked again after the retry policy returns. An unsuccessful
                // status returned without an exception is turned into HttpRequestException here.
                cancellationToken.ThrowIfCancellationRequested();
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                Log.Error(string.Format("GetFileAsync (HTTP): CorrelationId = {0}, CFID = {1}, HTTP Request Exception Error encountered.", correlationId, cfId), ex);
                if (response != null)
                {
                    // When a response exists, its status code is passed on to the caller instead
                    // of the generic exception.
                    throw Exceptions.HttpRequestStatus(response.StatusCode);
                }

                throw;
            }
            catch (Exception ex)
            {
                // If error occurs before we open the filestream for writing, we can't delete from disk.
                Log.Warn(string.Format("GetFileAsync (HTTP): CorrelationId = {0}, CFID = {1}, Download Unsuccessful, deleting target file.", correlationId, cfId), ex);

                // The partly written file is deleted so a failed download leaves nothing behind at
                // filePath. A failure to delete is only logged, and the original exception is
                // still rethrown.
                try
                {
                    if (File.Exists(filePath))
                    {
                        // No worries on cancellation token here.
                        File.Delete(filePath);
                    }
                }
                catch (Exception)
                {
                    Log.Warn(string.Format("GetFileAsync (HTTP): CorrelationId = {0}, CFID = {1}, Download unsuccesful, deleting target file unsuccessful", correlationId, cfId));
                }

                throw;
            }
        }

        private async Task<bool> CheckIfMD5ExistsInS3(Uri uri)
        {
            // A HEAD request reads the object's headers, including the MD5 metadata, without
            // downloading the body.
            using (var client = new HttpClient(new HttpDiagnosticHandler($"{nameof(S3DataStorage)}.CheckIfMD5ExistsInS3", Log)))
            using (var response = await client.SendWithRetryAsync
                (() => { var request = new HttpRequestMessage { Method = HttpMethod.Head, RequestUri = uri }; return request; }, default(CancellationToken)).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    return ExtractMD5(response) != null;
                }
                else
                {
                    // A failed HEAD throws instead of returning false, so the caller never falls
                    // back to the length check when the object cannot be reached.
                    throw Exceptions.HttpRequestStatus(response.StatusCode);
                }
            }
        }


        private static byte[] ComputeFileMD5(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return md5.ComputeHash(stream);
            }
        }
        
        /// <summary>
        /// Gets the data as a stream
        /// </summary>
        /// <param name="request">The ProjectId and ModelId as well as other optional parameters used to construct the request</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A Task containing a Stream representing the object returned from S3.</returns>
        /// <exception cref="HttpRequestStatusException">An exception that represents any HTTP error code returned</exception>
        public async Task<Stream> GetStreamAsync(IGetModelDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            var transferUtility = new TransferUtility(this.CreateS3Client(request), this._transferConfig);
            var bucket = this.GetBucketName(request);
            var key = this.CreateKey(request.ProjectId, request.ModelId, request.Key);

            Log.DebugFormat("GetStreamAsync (AWSSDK): ProjectId = {0}, ModelId = {1}, Key = {2}, Bucket = {3}", request.ProjectId, request.ModelId, request.Key, bucket);
            // The stream is returned to the caller, who must dispose it.
            return await transferUtility.OpenStreamAsync(bucket, key, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the stream using HTTP.
        /// </summary>
        /// <param name="request">Request that specifies the ProjectId, ModelId, Key for the stream to retrieve.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A Task containing a Stream.</returns>
        public async Task<Stream> GetStreamAsync(IGetDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsSupportedScheme(request.Uri.Scheme, this.SupportedSchemes);

            var correlationId = Guid.NewGuid();

            Log.DebugFormat("GetStreamAsync (AWSSDK) CorrelationId = {0}: Uri = {1}", correlationId, request.Uri);
            try
            {
                Log.DebugFormat("GetStreamAsync (AWSSDK) CorrelationId = {0}: Attempting to get headers", correlationId);
                var response = await _client.GetWithRetryAsync(request.Uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                Log.DebugFormat("GetStreamAsync (AWSSDK) CorrelationId = {0}: Header-get status code = {1}", correlationId, response.StatusCode);

                cancellationToken.ThrowIfCancellationRequested();
                // A non-success status throws HttpRequestException, which the catch below turns
                // into a status exception.
                response.EnsureSuccessStatusCode();

                Log.DebugFormat("GetStreamAsync (AWSSDK) CorrelationId = {0}: Downloading content", correlationId);
                // Only the headers have been read at this point. The returned stream reads the
                // body as the caller consumes it.
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                var errorMsg = string.Format("GetStreamASync (AWSSDK) CorrelationId = {0}, MD5 digest does not agree on download after many retries.  Please investigate possible network error", correlationId);
                Log.Error(errorMsg, ex);
                // Any HTTP request failure, including a non-success status, is reported as 502.
                throw new HttpRequestStatusException(HttpStatusCode.BadGateway, "MD5 digest does not agree on download after many retries.  Please investigate possible network error");
            }
        }

        /// <summary>
        /// Gets the message result from the storage service.
        /// </summary>
        /// <param name="request">Request that specifies the KeyPath and RequestId for the message result to retrieve.</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>The message result as a string.</returns>
        /// <exception cref="HttpRequestStatusException">An exception that represents any HTTP error code returned</exception>
        public async Task<string> GetMessageResultAsync(IGetMessageResultRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            var correlationId = Guid.NewGuid();
            
            Log.DebugFormat("GetMessageResultAsync (CorrelationId = {0}): KeyPath = {1}, RequestId = {2}", correlationId, request.KeyPath, request.RequestId);

            var result = new StringBuilder();

            try
            {
                var s3Client = this.CreateS3Client(request);
                using (var transfer = new TransferUtility(s3Client, this._transferConfig))
                {
                    var bucket = this.GetBucketName(request);
                    var key = this.CreateMessageKey(request.KeyPath);
                    
                    Log.DebugFormat("GetMessageResultAsync (CorrelationId = {0}): Retrieving stream from S3 Bucket = {1}, Key = {2}", correlationId, bucket, key);

                    using (var stream = await transfer.OpenStreamAsync(bucket, key, cancellationToken).ConfigureAwait(false))
                    using (var reader = new StreamReader(stream))
                    {
                        string line;
                        // The text is read line by line and each line gets Environment.NewLine, so
                        // the original line endings are normalized.
                        while ((line = reader.ReadLine()) != null)
                        {
                            result.AppendLine(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string errorMessage = String.Format("GetMessageResultAsync (CorrelationId = {0}): ", correlationId);
                Log.Error(errorMessage, e);
                
                // Every failure, including a missing key or cancellation, becomes a 500 status
                // exception. The original error is only logged.
                throw new HttpRequestStatusException(HttpStatusCode.InternalServerError, "An error occured retrieving message result from S3.");
            }

            return result.ToString();
        }
        
        /// <summary>
        /// Uploads the data located at the given file path to the storage service.
        /// </summary>
        /// <param name="request">The request containing the ProjectId, ModelId, Key and Content Type of the data to upload.</param>
        /// <param name="filePath">The file containing the data to upload to the storage service.</param>
        public async Task PutFileAsync(IPutModelDataRequest request, string filePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            var key = this.CreateKey(request.ProjectId, request.ModelId, request.Key);

            var requestData = new PutDataRequest(request.Metadata)
            {
                Key = key,
                ContentType = request.ContentType
            };

            // Model data uploads go through the same path as key-based uploads, which adds
            // encryption and the MD5 metadata.
            await this.PutFileAsync(requestData, filePath, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads the data located at the given file path to the storage service.
        /// </summary>
        /// <param name="request">The request containing the Key and Content Type of the data to upload.</param>
        /// <param name="filePath">The file containing the data to upload to the storage service.</param>
        public async Task PutFileAsync(IPutDataRequest request, string filePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsNullOrWhiteSpace(filePath, nameof(filePath));

            await this.PutDataAsync(request, null, filePath, cancellationToken).ConfigureAwait(false);
        }

        public async Task PutStreamAsync(IPutModelDataRequest request, Stream stream, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            var key = this.CreateKey(request.ProjectId, request.ModelId, request.Key);

            var requestData = new PutDataRequest(request.Metadata)
            {
                Key = key,
                ContentType = request.ContentType
            };

            // The model key is built first, and the upload then goes through the key-based
            // overload.
            await this.PutStreamAsync(requestData, stream, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads the given stream to the storage service.
        /// </summary>
        /// <param name="request">The request containing information about the stream to upload, i.e. Stream and Content Type as well as the ProjectId and ModelId</param>
        /// <param name="stream">The stream to upload to the storage service</param>
        /// <param name="cancellationToken">An optional cancellation token</param>
        /// <returns>A Task that represents the asynchronous object upload</returns>
        public async Task PutStreamAsync(IPutDataRequest request, Stream stream, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsNull(stream, nameof(stream));

            await this.PutDataAsync(request, stream, null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads the given message result to S3.
        /// </summary>
        /// <param name="request">Request that specifies the KeyPath and Json content of the message result to upload.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A task that represents the asynchronous message result put operation.</returns>
        public async Task PutMessageResultAsync(IPutMessageResultRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            await this.PutResultAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the model data from S3 using the <see cref="Amazon.S3"/> SDK.
        /// </summary>
        /// <param name="request">Request that contains the ProjectId, ModelId and Key for the object(s) to delete.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>A Task that represents the asynchronous model data delete operation.</returns>
        public async Task DeleteStreamAsync(IDeleteModelDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);

            Log.DebugFormat("DeleteStreamAsync (AWSSDK): ProjectId = {0}, ModelId = {1}, Key = {2}", request.ProjectId, request.ModelId, request.Key);

            // The delete is a blocking SDK call, so it runs on a pool thread. If the token is
            // already cancelled, the task does not start.
            await Task.Factory.StartNew(() =>
            {
                using (var s3Client = this.CreateS3Client(request))
                {
                    var bucket = this.GetBucketName(request);
                    var key = this.CreateKey(request.ProjectId, request.ModelId, request.Key);

                    var fileInfo = new S3FileInfo(s3Client, bucket, key);
                    cancellationToken.ThrowIfCancellationRequested();

                    fileInfo.Delete();
                }
            }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete the S3 object with key specified in a DeleteDataRequest.  No-op if the object doesnt exist.
        /// </summary>
        /// <param name="request">Request that contains the key to the object to delete.  </param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        public async Task DeleteStreamAsync(IDeleteDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            Guard.InvalidRequest(request);
            Guard.IsSupportedScheme(request.Uri.Scheme, this.SupportedSchemes);

            var correlationId = Guid.NewGuid();
            
            Log.DebugFormat("DeleteStreamAsync (HTTP), CorrelationId = {0}: Uri = {1}", correlationId, request.Uri);
            HttpResponseMessage response = null;
            try
            {
                response = await _client.DeleteWithRetryAsync(request.Uri, cancellationToken).ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                var errorMsg = string.Format("DeleteStramAsync (HTTP), CorrelationId = {0}", correlationId);
                Log.Error(errorMsg, ex);
                // When a response exists, its status code is passed on to the caller.
                if (response != null)
                {
                    // Throw HTTPRequestStatus based on failure
                    throw Exceptions.HttpRequestStatus(response.StatusCode);
                }

                throw;
            }
        }

        private async Task PutDataAsync(IPutDataRequest request, Stream stream, string filePath, CancellationToken cancellationToken = default(CancellationToken))
        {
            var correlationId = Guid.NewGuid();

            Log.DebugFormat("PutDataASync (AWSSDK), CorrelationId = {0}: Key = {1}, ContentType = {2}", correlationId, request.Key, request.ContentType );

            var client = this.CreateS3Client(request);
            var transfer = new TransferUtility(client, this._transferConfig);
            var transferRequest = new TransferUtilityUploadRequest
            {
                BucketName = this.GetBucketName(request),
                ContentType = request.ContentType,
                FilePath = filePath,
                InputStream = stream,
                Key = request.Key,
                ServerSideEncryptionMethod = ServerSideEncryptionMethod.AES256
            };
            
            ApplyMD5Hash(correlationId, ref transferRequest);

            Log.DebugFormat("Uploading data to S3 bucket:{0}", transferRequest.BucketName);

            try
            {
                // The S3MD5 error detection strategy decides which upload failures are retried,
                // with exponential backoff.
                await GetDefaultRetryPolicy().ExecuteAsync(async () =>
                {
                    await transfer.UploadAsync(transferRequest, cancellationToken).ConfigureAwait(false);
                }
                , cancellationToken).ConfigureAwait(false);
            }
            catch (AmazonS3Exception ex)
            {
                var errorMsg = string.Format("PutDataAsync (AWSSDK), CorrelationId = {0}", correlationId);

                Log.Error(errorMsg, ex);

                // Only AmazonS3Exception is mapped to 502. Other exceptions reach the caller
                // unchanged.
                throw new HttpRequestStatusException(HttpStatusCode.BadGateway, "MD5 digest does not agree on upload after many retries.  Please investigate possible network error");
            }
            finally
            {
                // The transfer utility does not own the client, so both are released here.
                transfer.Dispose();
                client.Dispose();
            }
        }

        private async Task PutResultAsync(IPutMessageResultRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var correlationId = Guid.NewGuid();

            Log.DebugFormat("PutResultASync (AWSSDK), CorrelationId = {0}: request = {1}", correlationId, request.ToString());

            try
            {
                var client = this.CreateS3Client(request);
                using (var transfer = new TransferUtility(client, this._transferConfig))
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(request.Json)))
                {
                    var bucketName = this.GetBucketName(request);
                    var key = this.CreateMessageKey(request.KeyPath);

                    var transferRequest = new TransferUtilityUploadRequest
                    {
                        AutoCloseStream = false,
                        AutoResetStreamPosition = true,
                        BucketName = bucketName,
                        ContentType = "application/json",
                        InputStream = stream,
                        Key = key,
                        ServerSideEncryptionMethod = ServerSideEncryptionMethod.AES256
                    };

                    ApplyMD5Hash(correlationId, ref transferRequest);

                    Log.DebugFormat("Uploading message result to S3 bucket:{0}", transferRequest.BucketName);

                    await GetDefaultRetryPolicy().ExecuteAsync(async () =>
                    {
                        await transfer.UploadAsync(transferRequest, cancellationToken).ConfigureAwait(false);
                    }
                    , cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                var errorMsg = String.Format("PutResultASync (AWSSDK), CorrelationId = {0}:  An error occurred uploading message result to S3.", correlationId);
                Log.Error(errorMsg, e);

                // Every failure, including cancellation, is reported to the caller as a 500 status
                // exception.
                throw new HttpRequestStatusException(HttpStatusCode.InternalServerError, errorMsg);
            }
        }

        private RetryPolicy GetDefaultRetryPolicy()
        {
            var retryOptions = RetryOptions.DefaultExponential;
            var exponentialBackoffStrategy = new ExponentialBackoff(
                            null,
                            retryOptions.RetryCount,
                            retryOptions.MinBackoff,
                            retryOptions.MaxBackoff,
                            retryOptions.Backoff,
                            retryOptions.FirstFastRetry);

            return new RetryPolicy(new S3MD5ErrorDetectionStrategy(), exponentialBackoffStrategy);
        }

        private static readonly string[] _supportedSchemes = { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        private readonly TransferUtilityConfig _transferConfig;

        private static readonly HttpClient _client;


        /// <summary>
        /// The set of Uri schemes supported by the component.
        /// </summary>
        public string[] SupportedSchemes
        {
            get { return _supportedSchemes; }
        }

        /// <summary>
        /// Create the <see cref="IAmazonS3"/> client using the values from the request or configuration.
        /// </summary>
        /// <param name="request"><see cref="IRequest"/> containing metadata (for example: Region, AWSCredentials).</param>
        /// <returns><see cref="IAmazonS3"/> instance for performing interactions with S3.</returns>
        private IAmazonS3 CreateS3Client(IRequest request)
        {
            AWSCredentials awsCredentialsValue;
            // Temporary credentials and a region in the request metadata take precedence over the
            // configured values.
            if (!MetadataTags.TryGetValue(request, "TemporaryCredentials", out awsCredentialsValue))
            {
                awsCredentialsValue = GetCredentialsFromConfig();
            }

            string regionValue;
            if (!MetadataTags.TryGetValue(request, "Region", out regionValue))
            {
                regionValue = StorageConfiguration.Section.S3.Region.SystemName;
            }

            // GetBySystemName expects a region system name as its input.
            return AWSClientFactory.CreateAmazonS3Client(awsCredentialsValue, RegionEndpoint.GetBySystemName(regionValue));
        }

        /// <summary>
        /// Retrieves the DataLocation from the metadata of the request if provided, otherwise falls back to the configured value.
        /// </summary>
        /// <param name="request">The request to retrieve the DataLocation from if possible.</param>
        /// <returns>The data bucket or default.</returns>
        private string GetBucketName(IRequest request)
        {
            string bucketName;
            // A DataLocation in the metadata overrides the configured bucket.
            return MetadataTags.TryGetValue(request, "DataLocation", out bucketName) ?
                bucketName :
                StorageConfiguration.Section.S3.Region.BucketName;
        }

        /// <summary>
        /// Get the credentials from configuration.
        /// </summary>
        /// <returns>The AWS credentials from config file.</returns>
        private static AWSCredentials GetCredentialsFromConfig()
        {
            // The credentials are built once and cached in a static field for every instance.
            // There is no lock, so two threads calling this at the same time may each create them.
            if (_credentials != null)
            {
                return _credentials;
            }

            var s3Config = StorageConfiguration.Section.S3;
            
            switch (s3Config.Credentials.CredentialsType)
            {
                case S3CredentialType.Basic:
                    _credentials = new BasicAWSCredentials(s3Config.Credentials.AccessKey, s3Config.Credentials.SecretKey);
                    break;
                case S3CredentialType.Environment:
                    _credentials = new EnvironmentAWSCredentials();
                    break;
                case S3CredentialType.InstanceProfile:
                    _credentials = new InstanceProfileAWSCredentials();
                    break;
                // Unknown credential types fail immediately rather than falling back to a default
                // provider.
                default:
                    Log.Error("GetCredentialsFromConfig: Invalid credentials");
                    throw new InvalidOperationException("Invalid Credentials");
            }

            return _credentials;
        }

        /// <summary>
        /// Create the <see cref="TransferUtilityConfig"/> from the configuration.
        /// </summary>
        /// <returns>The TransferUtilityConfig.</returns>
        private TransferUtilityConfig CreateTransferUtilityConfig()
        {
            var uploadConfig = StorageConfiguration.Section.S3.Upload;
            var transferUtilityConfig = new TransferUtilityConfig();

            // 0 in configuration keeps the SDK default for the value.
            if (uploadConfig.ConcurrentRequests != 0)
            {
                transferUtilityConfig.ConcurrentServiceRequests = uploadConfig.ConcurrentRequests;
            }

            if (uploadConfig.MinSizeBeforePartUpload != 0)
            {
                transferUtilityConfig.MinSizeBeforePartUpload = uploadConfig.MinSizeBeforePartUpload;
            }

            return transferUtilityConfig;
        }

        private const string Md5Metadata = "x-amz-meta-md5";
        
        /// <summary>
        /// Retrieve the MD5 from the input response, if it exists.
        /// </summary>
        /// <param name="response">HTTP response containing MD5 we wish to retrieve.</param>
        /// <returns>Byte array comprising MD5 value, null if DNE.</returns>
        private byte[] ExtractMD5(HttpResponseMessage response)
        {
            IEnumerable<string> enumerable;
            if (response.Headers.TryGetValues(Md5Metadata, out enumerable))
            {
                var base64string = enumerable.FirstOrDefault();
                if (base64string != null)
                {
                    // The header holds the Base64 form written by ApplyMD5Hash. Invalid Base64
                    // throws FormatException.
                    return Convert.FromBase64String(base64string);
                }
            }

            return null;
        }

        private const string CloudfrontId = "X-Amz-Cf-Id";

        /// <summary>
        /// Parse the cloudfront ID
        /// </summary>
        private string ExtractCFID(HttpResponseMessage response)
        {
            IEnumerable<string> enumerable;

            string cloudfrontIdString = "";

            if (response.Headers.TryGetValues(CloudfrontId, out enumerable))
            {
                cloudfrontIdString = enumerable.FirstOrDefault();
                
            }

            return cloudfrontIdString;
        }

        private bool ValidateContentLength(HttpResponseMessage response, Int64 length)
        {
            // Content-Length is a nullable long. When the header is missing, the method returns
            // false.
            return  (response.Content.Headers.ContentLength.HasValue) && (response.Content.Headers.ContentLength == length);
        }
        
        /// <summary>
        /// Automatically Calculate MD5 value for the uploaded file if its not present already,
        /// then apply it in the transfer metadata.
        /// </summary>
        /// <param name="correlationId">Unique identifier </param>
        /// <param name="transferRequest">Current S3 Transfer Request holding MD5 hash, if set</param>
        private void ApplyMD5Hash(Guid correlationId, ref TransferUtilityUploadRequest transferRequest)
        {
            // Any error while hashing is logged and not rethrown, so the upload goes ahead without
            // the md5 metadata.
            try
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    var hash = (byte[])null;
                    if(transferRequest.InputStream != null)
                    {
                        // Hashing reads the stream to its end. The upload itself depends on the
                        // request's AutoResetStreamPosition to start again from the beginning.
                        hash = md5.ComputeHash(transferRequest.InputStream);
                    }
                    else if (transferRequest.FilePath != null)
                    {
                        using (var stream = File.OpenRead(transferRequest.FilePath))
                        {
                            hash = md5.ComputeHash(stream);
                        }
                    }
                        
                    var hashInString = Convert.ToBase64String(hash);
                    // The hash is stored as object metadata under x-amz-meta-md5, which HTTP
                    // downloads read back and compare.
                    transferRequest.Metadata.Add(Md5Metadata, hashInString);

                    Log.DebugFormat("ApplyMD5Hash (CorrelationId = {0}): HashInString = {1}", correlationId, hashInString);
                }
            }
            catch (Exception e)
            {
                var errorMsg = string.Format("ApplyMD5Hash (CorrelationId = {0}): Exception in MD5 calculation", correlationId);
                Log.Error(errorMsg, e);
            }
        }
    }
}
