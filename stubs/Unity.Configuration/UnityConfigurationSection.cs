// Stand-in for Unity.Configuration (assembly Microsoft.Practices.Unity.Configuration), which no
// registry serves for Unity 5: a "unity" section holding one container of register elements
// (type, mapTo, optional name, optional <lifetime type="singleton" />), and LoadConfiguration,
// which registers each of them in a Unity 5 container. Types are given by assembly-qualified name.
using System;
using System.Configuration;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("container")]
        public ContainerElement Container
        {
            get { return (ContainerElement)this["container"]; }
        }
    }

    [ConfigurationCollection(typeof(RegisterElement), AddItemName = "register")]
    public class ContainerElement : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "register"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new RegisterElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            var register = (RegisterElement)element;
            return register.TypeName + "|" + register.Name;
        }
    }

    public class RegisterElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("mapTo")]
        public string MapTo
        {
            get { return (string)this["mapTo"]; }
        }

        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        [ConfigurationProperty("lifetime")]
        public LifetimeElement Lifetime
        {
            get { return (LifetimeElement)this["lifetime"]; }
        }
    }

    public class LifetimeElement : ConfigurationElement
    {
        [ConfigurationProperty("type")]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }
    }

    public static class UnityContainerConfigurationExtensions
    {
        public static IUnityContainer LoadConfiguration(this IUnityContainer container, UnityConfigurationSection section)
        {
            foreach (RegisterElement register in section.Container)
            {
                // Names go to Type.GetType as written. Unlike Unity, which also resolves aliases
                // and names through declared namespaces and assemblies, any other name throws
                // here.
                Type from = Type.GetType(register.TypeName, true);
                Type to = string.IsNullOrEmpty(register.MapTo) ? from : Type.GetType(register.MapTo, true);
                string name = string.IsNullOrEmpty(register.Name) ? null : register.Name;
                // Lifetime types other than "singleton" get no manager here, unlike Unity, which
                // maps its other aliases and type names to their managers.
                ITypeLifetimeManager lifetime = register.Lifetime.TypeName == "singleton"
                    ? new ContainerControlledLifetimeManager()
                    : null;
                container.RegisterType(from, to, name, lifetime);
            }

            return container;
        }
    }
}
