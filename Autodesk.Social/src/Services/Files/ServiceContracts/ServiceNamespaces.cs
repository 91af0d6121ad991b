/*
 * Shared XML namespace for the files service contracts, referenced by their service contract
 * attributes.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;

	public static class ServiceNamespaces
	{
		public const string FilesService = "http://autodesk.com/files/2009/01";
	}
}
