// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Configuration
{
    // ReSharper restore CheckNamespace

    using System.Configuration;

    /// <summary>
    /// Section read from dorvanex/endpointSettings. It is optional, so an absent collection is empty.
    /// </summary>
    public class EndpointSection : ConfigurationSection
    {
        [ConfigurationProperty("endpoints", IsRequired = false)]
        public EndpointElementCollection Endpoints
        {
            get { return (EndpointElementCollection)this["endpoints"]; }
        }
    }
}
