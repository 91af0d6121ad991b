/*
 * Maps constant child elements, matched case-insensitively, to ConstantElement objects keyed by
 * Name for lookup through GetConstant.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;

    [ConfigurationCollection(typeof(ConstantElement))]
    public class ConstantsElementCollection : ConfigurationElementCollection
    {
        public ConstantElement GetConstant(string name)
        {
            // Returns null when no constant has that name.
            return (ConstantElement)this.BaseGet(name);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName { get { return "constant"; } }

        protected override bool IsElementName(string elementName)
        {
            // The case-insensitive match means Constant and CONSTANT tags are accepted too.
            return elementName.Equals("constant", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ConstantElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return((ConstantElement)element).Name;
        }
    }
}
