/*
 * Declares a factory that builds a WebRequest from a URL string.
 */
using System.Net;

namespace Autodesk.Social.Web
{
    public interface IWebRequestFactory
    {
        WebRequest CreateRequest(string url);
    }
}
