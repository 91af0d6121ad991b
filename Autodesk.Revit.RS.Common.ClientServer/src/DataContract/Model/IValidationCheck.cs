/*
 * Contract for an object that can report whether its own state is valid.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public interface IValidationCheck
    {
        bool isValid();
    }
}
