/*
 * Keeps one process-wide store of settings keyed by string, reached through the static DataBucket
 * instance. It is built on a ConcurrentDictionary so threads can read and write without extra
 * locking. Add, Remove, Clear and the indexer setter raise SettingsBucketChanged with the key and
 * the kind of change. The event's sender is always null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bible.Common.Data
{
    [Serializable()]
    public class SettingsBucket
    {
        #region Private fields

        /// <summary>
        /// Created when the type is initialised; other instances made with the public constructor
        /// are separate and start empty.
        /// </summary>
        private static SettingsBucket _bucket = new SettingsBucket();
        
        // The synchronize space to monitor resource changes
        ConcurrentDictionary<string, object> _internalDictionary = null;

        #endregion

        #region Public events

        public event SettingsBucketChangedHandler SettingsBucketChanged;

        #endregion

        #region Public properties

        [XmlIgnore()]
        public static SettingsBucket DataBucket
        {
            get
            {
                return _bucket;
            }
        }


        #endregion

        #region Constructor
        public SettingsBucket()
        {
            // Uses a concurrency level of twice the processor count and an initial capacity of 9.
            _internalDictionary = new ConcurrentDictionary<string, object>(Environment.ProcessorCount * 2, 9);
        }
        #endregion

        #region Settings bucket functionality

        public void Add(string key, object value)
        {
            // TryAdd keeps any existing value for the key, but the add event is raised either way.
            _internalDictionary.TryAdd(key, value);

            if (SettingsBucketChanged != null)
                SettingsBucketChanged.Invoke(null, new SettingsBucketChangedEvantArgs(key, SettingsBucketActionType.add));
        }


        public void Clear()
        {
            _internalDictionary.Clear();

            if (SettingsBucketChanged != null)
                SettingsBucketChanged.Invoke(null, new SettingsBucketChangedEvantArgs(string.Empty, SettingsBucketActionType.clearAll));
        }


        public bool Remove(string key)
        {
            object tmpObject = null;
            // The remove event is raised even when the key was absent; the return value tells the
            // caller whether an entry was removed.
            bool returnee = _internalDictionary.TryRemove(key, out tmpObject);

            if (SettingsBucketChanged != null)
                SettingsBucketChanged.Invoke(null, new SettingsBucketChangedEvantArgs(key, SettingsBucketActionType.remove));

            return returnee;
        }


        public object this[string key]
        {
            get
            {
                // A missing key reads as null instead of throwing.
                if (_internalDictionary.ContainsKey(key))
                    return _internalDictionary[key];

                return null;
            }

            set
            {
                _internalDictionary.AddOrUpdate(key, value, ((k, v) => { return value; }));

                if (SettingsBucketChanged != null)
                    SettingsBucketChanged.Invoke(null, new SettingsBucketChangedEvantArgs(key, SettingsBucketActionType.change));
            }
        }


        public void Update(string key, object value)
        {
            // Writes the same way as the indexer setter but raises no SettingsBucketChanged event.
            _internalDictionary.AddOrUpdate(key, value, ((k, v) => { return value; }));
        }
        

        public bool ContainsKey(string key)
        {
            return _internalDictionary.ContainsKey(key);
        } 
        #endregion
    }
}
