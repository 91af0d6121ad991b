/*
 * Holds one static Unity container that supplies loggers and the log configurator, plus the
 * GetLogData flattening used by every extension class. A LoadConfiguration call must succeed
 * before GetLogger resolves a real ILog; until then GetLogger returns a NullLogger. Configuration
 * comes from the unity-logging section of the application config or of a named file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.Configuration;

namespace Autodesk.Dorvanex.Logging
{
    public static class LogManager
    {
        private static readonly string UnityConfigSection;
        /// <summary>
        /// Set to true only after a unity-logging section has loaded into the container.
        /// </summary>
        private static bool _isConfigured;
        private static readonly UnityContainer _container;

        static LogManager()
        {
            UnityConfigSection = "unity-logging";
            _isConfigured = false;
            _container = new UnityContainer();
        }

        public static void LoadConfiguration()
        {
            var config = (UnityConfigurationSection)ConfigurationManager.GetSection(UnityConfigSection);
            if (config != null)
            {
                _container.LoadConfiguration(config);
                _isConfigured = true;
                return;
            }
            throw new InvalidOperationException("Unable to load unity section.");
        }

        public static void LoadConfiguration(string configFile)
        {
            var file = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None);
            var config = (UnityConfigurationSection)configuration.GetSection(UnityConfigSection);
            if (config != null)
            {
                _container.LoadConfiguration(config);
                _isConfigured = true;
                return;
            }
            throw new InvalidOperationException("Unable to load unity section from: " + configFile);
        }

        public static ILog GetLogger(string name)
        {
            ILog logger = null;
            if (_isConfigured)
            {
                // Overrides the constructor parameter called name, so each logger carries the
                // requested name.
                logger = _container.Resolve<ILog>(new ParameterOverride("name", name));
            }

            if (logger == null)
            {
                logger = new NullLogger();
            }

            return logger;
        }
        public static ILog GetLogger(Type type)
        {
            // Uses the short type name without its namespace, so same-named types in different
            // namespaces share a logger name.
            return GetLogger(type.Name);
        }

        public static ILogConfigurator GetLogConfigurator()
        {
            // Does not check _isConfigured before resolving.
            return _container.Resolve<ILogConfigurator>();
        }

        /// <summary>
        /// Flattens a value one level for logging. Null stays null, and strings and value types are
        /// returned as is. An IDictionary is copied with its keys turned into strings. Any other
        /// object becomes a map from property names to raw values: new { Id = 5, Tags = list }
        /// gives { Id: 5, Tags: list }.
        /// </summary>
        public static object GetLogData(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is string || value.GetType().IsValueType || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }

            var dict = new Dictionary<string, object>();

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                foreach (DictionaryEntry item in dictionary)
                {
                    dict[item.Key.ToString()] = item.Value;
                }
                return dict;
            }

            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(value))
            {
                dict[prop.Name] = prop.GetValue(value);
            }
            return dict;
        }
    }

}
