// Calls the parts as their users do: Example.exe <url> [key=value ...], where the keys are the
// log4net plug-in's properties (diagnostics.LogFile, diagnostics.LogPath, analytics.LogFile,
// analytics.LogPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Caching;
using Autodesk.Dorvanex.Diagnostics;
using Autodesk.Dorvanex.Diagnostics.log4net;
using Autodesk.Dorvanex.Logging;
using Autodesk.Dorvanex.Net.Http;
using Autodesk.Social.Services.Files.ServiceContracts;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;
using Microsoft.Extensions.Caching.Distributed;

namespace Example
{
    /// <summary>
    /// Runs six numbered steps in order and prints one line per step; step 6 reuses the upload id
    /// for the download.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.FirstOrDefault(a => !a.Contains("=")) ?? "http://127.0.0.1:47611/files/upload";
            string logFolder = Path.Combine(Path.GetTempPath(), "dorvanex-example");
            var properties = new Dictionary<string, object>
            {
                { "diagnostics.LogFile", "diagnostics.log" }, { "diagnostics.LogPath", logFolder },
                { "analytics.LogFile", "analytics.log" }, { "analytics.LogPath", logFolder },
            };
            // Each key=value argument is split at its first '=' only, so
            // "diagnostics.LogPath=C:\a=b" sets that key to "C:\a=b". Assignment overrides the
            // defaults, and a repeated key keeps its last value.
            foreach (string[] pair in args.Where(a => a.Contains("=")).Select(a => a.Split(new[] { '=' }, 2)))
            {
                properties[pair[0]] = pair[1];
            }

            // 1. The application context, with the log4net plug-in initialized as a host would.
            IExecutionContext context = ApplicationServices.Context;
            // The plug-in gets the merged properties, so command-line overrides reach it.
            new Log4NetApplication().Initialize(context, properties);
            Console.WriteLine($"1. logger: {context.GetLogger().GetType().FullName}");

            // 2. A log item with a few facets, through the diagnostics logger.
            LogItem item = context.GetNewLogItem();
            item.SetCorrelationId(Guid.NewGuid().ToString());
            item.SetApiMethod("Example.Main");
            item.SetStatus("pass");
            item.Caching("example-key", true);
            context.GetLogger().Info(item);
            // The path is rebuilt from the same properties handed to the plug-in; the casts hold
            // because every default and override is a string.
            string diagnosticsFile = Path.Combine((string)properties["diagnostics.LogPath"], (string)properties["diagnostics.LogFile"]);
            // FileShare.ReadWrite lets this read share the file with any handle still open for
            // writing.
            using (var reader = new StreamReader(new FileStream(diagnosticsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Prints only the last line; an empty file prints nothing after the colon.
                Console.WriteLine($"2. {diagnosticsFile}: {reader.ReadToEnd().Trim().Split('\n').Last()}");
            }

            // 3. One request through the diagnostic handler.
            using (var client = new HttpClient(new HttpDiagnosticHandler("example") { InnerHandler = new HttpClientHandler() }))
            {
                // .Result blocks until the response arrives. A failed request throws
                // AggregateException, while any status that is received, such as 404, prints as
                // its number.
                Console.WriteLine($"3. GET {url}: {(int)client.GetAsync(url).Result.StatusCode}");
            }

            // 4. A value cached in two layers: memory, then files under the temp folder.
            var cache = new LayeredDistributedObjectCache(
                new IDistributedCache[] { new DistributedObjectCache(new DeepInMemoryCache()), new DistributedObjectCache(new GlobalTempFolderCache()) },
                context.GetMetricsLogger());
            cache.Set("example", Encoding.UTF8.GetBytes("cached value"), new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });
            Console.WriteLine($"4. cache: {Encoding.UTF8.GetString(cache.Get("example"))}");

            // 5. The logging facade, configured from this program's unity-logging section.
            LogManager.LoadConfiguration();
            // Qualified because both the Diagnostics and Logging namespaces are imported and each
            // has an ILog; the call comes after LoadConfiguration.
            Autodesk.Dorvanex.Logging.ILog log = LogManager.GetLogger(typeof(Program));
            Console.WriteLine("5. logging facade:");
            log.Info("example-correlation", new { step = 5, text = "correlated entry" });
            log.ErrorException("example-correlation", new InvalidOperationException("example failure"));

            // 6. Upload a file to the file service and download it back.
            byte[] content = Encoding.UTF8.GetBytes("example file content");
            var upload = new Autodesk.Social.Services.Files.ServiceContracts.Client.FileUploadServiceClient();
            // The upload runs start, chunk, finish in that order. UploadStart gets the size from
            // content.Length and returns the id the other two calls use.
            string id = upload.UploadStart("example", "scope", content.Length, new Dictionary<string, object> { { "ResourceFileName", "example.txt" } }, null);
            upload.UploadChunk(new FileUploadMessage { UploadId = id, Stream = new MemoryStream(content) });
            upload.UploadFinish(id);
            var download = new FileDownloadServiceClient("download");
            // id is passed by ref, so the printed id is whatever the download leaves in it; length
            // and stream come back as out values.
            Dictionary<string, object> attributes = download.DownloadFile(ref id, out long length, out Stream stream);
            var downloaded = new MemoryStream();
            // Reading the whole stream gives downloaded.Length, printed beside the reported length
            // so the two can be compared; the copy is done before Close.
            stream.CopyTo(downloaded);
            download.Close();
            Console.WriteLine($"6. uploaded {content.Length} bytes as {id}; downloaded {length} ({downloaded.Length} read), attributes: {string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value))}");
        }
    }
}
