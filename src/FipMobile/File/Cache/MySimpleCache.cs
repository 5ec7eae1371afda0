/*
 * A key-value cache on a SQLite connection. Each value is serialized to JSON, encoded as UTF-16
 * bytes and stored as a blob in one table whose primary key is the cache key. Reads reverse that
 * chain, and an absent key yields the type's default.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SQLite;

namespace FipMobile.File.Cache
{
    public class MySimpleCache : SQLiteConnectionWithLock
    {
        /// <summary>
        /// Reopens with the read-write and create flags, whatever flags were given, keeping only
        /// the path and the ticks setting; the table is then created if it is missing.
        /// </summary>
        public MySimpleCache(SQLiteConnectionString connectionString) : base(new SQLiteConnectionString(connectionString.DatabasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, connectionString.StoreDateTimeAsTicks))
        {
            CreateTable<SQliteCacheTable>();
        }

        public bool Remove(string key)
        {
            // True only when exactly one row matched the key.
            return Delete<SQliteCacheTable>(key) == 1;
        }

        public void RemoveAll(IEnumerable<string> keys)
        {
            // ToList forces the lazy Select to run, and that is what actually performs the
            // deletions.
            keys.Select(Remove).ToList();
        }

        public T Get<T>(string key)
        {
            return GetObject<T>(Find<SQliteCacheTable>(key));
        }

        public bool Add<T>(string key, T value)
        {
            return Insert(new SQliteCacheTable(key, GetBytes(value))) == 1;
        }

        public bool Set<T>(string key, T value)
        {
            return InsertOrReplace(new SQliteCacheTable(key, GetBytes(value))) == 1;
        }

        public bool Replace<T>(string key, T value)
        {
            // Short-circuits: if the key was absent, nothing is added and false is returned.
            return Remove(key) && Add(key, value);
        }

        public void FlushAll()
        {
            DeleteAll<SQliteCacheTable>();
        }

        public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys)
        {
            // Keys whose value comes back null are left out of the dictionary.
            return keys.Select(a => new { Key = a, Item = Get<T>(a) }).Where(a => a.Item != null).ToDictionary(item => item.Key, item => item.Item);
        }

        public void SetAll<T>(IDictionary<string, T> values)
        {
            foreach (var x in values)
            {
                Set(x.Key, x.Value);
            }
        }


        protected virtual T GetObject<T>(SQliteCacheTable item)
        {
            if (item == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(Encoding.Unicode.GetString(item.Blob));
        }

        protected virtual byte[] GetBytes<T>(T obj)
        {
            return Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(obj));
        }

        protected class SQliteCacheTable
        {
            public SQliteCacheTable()
            {

            }

            public SQliteCacheTable(string key, byte[] blob)
            {
                Key = key;
                Blob = blob;
            }

            [PrimaryKey]
            public string Key { get; set; }
            public byte[] Blob { get; set; }
        }
    }
}
