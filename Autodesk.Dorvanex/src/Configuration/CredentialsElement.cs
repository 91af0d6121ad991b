/*
 * Named credentials configuration: CredentialsElement holds a required name plus optional key,
 * secret and type strings, and CredentialsElementCollection gathers these elements keyed by name.
 */
namespace Autodesk.Dorvanex.Configuration
{
    using System;
    using System.Configuration;

    public class CredentialsElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } }

        /// <summary>
        /// This attribute is not required, so its absence does not fail loading, and callers cannot
        /// rely on a value being present.
        /// </summary>
        [ConfigurationProperty("key", IsRequired = false)]
        public string Key { get { return (string)this["key"]; } }

        [ConfigurationProperty("secret", IsRequired = false)]
        public string Secret { get { return (string)this["secret"]; } }

        [ConfigurationProperty("type", IsRequired = false)]
        public string Type { get { return (string)this["type"]; } }
    }

    [ConfigurationCollection(typeof(CredentialsElement))]
    public class CredentialsElementCollection : ConfigurationElementCollection
    {
        public CredentialsElement GetCredentials(string name)
        {
            // Returns null when no credentials element has that name.
            return (CredentialsElement)this.BaseGet(name);
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName { get { return "credentials"; } }

        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals("credential", StringComparison.InvariantCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new CredentialsElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The required name is the lookup key, so it must be unique within the collection.
            return ((CredentialsElement)element).Name;
        }
    }
}
