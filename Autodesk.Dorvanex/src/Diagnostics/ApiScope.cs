/*
 * Two values, External (0) and Internal (1); Internal is 1 here but 0 in ApiLevel.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    public enum ApiScope
    {
        External,
        Internal
    }
}
