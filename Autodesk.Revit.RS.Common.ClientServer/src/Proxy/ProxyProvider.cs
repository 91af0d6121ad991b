using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Autodesk.Revit.RS.Common.ClientServer.Proxy.Actions;
using Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    /// <summary>
    /// Shared access point to service proxies. It holds at most one cached proxy per binding name
    /// and contract type name. Uncached proxies are requested on each call and belong to the
    /// caller.
    /// </summary>
    public class ProxyProvider : IDisposable
    {
        /// <summary>
        /// volatile keeps the unlocked null check in Instance from seeing the reference before the
        /// constructor's writes are visible.
        /// </summary>
        static volatile ProxyProvider proxyProvider;
        // In order to keep thread safety. Do not use static for these private fields.
        private IProxyManager proxyManager;
        private ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();
        private Dictionary<string, IClientProxy> channelCache = new Dictionary<string, IClientProxy>();
        bool disposed = false;
        /// <summary>
        /// Guards only the one-time creation of the shared instance.
        /// </summary>
        static object lockObj = new object();

        private ProxyProvider(List<String> serviceContracts)
        {
            proxyManager = new ProxyManager(serviceContracts);
        }

        /// <summary>
        /// The single shared instance, created on first use.
        /// Pre-loads proxy factories for the configured WCF service contract interfaces.
        /// </summary>
        public static ProxyProvider Instance
        {
            get
            {
                if (proxyProvider == null)
                {
                    lock (lockObj)
                    {   // Avoid creating more than one object when pass "if" check concurrently.
                        if (proxyProvider == null)
                        {
                            List<String> serviceContracts = new List<String>();
                            // ProxyManager resolves this name with Type.GetType, so the named
                            // assembly must be loadable. The first access also applies the
                            // ServicePointManager settings made in that constructor.
                            serviceContracts.Add("Autodesk.Revit.RS.Common.ClientServer.ServiceContract.Model.IModelService, Autodesk.C4R.Model.Common");
                            proxyProvider = new ProxyProvider(serviceContracts);
                        }
                    }
                }
                return proxyProvider;
            }
        }

        /// <summary>
        /// Bypasses the channel cache. Nothing in this class tracks or disposes the returned proxy.
        /// </summary>
        public IClientProxy<T> GetHttpHealthProxy<T>()
        {
            return proxyManager.GetProxy<T>(HttpHealthAction.GetAction());
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using streamed http binding and default endpoint configuration name.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetStreamedProxy<T>()
        {
            return GetStreamedProxy<T>(true);
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using streamed http binding and default endpoint configuration name.
        /// 
        /// If this method is called with the useCache flag set to true then the Caller does not need to dispose of the proxy
        /// as it will be handled on the ProxyProvider dispose as well as per proxy channel faults.
        /// 
        /// If this method is called with the useCache flag set to false then the Caller MUST dispose of the proxy manually by calling Dispose on the proxy object.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <param name="useCache">
        /// True will use cached channels. 
        /// A cached channel will be handled by the ProxyProvider based on its disposal as well as channel faults for that channel.  
        /// In this case the calling code does not need to manually dispose of the proxy when not in use.
        /// False will create a new channel for each call to this method.
        /// In this case the calling code MUST call Dispose on the proxy when the proxy is no longer being used.
        /// </param>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetStreamedProxy<T>(Boolean useCache)
        {
            if (useCache)
            {
                return GetChannelFromCache<T>(BasicHttpStreamAction.GetAction());
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicHttpStreamAction.GetAction());
            }
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using buffered http binding and default endpoint configuration name.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetBufferedProxy<T>()
        {
            return GetBufferedProxy<T>(true);
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using buffered http binding and default endpoint configuration name.
        /// 
        /// If this method is called with the useCache flag set to true then the Caller does not need to dispose of the proxy
        /// as it will be handled on the ProxyProvider dispose as well as per proxy channel faults.
        /// 
        /// If this method is called with the useCache flag set to false then the Caller MUST dispose of the proxy manually by calling Dispose on the proxy object.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <param name="useCache">
        /// True will use cached channels. 
        /// A cached channel will be handled by the ProxyProvider based on its disposal as well as channel faults for that channel.  
        /// In this case the calling code does not need to manually dispose of the proxy when not in use.
        /// False will create a new channel for each call to this method.
        /// In this case the calling code MUST call Dispose on the proxy when the proxy is no longer being used.
        /// </param>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetBufferedProxy<T>(Boolean useCache)
        {
            if (useCache)
            {
                return GetChannelFromCache<T>(BasicHttpBufferAction.GetAction());
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicHttpBufferAction.GetAction());
            }
        }

        public Uri GetProxyUri<T>(IClientAction action)
        {
            // Throws ProxyGenerationException if T has no registered factory. For IModelService
            // this is "/ModelService2015/ModelService.svc/", which is passed to the action's
            // GetEndpointAddress.
            String relativeAddress = proxyManager.GetRelativeAddressFromFactory(typeof(T));
            return action.GetEndpointAddress(relativeAddress).Uri;
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using long running buffered http binding and default endpoint configuration name.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetLongRunningBufferedProxy<T>()
        {
            return GetLongRunningBufferedProxy<T>(true);
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using long running buffered http binding and default endpoint configuration name.
        /// 
        /// If this method is called with the useCache flag set to true then the Caller does not need to dispose of the proxy
        /// as it will be handled on the ProxyProvider dispose as well as per proxy channel faults.
        /// 
        /// If this method is called with the useCache flag set to false then the Caller MUST dispose of the proxy manually by calling Dispose on the proxy object.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <param name="useCache">
        /// True will use cached channels. 
        /// A cached channel will be handled by the ProxyProvider based on its disposal as well as channel faults for that channel.  
        /// In this case the calling code does not need to manually dispose of the proxy when not in use.
        /// False will create a new channel for each call to this method.
        /// In this case the calling code MUST call Dispose on the proxy when the proxy is no longer being used.
        /// </param>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetLongRunningBufferedProxy<T>(Boolean useCache)
        {
            if (useCache)
            {
                return GetChannelFromCache<T>(BasicHttpLongRunningBufferAction.GetAction());
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicHttpLongRunningBufferAction.GetAction());
            }
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using fast binding and default endpoint configuration name.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetFastProxy<T>()
        {
            return GetFastProxy<T>(true);
        }

        /// <summary>
        /// A method to get a client proxy for a WCF service contract using fast binding and default endpoint configuration name.
        /// 
        /// If this method is called with the useCache flag set to true then the Caller does not need to dispose of the proxy
        /// as it will be handled on the ProxyProvider dispose as well as per proxy channel faults.
        /// 
        /// If this method is called with the useCache flag set to false then the Caller MUST dispose of the proxy manually by calling Dispose on the proxy object.
        /// </summary>
        /// <typeparam name="T">A WCF service contract interface</typeparam>
        /// <param name="useCache">
        /// True will use cached channels. 
        /// A cached channel will be handled by the ProxyProvider based on its disposal as well as channel faults for that channel.  
        /// In this case the calling code does not need to manually dispose of the proxy when not in use.
        /// False will create a new channel for each call to this method.
        /// In this case the calling code MUST call Dispose on the proxy when the proxy is no longer being used.
        /// </param>
        /// <returns>A WCF service contract proxy object</returns>
        public IClientProxy<T> GetFastProxy<T>(Boolean useCache)
        {
            if (useCache)
            {
                return GetChannelFromCache<T>(BasicHttpFastAction.GetAction());
            }
            else
            {
                return proxyManager.GetProxy<T>(BasicHttpFastAction.GetAction());
            }
        }

        public void ClearProxyCache()
        {
            try
            {
                rwl.EnterWriteLock();

                // Every cached proxy is disposed before the dictionary is emptied, so the next
                // cached request opens a new channel, for example against a changed server
                // location.
                foreach (KeyValuePair<string, IClientProxy> kvp in channelCache)
                {
                    if (kvp.Value != null)
                    {
                        kvp.Value.Dispose();
                    }
                }
                channelCache.Clear();
            }
            finally
            {
                if (rwl.IsWriteLockHeld)
                {
                    rwl.ExitWriteLock();
                }
            }
        }
        /// <summary>
        /// Returns the shared proxy for this binding and contract. If its channel is missing or not
        /// Opened, the proxy is replaced first.
        /// </summary>
        private IClientProxy<T> GetChannelFromCache<T>(IClientAction clientAction)
        {
            string channelKey = GetChannelKey<T>(clientAction);
            try
            {
                // Only one thread at a time may hold the upgradeable lock, so the
                // check-then-create below runs one thread at a time and two threads cannot both
                // add the same key. Plain readers are not blocked until the write lock is taken.
                rwl.EnterUpgradeableReadLock();
                if (channelCache.ContainsKey(channelKey))
                {
                    IChannel channel = channelCache[channelKey].Channel;
                    // Any state other than Opened, including Faulted and Closed, makes the old
                    // proxy get disposed and rebuilt.
                    if ((null == channel) || !IsChannelOpen(channel))
                    {
                        // Dispose the proxy and remove from channelCache
                        rwl.EnterWriteLock();
                        channelCache[channelKey].Dispose();
                        channelCache.Remove(channelKey);
                    }
                }

                if (!channelCache.ContainsKey(channelKey))
                {
                    // if we get here then we need to create a proxy client and cache the channel
                    if (!rwl.IsWriteLockHeld)
                    {
                        rwl.EnterWriteLock();
                    }

                    var proxyClient = proxyManager.GetProxy<T>(clientAction, channelKey);
                    // A later fault on this proxy removes it from the cache through
                    // HandleFaultedClientProxy, which finds it by the ChannelKey set on the line
                    // above.
                    proxyClient.FaultedClientProxy += HandleFaultedClientProxy;
                    channelCache.Add(channelKey, proxyClient);
                }

                // Read while the lock is still held, so a fault or ClearProxyCache on another
                // thread cannot remove the entry first.
                return (IClientProxy<T>)channelCache[channelKey];
            }
            finally
            {
                // The write lock must be released before the upgradeable lock it was upgraded
                // from.
                if (rwl.IsWriteLockHeld)
                {
                    rwl.ExitWriteLock();
                }
                if (rwl.IsUpgradeableReadLockHeld)
                {
                    rwl.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// When a proxy client generates a faulted event we want to remove it from the channelCache
        /// so that it does not get re-used.
        /// </summary>
        /// <param name="sender">The proxy which sent the faulted event</param>
        /// <param name="e">Event Arguments</param>
        private void HandleFaultedClientProxy(object sender, EventArgs e)
        {
            try
            {
                IClientProxy senderProxy = (IClientProxy)sender;
                // Dispose runs outside the lock, and only the dictionary removal is guarded.
                // Only this proxy's own entry is removed: a key that is already gone, for example
                // after ClearProxyCache, or that now holds a replacement proxy, is left alone.
                senderProxy.Dispose();
                rwl.EnterWriteLock();
                IClientProxy cachedProxy;
                if (channelCache.TryGetValue(senderProxy.ChannelKey, out cachedProxy) && cachedProxy == senderProxy)
                {
                    channelCache.Remove(senderProxy.ChannelKey);
                }
            }
            finally
            {
                if (rwl.IsWriteLockHeld)
                {
                    rwl.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// key = bindingname + ":" + type name
        /// Does NOT include server name and port because a proxy is configured for a single server.
        /// This allows us to clear Proxy Cache if a user changes the Server Web Location.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientAction"></param>
        /// <returns></returns>
        private string GetChannelKey<T>(IClientAction clientAction)
        {
            // Example: binding name "B" and contract IModelService give "B:IModelService". Only
            // the simple type name is used, not the namespace.
            return clientAction.ClientBinding.BindingName + ":" + typeof(T).Name;
        }

        private Boolean IsChannelOpen(IChannel channel)
        {
            Boolean isOpen = false;
            // A null channel counts as not open.
            if (channel != null && channel.State == CommunicationState.Opened)
            {
                isOpen = true;
            }
            return isOpen;
        }

 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing. The lock is released before the
            // manager, which disposes every proxy factory it holds.
            if (!disposed)
            {
                if (disposing)
                {
                    if (rwl != null)
                    {
                        rwl.Dispose();
                        rwl = null;
                    }

                    if (proxyManager != null)
                    {
                        proxyManager.Dispose();
                        proxyManager = null;
                    }
                }
                disposed = true;
            }
        }
    }
}
