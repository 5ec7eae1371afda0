using System.Runtime.Serialization;

namespace Ralsanex.Fip.Api.Serialization.Json
{
    /// <summary>
    /// Алгоритм формирования подписи json-объекта.
    /// </summary>
    [DataContract]
    public enum JsonSignAlgorithm
    {
        /// <summary>
        /// Алгоритм SHA-1.
        /// </summary>
        [EnumMember]
        SHA1 = 200,
        /// <summary>
        /// Алгоритм SHA-256
        /// </summary>
        [EnumMember]
        SHA256 = 201,
        /// <summary>
        /// Алгоритм SHA-384
        /// </summary>
        [EnumMember]
        SHA384 = 202,
        /// <summary>
        /// Алгоритм SHA-512
        /// </summary>
        [EnumMember]
        SHA512 = 203
    }
}
