namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Unity.Configuration;

    /// <summary>
    /// Typed access to the sections inside the "dorvanex" section group of the executable's
    /// configuration.
    /// </summary>
    public static class Settings
    {
        private static Configuration _config;

        /// <summary>
        /// Runs once per AppDomain, so the configuration is opened once and later file edits are
        /// not seen.
        /// </summary>
        static Settings()
        {
            _config = System.Configuration.ConfigurationManager.OpenExeConfiguration("");
            Guard.IsNull(_config, "config");
        }

        /// <summary>
        /// Gets the section group.
        /// </summary>
        public static SectionGroup SectionGroup { get { return GetSectionGroup() as SectionGroup; } }

        /// <summary>
        /// Gets the credentials settings.
        /// </summary>
        public static CredentialsSection CredentialsSettings
        {
            // This getter and the ones below return a new empty section rather than null when the
            // section is missing.
            get { return GetSection<CredentialsSection>("credentialsSettings") ?? new CredentialsSection(); }
        }

		/// <summary>
		/// Gets the circuit breaker settings.
		/// </summary>
		public static CircuitBreakersSection CircuitBreakersSection
		{
			get { return GetSection<CircuitBreakersSection>("circuitBreakerSettings") ?? new CircuitBreakersSection(); }
		}

		/// <summary>
		/// Gets the endpoint settings.
		/// </summary>
		public static EndpointSection EndpointSettings
        {
            get { return GetSection<EndpointSection>("endpointSettings") ?? new EndpointSection(); }
        }

        /// <summary>
        /// Gets the general settings.
        /// </summary>
        public static GeneralSection GeneralSettings
        {
            get { return GetSection<GeneralSection>("generalSettings") ?? new GeneralSection(); }
        }

		/// <summary>
		/// Gets the path settings.
		/// </summary>
		public static PathSection PathSettings
		{
			get { return GetSection<PathSection>("pathSettings") ?? new PathSection(); }
		}

		/// <summary>
		/// Gets the unity section.
		/// </summary>
		public static UnityConfigurationSection Unity
        {
            // Unlike the getters above, this returns null when there is no unity section.
            get { return GetSection<UnityConfigurationSection>("unity"); }
        }

        /// <summary>
        /// Gets the section group.
        /// </summary>
        public static ConfigurationSectionGroup GetSectionGroup()
        {
            // All the one-argument overloads look in the "dorvanex" group.
            return GetSectionGroup("dorvanex");
        }

        /// <summary>
        /// Gets the section group.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public static ConfigurationSectionGroup GetSectionGroup(string sectionGroupName)
        {
            // Any exception during lookup is discarded and the caller gets null.
            try
            {
                return _config.SectionGroups.Get(sectionGroupName);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Get the section.
        /// </summary>
        public static ConfigurationSection GetSection(
            string sectionGroupName,
            string sectionName)
        {
            var sectionGroup = GetSectionGroup(sectionGroupName);
            // Null when the group is missing, or when the group has no section of that name.
            return sectionGroup?.Sections.Get(sectionName);
        }

        /// <summary>
        /// Get the section.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public static ConfigurationSection GetSection(string sectionName)
        {
            return GetSection("dorvanex", sectionName);
        }

        /// <summary>
        /// Gets the typed section.
        /// </summary>
        public static T GetSection<T>(
            string sectionGroupName,
            string sectionName) where T : ConfigurationSection
        {
            // Null also when the section exists but is not of type T.
            return GetSection(sectionGroupName, sectionName) as T;
        }

        /// <summary>
        /// Gets the typed section.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public static T GetSection<T>(string sectionName) where T : ConfigurationSection
        {
            return GetSection<T>("dorvanex", sectionName);
        }
    }
}
