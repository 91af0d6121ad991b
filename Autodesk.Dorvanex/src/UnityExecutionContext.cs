namespace Autodesk.Dorvanex
{
    using Autodesk.Dorvanex.Caching;
    using Autodesk.Dorvanex.Configuration;
    using Autodesk.Dorvanex.Diagnostics;
    using Microsoft.Practices.Unity;

    /// <summary>
    /// An <see cref="IExecutionContext"/> over a Unity container; a child context works in a child
    /// container of its parent's.
    /// </summary>
    public class UnityExecutionContext : IExecutionContext
    {
        /// <summary>
        /// Creates a root context. The "unity" section of the dorvanex group is loaded first, so
        /// its registrations win over the diagnostics and caching defaults registered after it.
        /// </summary>
        public UnityExecutionContext()
            : this(null, new UnityContainer())
        {
            this.ConfigureUnity("unity");
            this.InitializeDiagnostics();
            this.InitializeCaching();
        }

        private UnityExecutionContext(IExecutionContext parent, IUnityContainer container)
        {
            this.Parent = parent;
            this.Container = container;
        }

        public IUnityContainer Container { get; }

        public IExecutionContext Parent { get; }

        public IExecutionContext CreateChildContext()
        {
            return new UnityExecutionContext(this, this.Container.CreateChildContainer());
        }

        public void Dispose()
        {
            this.Container.Dispose();
        }
    }
}
