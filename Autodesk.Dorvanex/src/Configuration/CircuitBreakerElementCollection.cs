/*
 * Maps circuitBreaker child elements, matched case-insensitively, to CircuitBreakerElement objects
 * keyed by their name, so a single breaker can be looked up by name.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;

    [ConfigurationCollection(typeof(CircuitBreakerElement))]
    public class CircuitBreakerElementCollection : ConfigurationElementCollection
    {
        public CircuitBreakerElement GetCircuitBreaker(string name)
        {
            // BaseGet returns null when no element has that key, so callers must handle a missing
            // breaker.
            return (CircuitBreakerElement)this.BaseGet(name);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            // Children appear under their own tag name rather than as add/remove/clear entries.
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName { get { return "circuitBreaker"; } }

        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals("circuitBreaker", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new CircuitBreakerElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((CircuitBreakerElement)element).Name;
        }
    }
}
