/*
 * Download response that carries a resource's content stream and exposes the resource file name
 * through the attributes dictionary under the ResourceFileName key.
 */
using System.ServiceModel;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [MessageContract(WrapperName = "ReadDataResponseMessage", WrapperNamespace = "Autodesk.Revit.RS.Common.ClientServer.DataContract.Message", IsWrapped = true)]
    public class ReadDataResponseMessage : FileDownloadMessageStream
    {
        public ReadDataResponseMessage()
        {
        }

        /// <summary>
        /// Wraps an existing download message by passing its attributes, file id, length and stream
        /// to the base constructor.
        /// </summary>
        public ReadDataResponseMessage(FileDownloadMessageStream baseStream)
            : base(baseStream.Attributes, baseStream.FileId, baseStream.StreamLength, baseStream.Stream)
        {
        }

        public string ModelDataResourceFileName
        {
            get
            {
                // With no dictionary the getter returns empty, but a missing key or a non-string
                // value returns null.
                if (Attributes != null)
                {
                    object name;
                    Attributes.TryGetValue("ResourceFileName", out name);
                    return name as string;
                }
                return string.Empty;
            }
            set
            {
                if (Attributes == null)
                {
                    // The setter creates the dictionary on first use, so after any set Attributes
                    // is non-null.
                    Attributes = new System.Collections.Generic.Dictionary<string, object>();
                }

                Attributes["ResourceFileName"] = value;
            }
        }
    }
}
