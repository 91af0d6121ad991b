/*
 * Times an operation with a Stopwatch and, on Record or Dispose, writes the elapsed milliseconds
 * into a log item's properties, a metrics timer, or both. Callers must call Start themselves,
 * because construction does not start the clock. Record writes only once until Reset clears the
 * flag, so a using block that has already called Record does not record a second time.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    using System;
    using System.Diagnostics;

    public class LogTimer : IDisposable
    {
        private LogItem _item;
        private string _key;
        private string _metricName;
        private IMetricsLog _metrics;
        private bool _alreadyRecorded;

        public LogTimer(LogItem item) : this(item, "duration") { }
        public LogTimer(LogItem item, string key) : this(item, key, null, null) { }
        public LogTimer(IMetricsLog metricsLog, string metricName) : this(null, null, metricsLog, metricName) { }

        private Stopwatch _sw = new Stopwatch();

        public LogTimer(LogItem item, string key, IMetricsLog metrics, string metricName)
        {
            _item = item;
            _key = key;
            _metrics = metrics;
            _metricName = metricName;
        }

        public TimeSpan Elapsed { get { return _sw.Elapsed; } }
        public long ElapsedMilliseconds { get { return _sw.ElapsedMilliseconds; } }


        public void Start()
        {
            _sw.Start();
        }


        public void Stop()
        {
            _sw.Stop();
        }

        public void Record()
        {
            //don't record a time more than once
            if (_alreadyRecorded) { return; }

            if (_item != null)
            {
                // Overwrites any existing value under the same key; the default key is duration.
                _item.Properties[_key] = _sw.ElapsedMilliseconds;
            }

            if (_metrics != null)
            {
                _metrics.Timer(_metricName, _sw.ElapsedMilliseconds);
            }

            _alreadyRecorded = true;
        }

        public void Reset()
        {
            _sw.Reset();
            _alreadyRecorded = false;
        }

        public void Dispose()
        {
            // Stopping first fixes the recorded figure; after Dispose, Elapsed no longer grows.
            _sw.Stop();
            Record();
            GC.SuppressFinalize(this);
        }

    }

}
