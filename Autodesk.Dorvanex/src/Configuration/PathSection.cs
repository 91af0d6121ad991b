// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Configuration
{
    // ReSharper restore CheckNamespace

    using System.Configuration;

    /// <summary>
    /// Section read from dorvanex/pathSettings. It is optional, so an absent paths collection is empty.
    /// </summary>
    public class PathSection : ConfigurationSection
    {
        [ConfigurationProperty("paths", IsRequired = false)]
        public PathElementCollection Paths
        {
            get { return (PathElementCollection)this["paths"]; }
        }
    }
}
