/*
 * Declares contracts for a client model cache: one exposes the latest version and appends, prunes
 * or clears resource maps, and the other reports whether a given version is held.
 */
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.Client.Helper
{
    public interface ICacheModelManager
    {
        ModelVersion LatestVersion { get; }
        void Append(ModelDataResourceMap map);
        void RemoveObsolete(ModelDataResourceMap map);
        void Clear();
    }

    public interface ICacheModelProvider
    {
        bool HasVersion(ModelVersion version);
    }
}
