// Stand-in for the Ralsanex.Kernos serialization marker that the program's serialized info classes implement.
namespace Ralsanex.Kernos
{
    /// <summary>
    /// Marks a class that is written and read through the Kernos serialization.
    /// </summary>
    public interface ISerializableInfo
    {
    }
}
