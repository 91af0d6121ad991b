namespace Autodesk.Dorvanex.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Section read from dorvanex/circuitBreakerSettings. It is optional, so an absent collection is
    /// empty.
    /// </summary>
    public class CircuitBreakersSection : ConfigurationSection
    {
        [ConfigurationProperty("circuitBreakers", IsRequired = false)]
        public CircuitBreakerElementCollection CircuitBreakers
        {
            get { return (CircuitBreakerElementCollection)this["circuitBreakers"]; }
        }
    }
}
