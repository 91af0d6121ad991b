/*
 * Checks how execution contexts share registrations: the application context is a single
 * parentless root, child contexts resolve through it, a configuration section can replace a
 * default cache mapping, and TryRegisterType leaves an earlier registration in place. Each test
 * disposes the context or container it creates.
 */
using System;
using Autodesk.Dorvanex;
using Autodesk.Dorvanex.Caching;
using Autodesk.Dorvanex.Diagnostics;

namespace Autodesk.Tests.Dorvanex
{
    public class ExecutionContextTests
    {
        [Fact]
        public void ApplicationContextIsOneRootWhoseChildrenSeeItsRegistrations()
        {
            // ApplicationServices.Context returns the same instance on every read, so anything
            // registered on it stays visible to every later test in the process.
            IExecutionContext root = ApplicationServices.Context;
            Assert.Same(root, ApplicationServices.Context);
            Assert.Null(root.Parent);

            using (IExecutionContext child = root.CreateChildContext())
            {
                Assert.Same(root, child.Parent);
                // Both calls return the same metadata instance, which shows the child resolves it
                // through the root instead of building its own.
                Assert.Same(root.GetMetricsMetadata(), child.GetMetricsMetadata());
                Assert.IsType<NullLog>(child.GetLogger());
            }
        }

        [Fact]
        public void ConfiguredUnitySectionReplacesDefaultRegistration()
        {
            using (var context = new UnityExecutionContext())
            {
                // dorvanex/unity in App.config maps IObjectCache; the other caches keep their default.
                Assert.IsType<InMemoryCache>(context.GetObjectCache());
                Assert.IsType<NullCache>(context.GetDeepObjectCache());
                Assert.IsType<NullCache>(context.GetGlobalObjectCache());
            }
        }

        [Fact]
        public void TryRegisterTypeKeepsAnExistingRegistration()
        {
            using (var container = new UnityContainer())
            {
                // The first registration wins. The second IMetricsLog call is ignored, and for the
                // "named" ILog the later InjectionConstructor("x") is never applied.
                container.TryRegisterType<IMetricsLog, RecordingMetricsLog>(new ContainerControlledLifetimeManager());
                container.TryRegisterType<IMetricsLog, NullMetricsLog>(new ContainerControlledLifetimeManager());
                container.TryRegisterType<ILog, NullLog>("named", null, new InjectionConstructor());
                container.TryRegisterType<ILog, ConsoleLog>("named", null, new InjectionConstructor("x"));

                Assert.IsType<RecordingMetricsLog>(container.Resolve<IMetricsLog>());
                Assert.IsType<NullLog>(container.Resolve<ILog>("named"));
            }
        }
    }
}
