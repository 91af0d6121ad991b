/*
 * Disposable scope owning a Unity container, able to create child contexts linked to it.
 */
using Microsoft.Practices.Unity;
using System;

namespace Autodesk.Dorvanex
{
    public interface IExecutionContext : IDisposable
    {
        IUnityContainer Container { get; }

        IExecutionContext CreateChildContext();
        IExecutionContext Parent { get; }
    }
}
