// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
namespace Ralsanex.Kernos
{
    /// <summary>
    /// Named values of an object being serialized (the Kernos serialization bag).
    /// </summary>
    public interface ISerializationInfo
    {
        void AddValue(string name, object value);

        bool TryGet<T>(string name, out T value);

        T TryGet<T>(string name);

        T TryGet<T>(string name, T defaultValue);

        T Get<T>(string name);

        int GetInt32(string name);

        string GetString(string name);

        bool GetBoolean(string name);
    }
}
