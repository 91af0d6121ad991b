/*
 * Contract for writing an object to a binary writer and reading it back.
 */
using System.IO;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    public interface ISerializableData
    {
        void serialize(BinaryWriter writer);
        void deserialize(BinaryReader reader);
    }
}
