using System;
using System.Collections.Generic;
using BrataRen.Framework.Logger;
namespace BrataRen.Framework.Services.Database
{
    //
    //  This class provides simple persistency services to almost any other object in the game by
    //  using a hierarchy or databases which are just objects that can handle DataManager calls.
    //
    //  Inside the Framework is where you should find additional information on the hierarchy and
    //  how things work. It's simple however, and easy to add more databases to the system by
    //  inheriting from 'DataStoreAdapter'.
    //
    public class PersistencyService : AbstractService, IPersistencyService
    {
        // Local cache per POD type for now.
        private readonly Dictionary<Type, Dictionary<object, object>> localCache;

        // List of back end databases we sync with for persistency.
        private readonly List<IDataStoreAdapter> adapters;

        EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();

        /// <summary>
        /// The five POD types are seeded so the typed setters and getters can index their
        /// dictionary directly. List.AddRange throws if backEndDBs is null, and duplicates in the
        /// array are kept as given.
        /// </summary>
        public PersistencyService(IDataStoreAdapter[] backEndDBs): base(null)
        {
            localCache = new Dictionary<Type, Dictionary<object, object>>();
            localCache[typeof(int)] = new Dictionary<object, object>();
            localCache[typeof(long)] = new Dictionary<object, object>();
            localCache[typeof(float)] = new Dictionary<object, object>();
            localCache[typeof(string)] = new Dictionary<object, object>();
            localCache[typeof(bool)] = new Dictionary<object, object>();

            adapters = new List<IDataStoreAdapter>();
            adapters.AddRange(backEndDBs);
        }

        //
        //  Awake event.
        //
        public void Awake()
        {
            // So we've loaded up our adapters, now we need to load the data into our local
            // cache stored in this class
            SyncDatabases();
        }

        public void Start()
        {
            logger.Info("Databases set up and ready!");
        }

        //
        //  Destroy event.
        //
        public void Destroy()
        {
            // Pushes the cache to every adapter with a flush, then pulls back, so values set since
            // the last sync reach storage before teardown.
            SyncDatabases();
        }

        //
        //  Adds a database to the list
        //
        //  @param 'toAdd' - The DataStoreAdapter object containing the data store interface.
        //
        public void AddDatabase(IDataStoreAdapter toAdd)
        {
            // Make sure it's not already in the list first
            if (!adapters.Contains(toAdd))
            {
                // Add it and sync!
                adapters.Add(toAdd);
                // Every add triggers a full push-and-pull across all adapters, not just the new
                // one.
                SyncDatabases();
            }
        }

        //
        //  Removes one of the databases from the list.
        //
        //  @param 'toRemove' - The DataBaseAdapter object containing the data store interface.
        //
        public void RemoveDatabase(IDataStoreAdapter toRemove)
        {
            if (adapters.Contains(toRemove))
            {
                adapters.Remove(toRemove);
                // The removed adapter is no longer synced, but values already pulled from it stay
                // in the local cache.
                SyncDatabases();
            }
        }

        //
        //  Calls pull from the foreign adapters.
        //
        public void SyncDatabases()
        {
            // Get as much stuff from the local backup into the database as possible.
            logger.Info("Syncing databases!");
            // Push runs before pull. Reversing the order would let adapter values overwrite newer
            // local values before they were saved.
            LocalToForeignSync(true);

            // Now pull any data we may have in a database into the internal cache.
            ForeignToLocalSync();
        }

