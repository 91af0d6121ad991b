/*
 * Reads one circuit breaker's settings from configuration attributes. Every attribute is required,
 * and the name is the key that identifies the element within its collection.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System.Configuration;

    public class CircuitBreakerElement : ConfigurationElement
    {
        /// <summary>
        /// IsKey makes two elements with the same name collide in one collection; the collection's
        /// GetElementKey returns this value.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        [ConfigurationProperty("failure-threshold", IsRequired = true)]
        public double FailureThreshold { get { return (double)this["failure-threshold"]; } }

        /// <summary>
        /// The configuration system converts the text to a TimeSpan, so the attribute uses
        /// TimeSpan's text form, for example 00:00:30.
        /// </summary>
        [ConfigurationProperty("sampling-window", IsRequired = true)]
        public System.TimeSpan SamplingWindow { get { return (System.TimeSpan)this["sampling-window"]; } }

        [ConfigurationProperty("minimum-throughput", IsRequired = true)]
        public int MinimumThroughput { get { return (int)this["minimum-throughput"]; } }

        [ConfigurationProperty("duration-of-break", IsRequired = true)]
        public System.TimeSpan DurationOfBreak { get { return (System.TimeSpan)this["duration-of-break"]; } }

        [ConfigurationProperty("max-concurrent", IsRequired = true)]
        public int MaxConcurrentExecutions { get { return (int)this["max-concurrent"]; } }

        [ConfigurationProperty("max-queued", IsRequired = true)]
        public int MaxQueuedExecutions { get { return (int)this["max-queued"]; } }
    }
}
