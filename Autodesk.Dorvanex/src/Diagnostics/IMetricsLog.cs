/*
 * A disposable metrics sink with a settable Namespace. Count defaults its increment to 1, Timer
 * takes int or long milliseconds, and Raw's epoch is optional.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    using System;

    /// <summary>
    /// A metrics data stream.
    /// </summary>
    public interface IMetricsLog : IDisposable
    {
        string Namespace { get; set; }

        void Count(string name, int count = 1);

        void Gauge(string name, int value);

        void Timer(string name, int milliseconds);

        void Timer(string name, long milliseconds);

        void Set(string name, int value);

        void Calendargram(string name, string value, string period);

        void Calendargram(string name, int value, string period);

        void Raw(string name, int value, long? epoch = null);
    }
}
