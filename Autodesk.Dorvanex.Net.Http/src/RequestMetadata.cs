/*
 * Holds the parts of an outgoing REST request (endpoint, path segments, query parameters, headers
 * and content) and assembles the full request URI from them on demand through UriStringBuilder.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;

    public class RequestMetadata : IRequestMetadata
    {
        /// <summary>
        /// Path segments are kept separately so the path can be read or changed one segment at a
        /// time through PathComponents.
        /// </summary>
        private IList<string> _path = new List<string>();

        public RequestMetadata()
        {
            Headers = new Dictionary<string, string>();
            ContentHeaders = new Dictionary<string, string>();
            Parameters = new Dictionary<string, HashSet<string>>();
        }

        public HttpContent Content { get; set; }

        public Uri Endpoint { get; set; }

        public IDictionary<string, string> Headers { get; private set; }

        public IDictionary<string, string> ContentHeaders { get; private set; }

        public HttpMethod Method { get; set; }

        public IDictionary<string, HashSet<string>> Parameters { get; private set; }

        public string Path
        {
            get
            {
                return UriStringBuilder.CombinePathComponents(_path);
            }
            set
            {
                // The old list is emptied before being replaced, so a list taken earlier from
                // PathComponents ends up empty rather than holding the new path.
                _path.Clear();
                _path = UriStringBuilder.ParsePath(value);
            }
        }

        public IList<string> PathComponents
        {
            get
            {
                return _path;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so changes to Endpoint, the path or Parameters show up on the
        /// next access.
        /// </summary>
        public Uri RequestUri
        {
            get
            {
                return GetCompleteUri();
            }
        }

        public RestServiceRequest Request { get; set; }

        private Uri GetCompleteUri()
        {
            var uriBuilder = new UriStringBuilder(Endpoint);
            uriBuilder.PathComponents.AddRange(_path);
            // Keys whose value set is null are skipped; each value in a set becomes its own query
            // entry under the same key, e.g. tag with {a, b} adds two tag entries in the set's
            // enumeration order.
            foreach (var parameter in Parameters.Where(kvp => kvp.Value != null))
            {
                foreach (var value in parameter.Value)
                {
                    uriBuilder.QueryComponents.Add(parameter.Key, value);
                }
            }

            return uriBuilder.ToUri();
        }
    }
}
