// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Configuration
{
    // ReSharper restore CheckNamespace

    using System.Configuration;
    using Microsoft.Practices.Unity.Configuration;

    /// <summary>
    /// Declares the sections expected inside the dorvanex group. Each property returns null when its
    /// section is absent.
    /// </summary>
    public class SectionGroup : ConfigurationSectionGroup
    {
        /// <summary>
        /// The Sections indexer gives null for an absent section, so each getter here can return
        /// null; Settings instead wraps most sections in an empty fallback.
        /// </summary>
        [ConfigurationProperty("generalSettings", IsRequired = false)]
        public GeneralSection GeneralSection { get { return (GeneralSection)Sections["generalSettings"]; } }

        /// <summary>
        /// These key strings must match the ones Settings passes to GetSection, such as
        /// credentialsSettings, or the two access routes would read different sections.
        /// </summary>
        [ConfigurationProperty("credentialsSettings", IsRequired = false)]
        public CredentialsSection CredentialsSecton { get { return (CredentialsSection)Sections["credentialsSettings"]; } }

		[ConfigurationProperty("circuitBreakerSettings", IsRequired = false)]
		public CircuitBreakersSection CircuitBreakersSection { get { return (CircuitBreakersSection)Sections["circuitBreakerSettings"]; } }

		[ConfigurationProperty("endpointSettings", IsRequired = false)]
        public EndpointSection EndpointSection { get { return (EndpointSection)Sections["endpointSettings"]; } }

		[ConfigurationProperty("pathSettings", IsRequired = false)]
		public PathSection PathSection { get { return (PathSection)Sections["pathSettings"]; } }

		/// <summary>
		/// Unlike the other sections, Settings.Unity returns this one with no fallback, so
		/// ConfigureUnity receives null and reports false when it is absent.
		/// </summary>
		[ConfigurationProperty("unity", IsRequired = false, DefaultValue = null)]
        public UnityConfigurationSection UnitySection { get { return (UnityConfigurationSection)Sections["unity"]; } }
    }
}
