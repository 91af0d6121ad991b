namespace Autodesk.Dorvanex.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Section read from dorvanex/credentialsSettings. It is optional, so an absent collection is empty.
    /// </summary>
    public class CredentialsSection : ConfigurationSection
    {
        [ConfigurationProperty("credentials", IsRequired = false)]
        public CredentialsElementCollection Credentials
        {
            get { return (CredentialsElementCollection) this["credentials"]; }
        }
    }
}
