/*
 * Contract for a message that carries a readable and settable service session token.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken
{
    public interface IServiceSessionToken
    {
        ServiceSessionToken SessionToken
        {
            get;
            set;
        }

    }
}
