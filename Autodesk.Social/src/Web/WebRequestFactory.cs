/*
 * Creates web requests for a URL through WebRequest.Create, behind an interface so another factory
 * can be used in its place.
 */
namespace Autodesk.Social.Web
{

	using System.Net;

	internal class WebRequestFactory : IWebRequestFactory
	{
		#region Implementation of IWebRequestFactory

		public WebRequest CreateRequest(string url)
		{
			return WebRequest.Create(url);
		}
		#endregion
	}
}
