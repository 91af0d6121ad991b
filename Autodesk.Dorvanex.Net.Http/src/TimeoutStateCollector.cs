/*
 * Reports registered timeout handlers to a hook on a timer: each tick counts every registered
 * handler as sampling or running under its metrics name. Handlers are kept as keys of a concurrent
 * dictionary, so registration from other threads can overlap a tick, and adding the same handler
 * twice keeps a single entry.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Autodesk.Dorvanex.Net.Http
{
    public class TimeoutStateCollector : ITimeoutStateCollector, IDisposable
    {
        Timer _timer;
        readonly ConcurrentDictionary<HttpStatisticalTimeoutHandler, bool> _handlers
            = new ConcurrentDictionary<HttpStatisticalTimeoutHandler, bool>();
        readonly IStatisticalTimeoutHandlerExecutionHook _hook;

        public TimeoutStateCollector(
            Func<IStatisticalTimeoutHandlerExecutionHook> lazyHook, TimeSpan period)
        {
            _timer = new Timer(QueryHandlers, null, period, period);
            _hook = lazyHook();
        }

        void QueryHandlers(object o)
        {
            foreach (var handler in _handlers.Keys)
            {
                if (handler.Sampling)
                {
                    _hook.CountSamplingHandlers(handler.MetricsName);
                }
                else
                {
                    _hook.CountRunningHandlers(handler.MetricsName);
                }
            }
        }

        public void AddTimeoutHandler(HttpStatisticalTimeoutHandler handler)
        {
            _handlers.TryAdd(handler, true);
        }

        public void Dispose()
        {
            // Disposing stops further ticks, and clearing the field makes repeated Dispose calls
            // do nothing.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
