/*
 * Maps path child elements, matched case-insensitively, to PathElement objects keyed by Name for
 * lookup through GetPath.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;

    [ConfigurationCollection(typeof(PathElement))]
    public class PathElementCollection : ConfigurationElementCollection
    {
        public PathElement GetPath(string name)
        {
            // Returns null when no path has that name.
            return (PathElement)BaseGet(name);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName { get { return "path"; } }

        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals("path", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PathElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The name is the key, so two paths with the same name collide.
            return((PathElement)element).Name;
        }
    }
}
