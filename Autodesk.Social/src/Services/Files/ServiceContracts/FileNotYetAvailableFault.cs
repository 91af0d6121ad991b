/*
 * Empty fault detail for a download requested before the file can be served.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;

	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://autodesk.com/files/2009/01")]
	public class FileNotYetAvailableFault
	{
	}
}
