/*
 * Keeps an ordered list of registered file names and serves each file's model from a SQLite-backed
 * cache keyed by that name. It reloads a model through the OnCacheMiss handler when no entry
 * exists or when the file's write time on disk differs from the one stored with the entry. A read
 * by index maps the index to a name and the name to the cache. Every cache call goes through one
 * lock, and some writes and removals run on worker tasks. Searching and inserting by object throw
 * NotSupportedException, while Count and enumeration work on the names, not the models.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.IO;
using Ralsanex.Fip.Models.Files;


namespace FipMobile.File.Cache
{
    public class CacheController<T> : ICacheController, IList where T : FileModel
    {
        public CacheController(MySimpleCache cacheService, string absolutePathToFiles)
        {
            _cacheService = cacheService;
            _registredFilesName = new List<string>();
            _absolutePathToFiles = absolutePathToFiles;
        }

        /// <summary>
        /// Registers the name only if it is new, then stores the model; the name-only overload
        /// appends without checking for duplicates.
        /// </summary>
        public void Add(string fileName, T value)
        {
            Set(fileName, value);
        }

        public void Add(string fileName)
        {
            _registredFilesName.Add(fileName);
        }

        /// <summary>
        /// An unknown name gives index -1, which makes the removal throw; the exception is caught
        /// and only written to the console.
        /// </summary>
        public void Remove(string fileName)
        {
            try
            {
                var index = _registredFilesName.IndexOf(fileName);
                this.RemoveAt(index);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        public void Set(string fileName, T value)
        {
            if (!_registredFilesName.Contains(fileName))
                Add(fileName);

            SetInCache(fileName, value);
        }

        public string GetRegistredFileNameAtIndex(int index)
        {
            return _registredFilesName[index];
        }

        #region IList implementation
        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        public bool Contains(object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empties the whole cache table but keeps the registered names, so later reads of those
        /// names miss and go to OnCacheMiss.
        /// </summary>
        public void Clear()
        {
            _cacheService.FlushAll();
        }

        public int IndexOf(object value)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            RemoveAtIndex(index);
        }

        public object this[int index]
        {
            get
            {
                return GetObjectAtIndex(index, true);
            }
            set
            {
                // Stores under the name already at that index without registering anything; a
                // value that is not a T throws InvalidCastException at the cast.
                SetInCache(_registredFilesName[index], (T)value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region ICollection implementation
        public void CopyTo(Array array, int index)
        {
        }

        public int Count
        {
            get
            {
                return _registredFilesName.Count;
            }
        }

        public object SyncRoot
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IEnumerable implementation
        public IEnumerator GetEnumerator()
        {
            return _registredFilesName.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Returns null instead of reloading when the entry is missing or stale.
        /// </summary>
        public object GetCachedItem(int index)
        {
            return GetObjectAtIndex(index, false);
        }

        public object RetrieveItem(int index)
        {
            return GetObjectAtIndex(index, true);
        }

        #region Cache wrapper functions
        private FileModel GetObjectAtIndex(int index, bool handleCacheMiss)
        {
            try
            {
                // Only the upper bound is checked; a negative index throws, and the catch turns
                // that into null as well.
                if (_registredFilesName.Count > index)
                {
                    var fileName = _registredFilesName[index];

                    return GetObjectAtIndex(fileName, handleCacheMiss);
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private FileModel GetObjectAtIndex(string fileName, bool handleCacheMiss)
        {
            FileModel item = null;
            try
            {
                lock (_cacheServiceLock)
                {
                    // A failed read or deserialization is swallowed and treated like an absent
                    // entry.
                    item = (FileModel)_cacheService.Get<T>(fileName);
                }
            }
            catch (Exception)
            {
            }

            var currentWriteTime = System.IO.File.GetLastWriteTimeUtc(FilePathForFileName(fileName));

            // Reloads when nothing is cached, when the stored FileLastModificationDate differs
            // from the file's current write time, or when that write time is DateTime.MinValue, so
            // such files are never served from the cache.
            if (item == null || (currentWriteTime != item.FileLastModificationDate || currentWriteTime == DateTime.MinValue))
            {
                if (!handleCacheMiss)
                {
                    return null;
                }
                item = HandleCacheMiss(fileName, currentWriteTime);
            }
            return item;
        }

        private void RemoveAtIndex(int index)
        {
            string fileName = _registredFilesName[index];
            // The name is captured before it leaves the list. The cache row is deleted later on a
            // worker task, but the list shrinks at once, so later indices shift immediately.
            Task.Factory.StartNew(() =>
            {
                lock (_cacheServiceLock)
                {
                    _cacheService.Remove(fileName);
                }
            });

            _registredFilesName.RemoveAt(index);
        }
        #endregion

        private FileModel HandleCacheMiss(string fileName, DateTime lastModificationDate)
        {
            if (OnCacheMiss != null)
            {
                FileModel item = null;
                // The handler receives the full path built from the base folder, not the bare
                // name.
                item = OnCacheMiss(this, FilePathForFileName(fileName));

                if (item != null)
                {
                    // Stamps the write time read just before the miss, so the next read of an
                    // unchanged file hits the cache.
                    item.FileLastModificationDate = lastModificationDate;

                    // Caching runs on a worker task, so the loaded item is returned without
                    // waiting for the write.
                    Task.Factory.StartNew(() => 
                    {
                        SetInCache(fileName, item);
                    });
                }
                return item;
            }

            return null;
        }

        public delegate FileModel CacheMissEventHandler(object sender, string filePath);

        public event CacheMissEventHandler OnCacheMiss;

        public List<string> RegistredFilesName
        {
            get
            {
                return _registredFilesName;
            }
            set
            {
                // The setter copies the given list, while the getter hands out the live list that
                // the controller itself changes.
                _registredFilesName = new List<string>(value);
            }
        }

        private readonly MySimpleCache _cacheService;
        /// <summary>
        /// Serializes every call this controller makes on the cache service, including those made
        /// from worker tasks.
        /// </summary>
        private readonly object _cacheServiceLock = new object();
        private List<string> _registredFilesName;
        private readonly string _absolutePathToFiles;

        private void SetInCache(string key, FileModel item)
        {
            // Null models are skipped and write failures are swallowed, so a failed write only
            // costs a later cache miss.
            if (item != null)
            {
                try
                {
                    lock (_cacheServiceLock)
                    {
                        _cacheService.Set(key, item);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string FilePathForFileName(string fileName)
        {
            return System.IO.Path.Combine(_absolutePathToFiles, fileName);
        }
    }
}
