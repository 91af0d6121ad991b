/*
 * Entry point called with an execution context and named properties to initialize.
 */
using System.Collections.Generic;

namespace Autodesk.Dorvanex
{
    public interface IApplication
    {
        void Initialize(IExecutionContext context, IDictionary<string, object> properties);
    }
}
