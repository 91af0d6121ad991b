/*
 * Sets up log4net for the application. Initialize registers three named ILog mappings in the Unity
 * container, then stores the diagnostics and analytics log file names and paths as log4net global
 * properties. It then configures log4net from the application configuration file if the chosen
 * section exists there, or from the embedded XML resource if it does not. SetLogPaths runs before
 * configuration, so the properties already exist when log4net reads its configuration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Autodesk.Dorvanex.Configuration;
using Microsoft.Practices.Unity;
using log4net;
using log4net.Config;
using log4net.Util;

namespace Autodesk.Dorvanex.Diagnostics.log4net
{
    public class Log4NetApplication : IApplication
    {
        public void Initialize(IExecutionContext context, IDictionary<string, object> properties)
        {
            // Diagnostics and Analytics resolve to single container-held instances, while
            // DorvanexNamed is built fresh on every resolve.
            context.Container.RegisterType<ILog, Log>("DorvanexDiagnostics", new ContainerControlledLifetimeManager(), new InjectionConstructor("DorvanexDiagnostics"));
            context.Container.RegisterType<ILog, Log>("DorvanexNamed", new InjectionConstructor("DorvanexNamed"));
            context.Container.RegisterType<ILog, Log>("DorvanexAnalytics", new ContainerControlledLifetimeManager(), new InjectionConstructor("DorvanexAnalytics"));
            SetLogPaths(properties);
            // The section name comes from the log4net.Section property when given, else "log4net".
            if (ConfigurationManager.GetSection(GetSectionName(properties)) == null)
            {
                LoadEmbeddedConfig();
            }
            else
            {
                Configure(SystemInfo.ConfigurationFileLocation);
            }
        }

        /// <summary>
        /// If the path does not exist, a file with the same name in the application base directory
        /// is tried, and FileNotFoundException is thrown if that is missing too. ConfigureAndWatch
        /// reloads log4net whenever the file changes.
        /// </summary>
        public void Configure(string configFile)
        {
            FileInfo file = new FileInfo(configFile);

            if (!file.Exists)
            {
                string baseFileDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string fileName = Path.GetFileName(configFile);
                file = new FileInfo(Path.Combine(baseFileDirectory, fileName));

                if (!file.Exists)
                {
                    throw new FileNotFoundException();
                }
            }

            XmlConfigurator.ConfigureAndWatch(file);
        }

        private void LoadEmbeddedConfig()
        {
            // GetManifestResourceStream returns null when no resource has this exact
            // namespace-qualified name.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.ConfigResourceName))
            {
                XmlConfigurator.Configure(stream);
            }
        }

        /// <summary>
        /// Looks first in the Initialize properties, then in a configured path setting of the same
        /// name, then generates a name. E.g. for process host.exe and prefix "diagnostics",
        /// "diagnostics-host.exe" becomes "diagnostics-host.log". A non-string property value
        /// throws InvalidCastException.
        /// </summary>
        private string GetLogFile(IDictionary<string, object> dict, string propertyName, string defaultPrefix)
        {
            if (dict.TryGetValue(propertyName, out object value))
            {
                return (string)value;
            }

            PathElement pathElement = Settings.PathSettings.Paths.GetPath(propertyName);

            if (pathElement != null)
            {
                return pathElement.Value;
            }

            return Path.ChangeExtension(
                $"{defaultPrefix}-{Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName)}",
                Constants.LogExtension);
        }

        /// <summary>
        /// Uses the same first two lookups as GetLogFile but has no default, so it can return null
        /// and SetLogPaths then leaves that property unset.
        /// </summary>
        private string GetLogPath(IDictionary<string, object> dict, string propertyName)
        {
            if (dict.TryGetValue(propertyName, out object value))
            {
                return (string)value;
            }

            return Settings.PathSettings.Paths.GetPath(propertyName)?.Value;
        }

        private string GetSectionName(IDictionary<string, object> dict)
        {
            if (dict.TryGetValue(Log4NetProperties.Section, out object value))
            {
                return (string)value;
            }

            return Constants.Log4NetSection;
        }

        /// <summary>
        /// Null or whitespace values are skipped, leaving any global property already set under
        /// that key unchanged.
        /// </summary>
        private void SetLogPaths(IDictionary<string, object> properties)
        {
            string logFile = GetLogFile(properties, "diagnostics.LogFile", "diagnostics");
            if (!string.IsNullOrWhiteSpace(logFile))
            {
                GlobalContext.Properties[Keys.DiagnosticsLogName] = logFile;
            }

            string logPath = GetLogPath(properties, "diagnostics.LogPath");
            if (!string.IsNullOrWhiteSpace(logPath))
            {
                GlobalContext.Properties[Keys.DiagnosticsLogPath] = logPath;
            }

            logFile = GetLogFile(properties, "analytics.LogFile", "analytics");
            if (!string.IsNullOrWhiteSpace(logFile))
            {
                GlobalContext.Properties[Keys.AnalyticsLogName] = logFile;
            }

            logPath = GetLogPath(properties, "analytics.LogPath");
            if (!string.IsNullOrWhiteSpace(logPath))
            {
                GlobalContext.Properties[Keys.AnalyticsLogPath] = logPath;
            }
        }

    }
}