        //
        //  Syncs everything from our local cache into the database. Specify if you want to
        //  flush it to disk or not.
        //
        //  @param 'flush' - If true will flush to disk if we can. Default false.
        //
        private void LocalToForeignSync(bool flush = false)
        {
            if (localCache.Count > 0)
            {
                foreach (IDataStoreAdapter a in adapters)
                {
                    foreach (Type t in localCache.Keys)
                    {
                        foreach (object k in localCache[t].Keys)
                        {
                            // Values are re-read through the typed getters, so a value that fails
                            // to parse is written out as that getter's default (0, 0.0, false or
                            // empty). Keys in any other type dictionary go through the adapter
                            // indexer instead.
                            if (t == typeof(int))
                            {
                                a.SetInt(k, GetInt(k, 0), false);
                            }
                            else if (t == typeof(float))
                            {
                                a.SetFloat(k, GetFloat(k, 0.0f), false);
                            }
                            else if (t == typeof(long))
                            {
                                a.SetLong(k, GetLong(k, 0), false);
                            }
                            else if (t == typeof(bool))
                            {
                                a.SetBool(k, GetBool(k, false), false);
                            }
                            else if (t == typeof(string))
                            {
                                a.SetString(k, GetString(k, string.Empty), false);
                            }
                            else
                            {
                                // Should we ever get here?! Possibly if someone added
                                // something they shouldn't have into the DB functions.
                                // It's just here for safety.
                                a[k] = localCache[t][k];
                            }
                        }
                    }

                    // Each adapter gets its keys with flush false, then at most one PersistData
                    // call, rather than one flush per key.
                    if (flush)
                    {
                        a.PersistData();
                    }
                }
            }
        }

        //
        //  Resyncs with the database. Just copies any data from the databases if it exists
        //  into the cache in our own class to keep it synchronised.
        //
        private void ForeignToLocalSync()
        {
            // Sadly we have to call the database access methods with all of them one by
            // one. We can get the list of all keys for each type of Dictionary in the cache.
            foreach (IDataStoreAdapter a in adapters)
            {
                // Go through the keys just like before
                foreach (object k in a.GetKeys())
                {
                    // Null values are skipped. Assigning through this[k] writes the value back to
                    // every adapter and fires listeners, so a key held by one adapter is copied
                    // into all of them. When adapters disagree on a key, the last adapter in the
                    // list wins.
                    if (a[k, null] != null)
                    {
                        // Set our local cached one
                        this[k] = a[k, null];
                    }
                }
            }
        }

        //
        //  Checks if a dictionary exists for a certain type.
        //
        //  @param 'typeToCheck' - The type of the dictionary to check.
        //
        private void CheckType(Type typeToCheck)
        {
            // Creates a dictionary the first time the indexer stores a value of a new runtime
            // type.
            if (!localCache.ContainsKey(typeToCheck))
            {
                // Create Dictionary for that type
                localCache.Add(typeToCheck, new Dictionary<object, object>());
            }
        }

        //
        //  Looks up a key in our dictionaries and returns the type of the dictionary holding it.
        //
        //  @param 'key' - The key we're searching for.
        //  @return - Type of the dictionary containing the key provided.
        //
        private Type GetTypeForKey(object key)
        {
            // Every setter removes the key from all dictionaries first, so a key lives in at most
            // one dictionary and the first match is the only one. Dictionary.ContainsKey throws on
            // a null key, so keys must never be null.
            Type t = null;
            foreach (Type c in localCache.Keys)
            {
                // Check if we have the key
                if (localCache[c].ContainsKey(key))
                {
                    // Return this type
                    t = c;
                    break;
                }
            }

            // Will return null if we didn't find anything
            return t;
        }

        //
        // Explicit implementation of the Float data store, can use this instead of value
        // setter with optional flushing to disk.
        //
        //  @param 'key' - The key to use.
        //  @param 'valueToSet' - Value to set the key to.
        //  @param 'flush - If true will flush data to disk.
        //
        public void SetFloat(Object key, float valueToSet, bool flush = false)
        {
            // Set it locally, then in the adapters
            foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
            // The key was just removed from every type dictionary. For example, SetString("x",
            // "a") after SetInt("x", 1) leaves "x" only under string.
            localCache[typeof(float)][key] = valueToSet;
            // The local cache is updated before adapters and listeners, so a listener reading back
            // through this service sees the new value.
            foreach (IDataStoreAdapter a in adapters)
            {
                a.SetFloat(key, valueToSet, flush);
            }

            // Notify!
            this.FireListeners(key, valueToSet);
        }

        //
        // Explicit implementation of the Long data store, can use this instead of value
        // setter with optional flushing to disk.
        //
        //  @param 'key' - The key to use.
        //  @param 'valueToSet' - Value to set the key to.
        //  @param 'flush - If true will flush data to disk.
        //
        public void SetLong(Object key, long valueToSet, bool flush = false)
        {
            // Set it locally, then in the adapters
            foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
            // Same order as SetFloat: clear the key from all types, store locally, push to
            // adapters, then notify.
            localCache[typeof(long)][key] = valueToSet;
            foreach (IDataStoreAdapter a in adapters)
            {
                a.SetLong(key, valueToSet, flush);
            }

            // Notify!
            this.FireListeners(key, valueToSet);
        }

