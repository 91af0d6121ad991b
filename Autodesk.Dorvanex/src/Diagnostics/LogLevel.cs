/*
 * Five severities, Debug (0) to Fatal (4); AbstractLog treats any other value as Fatal.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
