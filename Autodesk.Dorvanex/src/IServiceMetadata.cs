/*
 * Describes a service by name, by version and through a settable property bag.
 */
using System.Collections.Generic;

namespace Autodesk.Dorvanex
{
    public interface IServiceMetadata
    {
        string GetVersion();
        string GetName();
        IDictionary<string, object> Properties { get; set; }
    }
}