        //
        // Explicit implementation of the Int data store, can use this instead of value
        // setter with optional flushing to disk.
        //
        //  @param 'key' - The key to use.
        //  @param 'valueToSet' - Value to set the key to.
        //  @param 'flush - If true will flush data to disk.
        //
        public void SetInt(Object key, int valueToSet, bool flush = false)
        {
            // Set it locally, then in the adapters
            foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
            // Same order as SetFloat. Stored under int, so GetLong on this key returns its
            // default.
            localCache[typeof(int)][key] = valueToSet;
            foreach (IDataStoreAdapter a in adapters)
            {
                a.SetInt(key, valueToSet, flush);
            }

            // Notify!
            this.FireListeners(key, valueToSet);
        }

        //
        // Explicit implementation of the String data store, can use this instead of value
        // setter with optional flushing to disk.
        //
        //  @param 'key' - The key to use.
        //  @param 'valueToSet' - Value to set the key to.
        //  @param 'flush - If true will flush data to disk.
        //
        public void SetString(Object key, string valueToSet, bool flush = false)
        {
            // Set it locally, then in the adapters
            foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
            // A null string is stored as is. GetString then throws on ToString internally and
            // returns the default.
            localCache[typeof(string)][key] = valueToSet;
            foreach (IDataStoreAdapter a in adapters)
            {
                a.SetString(key, valueToSet, flush);
            }

            // Notify!
            this.FireListeners(key, valueToSet);
        }

        //
        // Explicit implementation of the Bool data store, can use this instead of value
        // setter with optional flushing to disk.
        //
        //  @param 'key' - The key to use.
        //  @param 'valueToSet' - Value to set the key to.
        //  @param 'flush - If true will flush data to disk.
        //
        public void SetBool(Object key, bool valueToSet, bool flush = false)
        {
            // Set it locally, then in the adapters
            foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
            // Same order as SetFloat, under the bool dictionary.
            localCache[typeof(bool)][key] = valueToSet;
            foreach (IDataStoreAdapter a in adapters)
            {
                a.SetBool(key, valueToSet, flush);
            }

            // Notify!
            this.FireListeners(key, valueToSet);
        }

        //
        //  Removes all references to that key in all dictionaries of all types.
        //
        //  @param 'key' - Key to remove.
        //
        public void Remove(Object key)
        {
            // Remove the key from every dictionary in our cache
            foreach (Type t in localCache.Keys)
            {
                // Dictionary.Remove is a no-op when the key is absent, so no type check is needed.
                // No listeners are fired for removals.
                localCache[t].Remove(key);
            }

            // Ask all DB to do the same.
            foreach (IDataStoreAdapter a in adapters)
            {
                a.Remove(key);
            }
        }

        //
        //  Returns a list of all the keys in all dictionaries.
        //
        //  @return - List of all keys as an array.
        //
        public Object[] GetKeys()
        {
            // Make an ew list to hold all the keys from all the dictionaries
            int countOfKeys = 0;
            // Each key sits in only one dictionary, so the combined list has no duplicates and
            // countOfKeys equals its length.
            List<Object> lstOfKeys = new List<Object>();
            foreach (Type t in localCache.Keys)
            {
                countOfKeys += localCache[t].Keys.Count;
                lstOfKeys.AddRange(localCache[t].Keys);
            }

            // Copy it to a new array that we return
            Object[] keys = new Object[countOfKeys];
            lstOfKeys.CopyTo(keys, 0);

            return keys;
        }

        //
        //  Iterates through all DB's and does a persistency write.
        //
        public void PersistData()
        {
            foreach (IDataStoreAdapter a in adapters)
            {
                a.PersistData();
            }
        }

