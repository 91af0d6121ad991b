/*
 * An enum with two values, Internal (0) and Public (1).
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    public enum ApiLevel
    {
        Internal,
        Public
    }
}
