/*
 * Contract for a type that can derive a model identity from its own data.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public interface IModelIdentityExtractor
    {
        ModelIdentity extractModelIdentity();
    }
}
