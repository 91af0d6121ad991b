/*
 * Empty fault detail for a synchronous upload larger than the allowed size.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	using Autodesk.Social.Services.Files.ServiceContracts;

	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://autodesk.com/files/2009/01")]
	public class FileTooLargeFault
	{
	}
}
