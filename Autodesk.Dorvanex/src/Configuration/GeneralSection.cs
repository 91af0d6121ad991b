// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Configuration
{
    // ReSharper restore CheckNamespace

    using System.Configuration;

    /// <summary>
    /// Section read from dorvanex/generalSettings, holding region and constants. Both are optional.
    /// </summary>
    public class GeneralSection : ConfigurationSection
    {
        [ConfigurationProperty("region", IsRequired = false)]
        public RegionElement Region { get { return (RegionElement)this["region"]; } }

        [ConfigurationProperty("constants", IsRequired = false)]
        public ConstantsElementCollection Constants { get { return (ConstantsElementCollection)this["constants"]; } }
    }
}
