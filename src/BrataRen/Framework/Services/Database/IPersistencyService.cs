/*
 * Declares the key-value store the game services use through GameServices.GetDB(). It also
 * declares the back end contract that FileDataStoreAdapter implements. Keys are plain objects, and
 * typed setters and getters take a flush flag or a default.
 */
using System;

namespace BrataRen.Framework.Services.Database
{
    public interface IPersistencyService : IService
    {
        /// <summary>
        /// Listeners keyed by DB key; the FireListeners extension in EventBroadcaster sends values
        /// through it.
        /// </summary>
        EventBroadcaster<object> Broadcaster { get; }
        /// <summary>
        /// Write-only indexer; reading goes through the two-argument form with a default.
        /// </summary>
        object this[object key] { set; }
        object this[object key, object defaultValue] { get; }

        /// <summary>
        /// Back ends are added and removed at run time; GameServices starts it with one file
        /// adapter.
        /// </summary>
        void AddDatabase(IDataStoreAdapter toAdd);
        void RemoveDatabase(IDataStoreAdapter toRemove);
        void SyncDatabases();
        /// <summary>
        /// flush defaults to false, so a plain set is not written out at once.
        /// </summary>
        void SetFloat(Object key, float valueToSet, bool flush = false);
        void SetLong(Object key, long valueToSet, bool flush = false);
        void SetInt(Object key, int valueToSet, bool flush = false);
        void SetString(Object key, string valueToSet, bool flush = false);
        void SetBool(Object key, bool valueToSet, bool flush = false);
        void Remove(Object key);
        Object[] GetKeys();
        void PersistData();
        void DeleteAll();
        bool HasKey(Object key);
        float GetFloat(Object key, float def);
        long GetLong(Object key, long def);
        /// <summary>
        /// GetInt and GetBool may omit the default, getting 0 and false.
        /// </summary>
        int GetInt(Object key, int def = 0);
        string GetString(Object key, string def);
        bool GetBool(Object key, bool def = false);
    }

    //
    //  A back end store PersistencyService syncs with. Values keep their own type.
    //
    public interface IDataStoreAdapter
    {
        object this[object key] { set; }
        object this[object key, object defaultValue] { get; }

        /// <summary>
        /// With flush true the adapter writes at once; FileDataStoreAdapter then calls PersistData.
        /// </summary>
        void SetInt(object key, int value, bool flush);
        void SetLong(object key, long value, bool flush);
        void SetFloat(object key, float value, bool flush);
        void SetString(object key, string value, bool flush);
        void SetBool(object key, bool value, bool flush);
        object[] GetKeys();
        void Remove(object key);
        void PersistData();
        void DeleteAll();
    }
}
