/*
 * Defines the property key that chooses which log4net configuration section to read.
 */
namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    public static class Log4NetProperties
    {
        public const string Section = "log4net.Section";
    }
}
