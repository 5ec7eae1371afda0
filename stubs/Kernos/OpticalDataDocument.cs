// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Ralsanex.Kernos.Optical
{
    /// <summary>
    /// The stand-in's measure file format: a zip archive holding "measure.json" (the measures, in JSON, with
    /// the type of each measure) and one entry per binary value under "images/" (PNG or JPEG images, raw bytes).
    /// </summary>
    public static class OpticalDataDocument
    {
        public const string DocumentEntryName = "measure.json";

        public const string AttachmentFolder = "images/";

        /// <summary>
        /// Writes measure data to a stream.
        /// </summary>
        public static void Write(OpticalData data, Stream stream, IEnumerable<JsonConverter> converters = null)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var attachments = new Attachments();
            var serializer = CreateSerializer(attachments, converters);
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                var entry = archive.CreateEntry(DocumentEntryName, CompressionLevel.Optimal);
                using (var writer = new StreamWriter(entry.Open()))
                using (var jsonWriter = new JsonTextWriter(writer) { Formatting = Formatting.Indented })
                {
                    serializer.Serialize(jsonWriter, data, typeof(OpticalData));
                }

                foreach (var item in attachments.Items)
                {
                    var imageEntry = archive.CreateEntry(AttachmentFolder + item.Key, CompressionLevel.NoCompression);
                    using (var imageStream = imageEntry.Open())
                    {
                        imageStream.Write(item.Value, 0, item.Value.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Reads measure data from a stream; returns null when the stream holds no measure document.
        /// </summary>
        public static OpticalData Read(Stream stream, IEnumerable<JsonConverter> converters = null)
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                var document = archive.GetEntry(DocumentEntryName);
                if (document == null)
                {
                    return null;
                }

                var attachments = new Attachments();
                foreach (var entry in archive.Entries.Where(x => x.FullName.StartsWith(AttachmentFolder, StringComparison.Ordinal)))
                {
                    using (var entryStream = entry.Open())
                    using (var memory = new MemoryStream())
                    {
                        entryStream.CopyTo(memory);
                        attachments.Items[entry.FullName.Substring(AttachmentFolder.Length)] = memory.ToArray();
                    }
                }

                var serializer = CreateSerializer(attachments, converters);
                using (var reader = new StreamReader(document.Open()))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    return serializer.Deserialize<OpticalData>(jsonReader);
                }
            }
        }

        /// <summary>
        /// The measure data as an XML document (root "OpticalMeasurement"); images as base64 when asked.
        /// </summary>
        public static XDocument ToXml(OpticalData data, bool includeImages, bool compact)
        {
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = compact ? Formatting.None : Formatting.Indented,
            };
            settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
            if (!includeImages)
            {
                settings.Converters.Add(new NoByteArrayConverter());
            }

            var json = JsonConvert.SerializeObject(data, data.GetType(), settings);
            var document = JsonConvert.DeserializeXNode(json, "OpticalMeasurement");
            document.Root.SetAttributeValue("Type", data.GetType().Name);
            return document;
        }

        /// <summary>
        /// Tells whether a stream starts as this format does (a zip archive).
        /// </summary>
        public static bool IsDocument(Stream stream)
        {
            if (!stream.CanSeek)
            {
                return true;
            }

            var position = stream.Position;
            var header = new byte[4];
            var read = stream.Read(header, 0, header.Length);
            stream.Position = position;
            return read == 4 && header[0] == (byte)'P' && header[1] == (byte)'K' && header[2] == 3 && header[3] == 4;
        }

        /// <summary>
        /// The binary entries of the document being written or read.
        /// </summary>
        public class Attachments
        {
            public Dictionary<string, byte[]> Items { get; } = new Dictionary<string, byte[]>();

            /// <summary>
            /// Stores bytes and returns the name of their entry.
            /// </summary>
            public string Add(byte[] bytes)
            {
                var name = Items.Count.ToString("D4") + GetExtension(bytes);
                Items[name] = bytes;
                return name;
            }

            public byte[] Get(string name)
            {
                return name != null && Items.TryGetValue(name, out var bytes) ? bytes : null;
            }

            private static string GetExtension(byte[] bytes)
            {
                if (bytes.Length > 4 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
                {
                    return ".png";
                }

                if (bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                {
                    return ".jpg";
                }

                return ".bin";
            }
        }

        private static JsonSerializer CreateSerializer(Attachments attachments, IEnumerable<JsonConverter> converters)
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new AssemblyBinder(),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            };
            settings.Converters.Add(new ByteArrayConverter(attachments));
            if (converters != null)
            {
                foreach (var converter in converters)
                {
                    settings.Converters.Add(converter);
                }
            }

            return JsonSerializer.Create(settings);
        }

        /// <summary>
        /// Binary values are written as entries of the archive, the document keeps their names.
        /// </summary>
        private class ByteArrayConverter : JsonConverter<byte[]>
        {
            private readonly Attachments _attachments;

            public ByteArrayConverter(Attachments attachments)
            {
                _attachments = attachments;
            }

            public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
            {
                writer.WriteValue(_attachments.Add(value));
            }

            public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.Null ? null : _attachments.Get((string)reader.Value);
            }
        }

        /// <summary>
        /// Binary values are left out.
        /// </summary>
        private class NoByteArrayConverter : JsonConverter<byte[]>
        {
            public override void WriteJson(JsonWriter writer, byte[] value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override byte[] ReadJson(JsonReader reader, Type objectType, byte[] existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                return null;
            }
        }

        /// <summary>
        /// Types of the program are named without their assembly; only they and types of the base library are read.
        /// </summary>
        private class AssemblyBinder : DefaultSerializationBinder
        {
            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                base.BindToName(serializedType, out assemblyName, out typeName);
                if (serializedType.Assembly == typeof(OpticalData).Assembly)
                {
                    assemblyName = null;
                }
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = assemblyName == null ? typeof(OpticalData).Assembly.GetType(typeName) : base.BindToType(assemblyName, typeName);
                if (type == null || (type.Assembly != typeof(OpticalData).Assembly && type.Assembly != typeof(object).Assembly))
                {
                    throw new JsonSerializationException("Type not allowed in a measure file: " + typeName);
                }

                return type;
            }
        }
    }
}
