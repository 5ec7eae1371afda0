using System.Runtime.Serialization;

namespace Ralsanex.Kernos
{
    /// <summary>
    /// A configuration that writes its own named values (and reads them back through its
    /// (ISerializationInfo, StreamingContext) constructor).
    /// </summary>
    public interface ISerializableInfo
    {
        /// <summary>
        /// Every value written here must be readable by the implementation's (ISerializationInfo,
        /// StreamingContext) constructor.
        /// </summary>
        void GetObjectData(ISerializationInfo info, StreamingContext context);
    }
}
