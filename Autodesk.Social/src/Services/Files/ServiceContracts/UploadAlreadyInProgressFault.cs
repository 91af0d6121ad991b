/*
 * Empty data contract used as fault detail for an upload already in progress.
 */
namespace Autodesk.Social.Services.Files.ServiceContracts
{

	[System.Runtime.Serialization.DataContractAttribute(Namespace="http://autodesk.com/files/2009/01")]
	public class UploadAlreadyInProgressFault
	{
	}
}
