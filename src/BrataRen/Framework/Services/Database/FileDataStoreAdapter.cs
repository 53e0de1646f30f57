/*
 * Stores the key-value data as one file, loaded into a dictionary once in the constructor. Values
 * are read from and written to that dictionary, and PersistData writes the whole dictionary back
 * each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    //
    //  Keeps the data in one JSON file under Application.persistentDataPath, each value tagged with
    //  its type ({"GameIndex": ["System.Int32", 3]}) so it is read back as the same type.
    //  Sets reach the file on flush or PersistData; Remove and DeleteAll change it at once.
    //
    public class FileDataStoreAdapter : IDataStoreAdapter
    {
        public const string FILE_NAME = "database.json";

        /// <summary>
        /// Fixed when the adapter is created, from the app's persistent data folder.
        /// </summary>
        private readonly string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public FileDataStoreAdapter()
        {
            if (File.Exists(path))
            {
                foreach (KeyValuePair<string, JArray> entry in JsonConvert.DeserializeObject<Dictionary<string, JArray>>(File.ReadAllText(path)))
                {
                    // Element 0 is the type's full name and element 1 the value, which is
                    // converted back to that type: ["System.Single", 0.5] becomes the float 0.5.
                    data[entry.Key] = entry.Value[1].ToObject(Type.GetType((string)entry.Value[0]));
                }
            }
        }

        public object this[object key]
        {
            // Keys are stored by ToString(), so 3 and "3" are the same entry. This setter only
            // changes memory.
            set { data[key.ToString()] = value; }
        }

        public object this[object key, object defaultValue]
        {
            get
            {
                object value;
                // A key that was never set returns the caller's default; a stored value is
                // returned as it is, without conversion.
                return data.TryGetValue(key.ToString(), out value) ? value : defaultValue;
            }
        }

        public void SetInt(object key, int value, bool flush) { set(key, value, flush); }

        public void SetLong(object key, long value, bool flush) { set(key, value, flush); }

        public void SetFloat(object key, float value, bool flush) { set(key, value, flush); }

        public void SetString(object key, string value, bool flush) { set(key, value, flush); }

        public void SetBool(object key, bool value, bool flush) { set(key, value, flush); }

        public object[] GetKeys()
        {
            return data.Keys.ToArray<object>();
        }

        public void Remove(object key)
        {
            // The file is rewritten only when the key existed.
            if (data.Remove(key.ToString()))
            {
                PersistData();
            }
        }

        public void PersistData()
        {
            // Each value is written next to its runtime type name, which the constructor uses to
            // read it back.
            Dictionary<string, object[]> tagged = data.ToDictionary(e => e.Key, e => new object[] { e.Value.GetType().FullName, e.Value });
            File.WriteAllText(path, JsonConvert.SerializeObject(tagged, Formatting.Indented));
        }

        public void DeleteAll()
        {
            data.Clear();
            // Clearing memory and deleting the file leave nothing for the next constructor to
            // load.
            File.Delete(path);
        }

        private void set(object key, object value, bool flush)
        {
            data[key.ToString()] = value;
            if (flush)
            {
                PersistData();
            }
        }
    }
}
