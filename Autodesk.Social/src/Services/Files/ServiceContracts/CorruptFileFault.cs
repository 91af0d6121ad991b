/*
 * Empty data contract sent as the fault detail when an uploaded file is reported corrupt.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://autodesk.com/files/2009/01")]
	public class CorruptFileFault
	{
	}
}
