namespace Autodesk.Dorvanex.Net.Http
{
    using System.Net.Http;
    using System.Threading.Tasks;

    internal class HttpRequestMarshaller : IMarshaller<IRequestMetadata, HttpRequestMessage>
    {
        public HttpRequestMarshaller(object requestId)
        {
            this.RequestId = requestId;
        }

        public object RequestId { get; private set; }

        /// <summary>
        /// Builds a fresh message each call; the content object is attached, not copied.
        /// </summary>
        public Task<HttpRequestMessage> MarshalAsync(IRequestMetadata input)
        {
            var request = new HttpRequestMessage();
            request.Method = input.Method;
            request.RequestUri = input.RequestUri;

            // The request id goes first, so a matching header in the input is added as a second
            // value.
            request.Headers.Add("x-ads-request-id", RequestId.ToString());
            foreach (var kvp in input.Headers)
            {
                // Headers.Add throws on content headers such as Content-Type; those belong in
                // ContentHeaders.
                request.Headers.Add(kvp.Key, kvp.Value);
            }

            // Content headers are applied only when there is content; otherwise they are dropped.
            if (input.Content != null)
            {
                request.Content = input.Content;

                foreach (var kvp in input.ContentHeaders)
                {
                    // The content object is shared by every marshal of this input, so a header
                    // set by an earlier marshal, or by the content itself, is replaced.
                    request.Content.Headers.Remove(kvp.Key);
                    request.Content.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            return Task.FromResult(request);
        }
    }
}