        //
        //  Delete everything. Will be broadcast to all adapters.
        //
        public void DeleteAll()
        {
            // The five POD dictionaries are recreated because the typed setters and getters index
            // them directly and would throw KeyNotFoundException without them. Dictionaries for
            // any other types are dropped, and no listeners are fired.
            localCache.Clear();
            localCache[typeof(int)] = new Dictionary<object, object>();
            localCache[typeof(long)] = new Dictionary<object, object>();
            localCache[typeof(float)] = new Dictionary<object, object>();
            localCache[typeof(string)] = new Dictionary<object, object>();
            localCache[typeof(bool)] = new Dictionary<object, object>();

            // Send to all adapters
            foreach (IDataStoreAdapter a in adapters)
            {
                a.DeleteAll();
            }
        }

        //
        //  Sets a value for key, allows adding any POD to the store.
        //
        //  @param 'key' - Key to set.
        //
        public Object this[Object key]
        {
            set
            {
                // value.GetType() throws on null, so null cannot be stored through this setter. A
                // boxed int lands in the int dictionary, the same one SetInt uses. Any other type
                // gets its own dictionary.
                Type t = value.GetType();
                CheckType(t);
                foreach (Dictionary<object, object> d in localCache.Values) d.Remove(key);
                localCache[t][key] = value;

                // Broadcast to database
                foreach (IDataStoreAdapter dbAdapter in adapters)
                {
                    // Unlike the typed setters, there is no flush option here; adapters receive
                    // the value through their indexer.
                    dbAdapter[key] = value;
                }

                // Notify!
                this.FireListeners(key, value);
            }
        }

        public object this[object key, object defaultValue] {
            get {
                Type t = GetTypeForKey(key);
                // Returns the stored object boxed as is, with no conversion to the type the caller
                // expects.
                return t != null ? localCache[t][key] : defaultValue;
            }
        }


        // Checks if a key exists
        public bool HasKey(Object key)
        {
            Type t = GetTypeForKey(key);
            return t != null && localCache[t].ContainsKey(key);
        }

        //
        // Explicit implementation of the Float data store, to be used instead of value accessor class.
        //
        //  @param	string	- key used to lookup data stored.
        //  @return	float	- value looked up.
        //
        public float GetFloat(Object key, float def)
        {
            try
            {
                // Reads only the float dictionary. A missing key (KeyNotFoundException), a value
                // stored under another type, or a parse failure all fall through to def. For
                // example, after SetInt(k, 3), GetFloat(k, 0.5f) returns 0.5.
                return float.Parse(localCache[typeof(float)][key].ToString());
            }
            catch { }

            return def;
        }

        //
        // Explicit implementation of the Long data store, to be used instead of value accessor class.
        //
        //  @param	string	- key used to lookup data stored.
        //  @return	long	- value looked up.
        //
        public long GetLong(Object key, long def)
        {
            try
            {
                // Same rule as GetFloat: only the long dictionary is searched, and any failure
                // returns def.
                return long.Parse(localCache[typeof(long)][key].ToString());
            }
            catch { }

            return def;
        }

        //
        // Explicit implementation of the Int data store, to be used instead of value accessor class.
        //
        //  @param	string	- key used to lookup data stored.
        //  @return	int		- value looked up.
        //
        public int GetInt(Object key, int def)
        {
            try
            {
                // Same rule as GetFloat: only the int dictionary is searched, and any failure
                // returns def.
                return int.Parse(localCache[typeof(int)][key].ToString());
            }
            catch { }

            return def;
        }

        //
        // Explicit implementation of the String data store, to be used instead of value accessor class.
        //
        //  @param	string	- key used to lookup data stored.
        //  @return	string	- value looked up.
        //
        public string GetString(Object key, string def)
        {
            try
            {
                // No parse step. Any failure, including a stored null, returns def.
                return localCache[typeof(string)][key].ToString();
            }
            catch { }

            return def;
        }

        //
        // Explicit implementation of the Bool data store, to be used instead of value accessor class.
        //
        //  @param	string	- key used to lookup data stored.
        //  @return	bool	- value looked up.
        //
        public bool GetBool(Object key, bool def)
        {
            try
            {
                // bool.ToString gives "True" or "False", which bool.Parse accepts, so stored bools
                // round-trip.
                return bool.Parse(localCache[typeof(bool)][key].ToString());
            }
            catch { }

            return def;
        }

        public EventBroadcaster<object> Broadcaster
        {
            get { return _broadcaster; }
        }
    }
}
