/*
 * Registers a Unity type mapping only when none exists yet for the same source type and name, so
 * the first registration wins and later calls change nothing. Each method returns the container
 * for chaining.
 */
namespace Autodesk.Dorvanex
{
    using Microsoft.Practices.Unity;

    /// <summary>
    /// Registrations that leave an existing registration of the same type and name in place.
    /// </summary>
    public static class IUnityContainerExtensions
    {
        public static IUnityContainer TryRegisterType<T>(this IUnityContainer container, string name = null, ITypeLifetimeManager lifetimeManager = null)
        {
            return container.TryRegisterType<T, T>(name, lifetimeManager);
        }

        public static IUnityContainer TryRegisterType<TFrom, TTo>(this IUnityContainer container, ITypeLifetimeManager lifetimeManager)
            where TTo : TFrom
        {
            return container.TryRegisterType<TFrom, TTo>(null, lifetimeManager);
        }

        public static IUnityContainer TryRegisterType<TFrom, TTo>(this IUnityContainer container, string name, ITypeLifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
            where TTo : TFrom
        {
            // The check looks only at TFrom and name: an existing mapping to a different target
            // still blocks this one, while the same TFrom under another name does not.
            if (!container.IsRegistered<TFrom>(name))
            {
                container.RegisterType<TFrom, TTo>(name, lifetimeManager, injectionMembers);
            }

            return container;
        }
    }
}
