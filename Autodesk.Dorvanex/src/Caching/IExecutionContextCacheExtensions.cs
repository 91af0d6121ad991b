/*
 * Resolves the three cache contracts from an execution context's Unity container.
 * InitializeCaching registers NullCache for each contract through TryRegisterType with a
 * ContainerControlledLifetimeManager, so a container hands back the same cache on every resolve of
 * that contract.
 */
using Microsoft.Practices.Unity;

namespace Autodesk.Dorvanex.Caching
{
    public static class IExecutionContextCacheExtensions
    {
        public static IObjectCache GetObjectCache(this IExecutionContext context)
        {
            return context.Container.Resolve<IObjectCache>();
        }

        public static IDeepObjectCache GetDeepObjectCache(this IExecutionContext context)
        {
            return context.Container.Resolve<IDeepObjectCache>();
        }

        public static IGlobalObjectCache GetGlobalObjectCache(this IExecutionContext context)
        {
            return context.Container.Resolve<IGlobalObjectCache>();
        }

        /// <summary>
        /// Each contract gets its own lifetime manager, and so its own NullCache instance.
        /// </summary>
        internal static void InitializeCaching(this IExecutionContext context)
        {
            var container = context.Container;

            container.TryRegisterType<IObjectCache, NullCache>(new ContainerControlledLifetimeManager());
            container.TryRegisterType<IDeepObjectCache, NullCache>(new ContainerControlledLifetimeManager());
            container.TryRegisterType<IGlobalObjectCache, NullCache>(new ContainerControlledLifetimeManager());
        }
    }
}
