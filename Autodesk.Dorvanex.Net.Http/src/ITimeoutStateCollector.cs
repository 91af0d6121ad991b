/*
 * Lets code register a statistical timeout handler with a collector that tracks it.
 */
namespace Autodesk.Dorvanex.Net.Http
{
    public interface ITimeoutStateCollector
    {
        void AddTimeoutHandler(HttpStatisticalTimeoutHandler handler);
    }
}
