namespace Autodesk.Dorvanex.Configuration
{
    using Microsoft.Practices.Unity.Configuration;

    /// <summary>
    /// Loads Unity container configuration from a section inside the dorvanex group.
    /// </summary>
    public static class IExecutionContextUnityExtensions
    {
        /// <summary>
        /// Configure unity using a given section name
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sectionName">Name of section</param>
        /// <returns>true if section exists, false otherwise</returns>
        public static bool ConfigureUnity(this IExecutionContext context, string sectionName)
        {
            Guard.IsNullOrWhiteSpace(sectionName, "sectionName");
            var success = false;

            // The name is looked up inside the dorvanex group, not at the top level.
            var section = Settings.GetSection<UnityConfigurationSection>(sectionName);

            // When the section is absent, the container is left untouched and false is returned.
            if (null != section)
            {
                context.Container.LoadConfiguration(section);
                success = true;
            }
            return success;
        }
    }
}
