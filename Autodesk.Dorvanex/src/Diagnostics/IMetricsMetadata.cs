/*
 * Exposes a settable metrics name; MetricsMetadata defaults it to dorvanex.
 */
namespace Autodesk.Dorvanex.Diagnostics
{
    public interface IMetricsMetadata
    {
        string Name { get; set; }
    }
}
