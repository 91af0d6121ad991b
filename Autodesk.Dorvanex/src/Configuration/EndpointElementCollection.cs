/*
 * Maps endpoint child elements, matched case-insensitively, to EndpointElement objects keyed by
 * Name for lookup through GetEndpoint.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;

    [ConfigurationCollection(typeof(EndpointElement))]
    public class EndpointElementCollection : ConfigurationElementCollection
    {
        public EndpointElement GetEndpoint(string name)
        {
            // Returns null when no endpoint has that name.
            return (EndpointElement) this.BaseGet(name);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName { get { return "endpoint"; } }

        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals("endpoint", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new EndpointElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The name is the key, so two endpoints with the same name collide.
            return ((EndpointElement) element).Name;
        }
    }
    }
