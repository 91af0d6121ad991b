/*
 * Empty data contract used as the general fault detail for file operations.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;

	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://autodesk.com/files/2009/01")]
	public class FileFault
	{
	}
}
