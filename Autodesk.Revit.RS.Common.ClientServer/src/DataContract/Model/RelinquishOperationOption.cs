/*
 * Relinquish scope with None at 0, All at 1 and Partial at 2; it is not a data contract.
 */
namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public enum RelinquishOperationOption
    {
        None = 0,
        All,
        Partial
    }
}
