/*
 * Every conversion goes through the nested ConfigurationInfo. ToNode walks an object into a
 * JsonNode, and FromNode rebuilds an object of a requested type from one, recursing through
 * dictionaries, lists and ISerializableInfo objects. For an ISerializableInfo, a ConfigurationInfo
 * wraps a JsonObject and is handed to the object's GetObjectData or serialization constructor,
 * which then call AddValue or the Get and TryGet methods by name. Reading and writing the file
 * inside one storage instance are serialized by that instance's lock, and failures are logged
 * rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Ralsanex.Kernos;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.Serialization
{
  /// <summary>
  /// Base of the configuration files (test configurations, identification, probes): loads and saves one
  /// configuration object to a file, as JSON.
  /// A configuration that is an <see cref="ISerializableInfo"/> writes its own values with its
  /// GetObjectData(ISerializationInfo, StreamingContext) method and reads them back through its
  /// (ISerializationInfo, StreamingContext) constructor; any other object is written by its public properties.
  /// </summary>
  /// <typeparam name="T">Type of the configuration.</typeparam>
  public abstract class ConfigurationStorage<T> where T : class
  {
    #region Methods

    /// <summary>
    /// Loads the configuration from a file.
    /// </summary>
    /// <param name="filePath">Path of the configuration file.</param>
    /// <returns>The configuration, or null when the file does not exist or can't be read.</returns>
    protected T LoadConfiguration(string filePath)
    {
      // A null or empty path, or a missing file, returns null without logging; an existing file
      // that fails to parse or convert is logged and also returns null, so callers see both cases
      // alike.
      if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
      {
        return null;
      }

      try
      {
        // The lock belongs to this instance, not to the path, so two storage instances writing the
        // same file do not wait for each other.
        lock (_fileLock)
        {
          // A file holding just "null", as written for a null configuration, parses to a null
          // node, and FromNode turns that into null for the class type T.
          var node = JsonNode.Parse(File.ReadAllText(filePath));
          return (T)ConfigurationInfo.FromNode(node, typeof(T));
        }
      }
      catch (Exception exception)
      {
        Log.LogError(this, exception);
        return null;
      }
    }

    /// <summary>
    /// Saves the configuration to a file (the folder is made when missing).
    /// </summary>
    /// <param name="configuration">The configuration to save.</param>
    /// <param name="filePath">Path of the configuration file.</param>
    protected void SaveConfiguration(T configuration, string filePath)
    {
      // An empty path is ignored silently; nothing is logged or written.
      if (string.IsNullOrEmpty(filePath))
      {
        return;
      }

      try
      {
        // The object is converted before the lock is taken, so only the folder and write steps are
        // serialized. A null configuration gives a null node and the text "null".
        var text = ConfigurationInfo.ToNode(configuration)?.ToJsonString(WriteOptions) ?? "null";

        lock (_fileLock)
        {
          // GetFullPath resolves a relative name such as "cfg.json" against the current directory,
          // so a folder is found; a root path gives a null folder and the creation step is
          // skipped.
          var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
          if (!string.IsNullOrEmpty(folder))
          {
            Directory.CreateDirectory(folder);
          }

          // Replaces the whole file; a failure here or in the conversion is logged and not
          // rethrown, so the caller gets no signal.
          File.WriteAllText(filePath, text);
        }
      }
      catch (Exception exception)
      {
        Log.LogError(this, exception);
      }
    }

    #endregion

    #region Fields

    private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { WriteIndented = true };

    private readonly object _fileLock = new object();

    #endregion

    /// <summary>
    /// The named values of one <see cref="ISerializableInfo"/>, kept as JSON.
    /// </summary>
    private class ConfigurationInfo : ISerializationInfo
    {
      /// <summary>
      /// Marks every GetObjectData and serialization constructor call made here as file storage.
      /// </summary>
      private static readonly StreamingContext Context = new StreamingContext(StreamingContextStates.File);

      /// <summary>
      /// Used for values that none of the ToNode cases handle: only public properties are written,
      /// and enums inside such plain objects are written as names.
      /// </summary>
      private static readonly JsonSerializerOptions PlainOptions = new JsonSerializerOptions
        {
          IncludeFields = false,
          Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };

      private readonly JsonObject _values;

      private ConfigurationInfo(JsonObject values)
      {
        _values = values;
      }

      #region ISerializationInfo

      /// <summary>
      /// Adding the same name twice keeps the last value, as the JsonObject indexer replaces the
      /// entry.
      /// </summary>
      public void AddValue(string name, object value)
      {
        _values[name] = ToNode(value);
      }

      /// <summary>
      /// A missing name throws SerializationException; a present value of the wrong shape throws
      /// whatever the conversion in FromNode throws.
      /// </summary>
      public TValue Get<TValue>(string name)
      {
        if (!_values.TryGetPropertyValue(name, out var node))
        {
          throw new SerializationException("Missing value: " + name);
        }

        return (TValue)FromNode(node, typeof(TValue));
      }

      public bool TryGet<TValue>(string name, out TValue value)
      {
        value = default(TValue);
        if (!_values.TryGetPropertyValue(name, out var node))
        {
          return false;
        }

        try
        {
          value = (TValue)FromNode(node, typeof(TValue));
          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }

      /// <summary>
      /// A value stored as JSON null is found, so FromNode gives default for it instead of the
      /// fallback, for example 0 for an int.
      /// </summary>
      public TValue TryGet<TValue>(string name)
      {
        return TryGet(name, default(TValue));
      }

      /// <summary>
      /// The fallback is used for a missing name or a failed conversion.
      /// </summary>
      public TValue TryGet<TValue>(string name, TValue defaultValue)
      {
        if (!_values.TryGetPropertyValue(name, out var node))
        {
          return defaultValue;
        }

        try
        {
          return (TValue)FromNode(node, typeof(TValue));
        }
        catch (Exception)
        {
          return defaultValue;
        }
      }

      public string GetString(string name)
      {
        return Get<string>(name);
      }

      public bool GetBoolean(string name)
      {
        return Get<bool>(name);
      }

      public int GetInt32(string name)
      {
        return Get<int>(name);
      }

      #endregion

      #region Conversions

      /// <summary>
      /// The case order matters: ISerializableInfo comes first, so a serializable collection writes
      /// through GetObjectData, and string and Enum come before IEnumerable, so text is not written
      /// as a character array.
      /// </summary>
      internal static JsonNode ToNode(object value)
      {
        switch (value)
        {
          case null:
            return null;

          case ISerializableInfo _:
            // Looks for an instance GetObjectData of any visibility with exactly the
            // (ISerializationInfo, StreamingContext) signature.
            var getObjectData = value.GetType().GetMethod(
              "GetObjectData",
              BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
              null,
              new[] { typeof(ISerializationInfo), typeof(StreamingContext) },
              null);

            if (getObjectData == null)
            {
              throw new SerializationException("No GetObjectData in " + value.GetType());
            }

            // A fresh JsonObject collects the values the object adds, and it becomes the node for
            // that object.
            var info = new ConfigurationInfo(new JsonObject());
            getObjectData.Invoke(value, new object[] { info, Context });
            return info._values;

          case string text:
            return JsonValue.Create(text);

          case Enum enumValue:
            return JsonValue.Create(enumValue.ToString());

          case IDictionary dictionary:
            var map = new JsonObject();
            foreach (DictionaryEntry entry in dictionary)
            {
              // Keys are written as invariant text; an enum key gives its name, so Red becomes
              // "Red", and an int key 3 becomes "3". FromNode parses them back.
              map[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToNode(entry.Value);
            }

            return map;

          // Guards other IConvertible values, which are left to the default case.
          case IEnumerable list when !(value is IConvertible):
            var array = new JsonArray();
            foreach (var item in list)
            {
              array.Add(ToNode(item));
            }

            return array;

          default:
            return JsonSerializer.SerializeToNode(value, value.GetType(), PlainOptions);
        }
      }

      /// <summary>
      /// A null node gives null for reference types and default for value types, for example 0 for
      /// int; for int?, Activator.CreateInstance returns null.
      /// </summary>
      internal static object FromNode(JsonNode node, Type type)
      {
        if (node == null)
        {
          return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        // A Nullable is rebuilt from its underlying type; a node holding 5 asked as int? becomes a
        // boxed 5.
        var nullableType = Nullable.GetUnderlyingType(type);
        if (nullableType != null)
        {
          return FromNode(node, nullableType);
        }

        // Only a JSON object goes to the serialization constructor; other node kinds for such a
        // type fall through to the later branches.
        if (typeof(ISerializableInfo).IsAssignableFrom(type) && node is JsonObject values)
        {
          var constructor = type.GetConstructor(
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
            null,
            new[] { typeof(ISerializationInfo), typeof(StreamingContext) },
            null);

          if (constructor == null)
          {
            throw new SerializationException("No serialization constructor in " + type);
          }

          return constructor.Invoke(new object[] { new ConfigurationInfo(values), Context });
        }

        if (type.IsEnum)
        {
          // The node must be a JSON string; its name or numeric text is parsed with case-sensitive
          // matching.
          return Enum.Parse(type, node.GetValue<string>());
        }

        // Only exactly Dictionary<,> is rebuilt here; other dictionary types fall through to
        // Deserialize.
        if (type.IsGenericType && node is JsonObject map && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
          var arguments = type.GetGenericArguments();
          var dictionary = (IDictionary)Activator.CreateInstance(type);
          foreach (var entry in map)
          {
            var key = arguments[0].IsEnum
              ? Enum.Parse(arguments[0], entry.Key)
              : Convert.ChangeType(entry.Key, arguments[0], CultureInfo.InvariantCulture);
            dictionary[key] = FromNode(entry.Value, arguments[1]);
          }

          return dictionary;
        }

        if (node is JsonArray array && type != typeof(string))
        {
          // Arrays use their element type and generic lists their first type argument; a
          // non-generic list reads its items as object.
          var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
          var items = array.Select(x => FromNode(x, itemType)).ToList();

          if (type.IsArray)
          {
            var result = Array.CreateInstance(itemType, items.Count);
            for (var i = 0; i < items.Count; i++)
            {
              result.SetValue(items[i], i);
            }

            return result;
          }

          // An interface type such as IList<T> is filled as a List<T>; a concrete type needs a
          // parameterless constructor and must implement IList.
          var listType = type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type;
          var list = (IList)Activator.CreateInstance(listType);
          foreach (var item in items)
          {
            list.Add(item);
          }

          return list;
        }

        // Whatever remains, such as numbers, booleans and plain objects, is read with the same
        // options that wrote it.
        return node.Deserialize(type, PlainOptions);
      }

      #endregion
    }
  }
}
