using System;
using System.IO;

namespace Autodesk.Tests
{
    /// <summary>
    /// Runs a probe in a new AppDomain whose configuration file is Empty.config, so static state
    /// that reads the application configuration starts afresh there, and what the probe changes
    /// (Mono's System.Web replaces the configuration system once an HttpContext is made) stays there.
    /// </summary>
    public static class IsolatedDomain
    {
        public static string Run<TProbe>() where TProbe : MarshalByRefObject, IProbe
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Empty.config"),
            };
            // The domain is not unloaded: under Mono, unloading a domain that has started System.Web
            // can crash the test host.
            AppDomain domain = AppDomain.CreateDomain("empty-config", null, setup);
            var probe = (IProbe)domain.CreateInstanceAndUnwrap(typeof(TProbe).Assembly.FullName, typeof(TProbe).FullName);
            return probe.Describe();
        }

        public interface IProbe
        {
            string Describe();
        }
    }
}
