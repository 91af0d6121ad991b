/*
 * Contract for a configurator, run with no input or with a configuration file path.
 */
namespace Autodesk.Dorvanex.Logging
{
    public interface ILogConfigurator
    {
        void Configure();
        void Configure(string configFile);
    }
}
