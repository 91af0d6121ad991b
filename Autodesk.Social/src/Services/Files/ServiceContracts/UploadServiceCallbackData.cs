/*
 * Plain data describing a finished upload: its result, size, application and scoping ids, upload
 * id, creation time and attributes.
 */
using System.Collections.Generic;

namespace Autodesk.Social.Services.Files.ServiceContracts
{
    public class UploadServiceCallbackData
    {
        public UploadFinishResult Result { get; set; }
        public long Size { get; set; }
        public string ApplicationId { get; set; }
        public string ScopingId { get; set; }
        public string UploadId { get; set; }
        public System.DateTime CreationTime { get; set; }

        public IDictionary<string, object> Attributes { get; set; }
    }
}
