// ReSharper disable once CheckNamespace
namespace Autodesk.Dorvanex.Diagnostics
{
    // ReSharper restore CheckNamespace

    /// <summary>
    /// A log instance that doesn't log <see cref="http://stackoverflow.com/questions/1093346/does-c-sharp-have-something-like-nulls-in-objective-c"/>
    /// </summary>
    public class NullMetricsLog : IMetricsLog
    {
        /// <summary>
        /// A shared instance; the class keeps no state, so one instance can serve every caller.
        /// </summary>
        public static readonly NullMetricsLog Log = new NullMetricsLog();

        /// <summary>
        /// The setter discards its value, so Namespace always reads the type name, NullMetricsLog.
        /// </summary>
        public string Namespace { get { return this.GetType().Name; } set { } }

        /// <summary>
        /// Every metric method has an empty body, so calls record nothing, and this type can be
        /// passed wherever an IMetricsLog is required.
        /// </summary>
        public void Count(string name, int count = 1) { }

        public void Gauge(string name, int value) { }

        public void Timer(string name, int milliseconds) { }
        public void Timer(string name, long milliseconds) { }

        public void Set(string name, int value) { }

        public void Calendargram(string name, string value, string period)
        {
        }

        public void Calendargram(string name, int value, string period)
        {
        }

        public void Raw(string name, int value, long? epoch = null)
        {
        }

        /// <summary>
        /// There is nothing to release, so Dispose may be called any number of times.
        /// </summary>
        public void Dispose() { }
    }
}
