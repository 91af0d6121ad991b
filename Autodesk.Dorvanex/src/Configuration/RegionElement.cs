namespace Autodesk.Dorvanex.Configuration
{
    using System.Configuration;

    /// <summary>
    /// The region of generalSettings, e.g. &lt;region name="us-east-1" /&gt;.
    /// </summary>
    public class RegionElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = false)]
        public string Name { get { return (string)this["name"]; } }
    }
}
