/*
 * Empty data contract with no members, used as the fault type for an unauthenticated user.
 */
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Authorization
{
    [DataContract(Name = "UnauthenticatedUserFault", Namespace = "http://Autodesk.Revit.RevitServer.DataContract.Model")]
    public class UnauthenticatedUserFault
    {
    }
}
