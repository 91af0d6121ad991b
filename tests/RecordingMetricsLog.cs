/*
 * Test IMetricsLog that records counts and timers in arrival order. Gauges, sets, calendargrams
 * and raw values are ignored.
 */
using System.Collections.Generic;
using Autodesk.Dorvanex.Diagnostics;

namespace Autodesk.Tests
{
    /// <summary>
    /// Test double that records each count and timer it receives.
    /// </summary>
    public class RecordingMetricsLog : IMetricsLog
    {
        /// <summary>
        /// Values are stored as long, so int counts and both timer overloads share one pair type.
        /// </summary>
        public List<KeyValuePair<string, long>> Counts { get; } = new List<KeyValuePair<string, long>>();
        public List<KeyValuePair<string, long>> Timers { get; } = new List<KeyValuePair<string, long>>();
        public string Namespace { get; set; }
        /// <summary>
        /// Count defaults to 1, so Count("x") records ("x", 1).
        /// </summary>
        public void Count(string name, int count = 1) { Counts.Add(new KeyValuePair<string, long>(name, count)); }
        public void Timer(string name, int milliseconds) { Timers.Add(new KeyValuePair<string, long>(name, milliseconds)); }
        /// <summary>
        /// The long overload keeps values beyond the int range that the other overload cannot take.
        /// </summary>
        public void Timer(string name, long milliseconds) { Timers.Add(new KeyValuePair<string, long>(name, milliseconds)); }
        public void Gauge(string name, int value) { }
        public void Set(string name, int value) { }
        public void Calendargram(string name, string value, string period) { }
        public void Calendargram(string name, int value, string period) { }
        public void Raw(string name, int value, long? epoch = null) { }
        public void Dispose() { }
    }
}
