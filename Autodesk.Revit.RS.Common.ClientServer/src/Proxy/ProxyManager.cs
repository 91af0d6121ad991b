using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Autodesk.Dorvanex.Logging;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions;


namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    /// <summary>
    /// This class manages the instantiation of all proxy factories for each service contract and each binding.
    /// </summary>
    public class ProxyManager : IProxyManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        Dictionary<Type, IClientProxyFactory> proxyFactoryCache;
        private ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        /// <summary>
        /// Pre-load proxy factories to gain the performance benefit on the first call of proxy.
        /// </summary>
        /// <param name="serviceContracts"></param>
        public ProxyManager(List<String> serviceContracts)
        {
            // These ServicePointManager settings apply to the whole AppDomain, so they change
            // every HTTP connection in the process, not only these proxies. Without
            // Expect100Continue=false, requests with a body wait for a 100-Continue reply before
            // sending it.
            System.Net.ServicePointManager.Expect100Continue = false;
            // Turning Nagle off sends small request packets at once instead of holding them back
            // to batch with later data.
            System.Net.ServicePointManager.UseNagleAlgorithm = false;

            try
            {
                Log.Info("Initializing Proxy Manager");
                rwl.EnterWriteLock();

                proxyFactoryCache = new Dictionary<Type, IClientProxyFactory>();

                foreach (String serviceContract in serviceContracts)
                {
                    // An unresolvable assembly-qualified name returns null here, and the next line
                    // then throws, so the whole constructor fails.
                    Type serviceContractType = Type.GetType(serviceContract);

                    // Trim off the leading "I" from the service contract type name
                    String endpointName = serviceContractType.Name.Substring(1);

                    // Example: "IModelService" gives "ModelService" and the relative address
                    // "/ModelService2015/ModelService.svc/". A contract listed twice makes Add
                    // throw.
                    proxyFactoryCache.Add(serviceContractType, new ClientProxyFactory(this, "/" + endpointName + "2015/" + endpointName + ".svc/"));
                }
            }
            finally
            {
                // The lock may not be held if something before EnterWriteLock threw. Exiting an
                // unheld lock would throw and hide the original exception.
                if (rwl.IsWriteLockHeld) rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// A method to get the relative address of the proxy factory for a contract type
        /// </summary>
        /// <param name="t">An interface that defines the service contract</param>
        /// <returns>The relative address of the proxy factory for a contract type</returns>
        public String GetRelativeAddressFromFactory(Type t)
        {
            return GetClientProxyFactory(t).RelativeAddress;
        }

        /// <summary>
        /// A method to get a client proxy object for a contract type
        /// </summary>
        /// <typeparam name="T">A WCF Service Contract interface</typeparam>
        /// <param name="clientAction">The type of action performed by the service</param>
        /// <param name="channelKey">A unique id</param>
        /// <returns></returns>
        public IClientProxy<T> GetProxy<T>(IClientAction clientAction, String channelKey)
        {
            IClientProxy<T> clientProxyObj = GetProxy<T>(clientAction);
            // ProxyProvider later uses ChannelKey to find and remove this proxy from its cache.
            clientProxyObj.ChannelKey = channelKey;
            return clientProxyObj;
        }

        /// <summary>
        /// A method to get a client proxy object for a contract type
        /// </summary>
        /// <typeparam name="T">A WCF Service Contract interface</typeparam>
        /// <param name="clientAction">The type of action performed by the service</param>
        /// <returns>An object representing the service contract, i.e., an instance of T</returns>
        public IClientProxy<T> GetProxy<T>(IClientAction clientAction)
        {
            return GetClientProxyFactory(typeof(T)).GetProxy<T>(clientAction);
        }

        public IClientProxyFactory GetClientProxyFactory(Type t)
        {
            IClientProxyFactory proxyFactoryObject;

            try
            {
                // Get read lock since this is read-only operation
                rwl.EnterReadLock();

                // An unregistered contract type is an error here, never a null result.
                if (!proxyFactoryCache.TryGetValue(t, out proxyFactoryObject))
                {
                    throw new ProxyGenerationException("Could not locate a client proxy factory of type " + t.FullName);
                }
            }
            finally
            {
                // The same check as in the constructor: exit only if EnterReadLock was actually
                // reached.
                if (rwl.IsReadLockHeld) rwl.ExitReadLock();
            }

            return proxyFactoryObject;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (proxyFactoryCache != null)
                {
                    foreach (KeyValuePair<Type, IClientProxyFactory> kvp in proxyFactoryCache)
                    {
                        IClientProxyFactory proxyFactory = kvp.Value;
                        if (proxyFactory != null)
                        {
                            proxyFactory.Dispose();
                            proxyFactory = null;
                        }
                    }
                    // After disposal both fields are null, so a repeated Dispose does nothing
                    // more.
                    proxyFactoryCache = null;
                }

                if (rwl != null)
                {
                    rwl.Dispose();
                    rwl = null;
                }
            }
        }
    }
}
