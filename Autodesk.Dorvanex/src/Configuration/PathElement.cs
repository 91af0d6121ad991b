/*
 * Another name/value configuration element: name is required and marked as the key, value is
 * optional, and both are read as strings.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System.Configuration;

    /// <summary>
    /// A named value.
    /// </summary>
    public class PathElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        [ConfigurationProperty("value", IsRequired = false)]
        public string Value { get { return (string)this["value"]; } }
    }
}
