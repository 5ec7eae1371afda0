// Stand-in for Mono.Android (Java.Lang, Java.IO, Java.Util), written from the program's callers: plain .NET objects over real files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Java.Lang
{
    /// <summary>Base of every Java-side object: a handle and Dispose, nothing behind them.</summary>
    public class Object : IDisposable
    {
        private static long _nextHandle;
        private readonly object _value;

        public Object()
        {
            Handle = new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));
        }

        internal Object(object value) : this()
        {
            _value = value;
        }

        public IntPtr Handle { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>The .NET value this object wraps (a value put in a Bundle), or the object itself.</summary>
        internal object Value => _value ?? this;

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            Dispose(true);
            IsDisposed = true;
            Handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return _value != null ? _value.ToString() : base.ToString();
        }

        public static explicit operator string(Object value)
        {
            return value?.ToString();
        }

        internal static Object Wrap(object value)
        {
            return value == null ? null : value as Object ?? new Object(value);
        }
    }

    public interface ICharSequence
    {
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public virtual void Run()
        {
            _action?.Invoke();
        }
    }
}

namespace Java.IO
{
    /// <summary>A path on the host's file system.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path ?? string.Empty;
        }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent ?? string.Empty, child))
        {
        }

        public File(File parent, string child) : this(parent?.Path, child)
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));

        public string Parent => System.IO.Path.GetDirectoryName(Path.TrimEnd('/'));

        public File ParentFile => Parent == null ? null : new File(Parent);

        public bool IsDirectory => Directory.Exists(Path);

        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists()
        {
            return IsFile || IsDirectory;
        }

        public long Length()
        {
            return IsFile ? new FileInfo(Path).Length : 0;
        }

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }

            // CreateDirectory throws on failure, such as a denied path, where Java's mkdirs
            // returns false.
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (IsFile)
            {
                System.IO.File.Delete(Path);
                return true;
            }

            if (IsDirectory && !Directory.EnumerateFileSystemEntries(Path).Any())
            {
                Directory.Delete(Path);
                return true;
            }

            return false;
        }

        public File[] ListFiles()
        {
            return IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(x => new File(x)).ToArray() : null;
        }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>Writes bytes to a real file.</summary>
    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(string path) : this(path, false)
        {
        }

        public FileOutputStream(string path, bool append)
        {
            _stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public FileOutputStream(File file) : this(file.Path)
        {
        }

        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public void Flush()
        {
            _stream.Flush();
        }

        public void Close()
        {
            _stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            _stream.Dispose();
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        /// <summary>The host's current culture, e.g. en_US (en_US when the host runs with the invariant culture).</summary>
        public static Locale Default
        {
            get
            {
                var name = System.Globalization.CultureInfo.CurrentCulture.Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = "en-US";
                }

                var parts = name.Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : string.Empty);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
        }
    }

    public class ArrayList : Java.Lang.Object
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();

        public ArrayList()
        {
        }

        public ArrayList(System.Collections.IEnumerable items)
        {
            foreach (var item in items)
            {
                _items.Add(Java.Lang.Object.Wrap(item));
            }
        }

        public int Size()
        {
            return _items.Count;
        }

        public Java.Lang.Object Get(int index)
        {
            return _items[index];
        }

        public bool Add(Java.Lang.Object item)
        {
            _items.Add(item);
            return true;
        }

        public IEnumerable<object> Values => _items.Select(x => x?.Value);
    }

    public class BitSet : Java.Lang.Object
    {
        private readonly HashSet<int> _bits = new HashSet<int>();

        /// <summary>
        /// Any int is accepted; Java's BitSet throws IndexOutOfBoundsException for a negative
        /// index, and the same holds for Clear and Get.
        /// </summary>
        public void Set(int index)
        {
            _bits.Add(index);
        }

        public void Clear(int index)
        {
            _bits.Remove(index);
        }

        public bool Get(int index)
        {
            return _bits.Contains(index);
        }
    }
}
