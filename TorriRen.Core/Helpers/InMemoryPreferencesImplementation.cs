/*
 * Keeps preferences in process memory as a two-level dictionary: each shared name maps to its own
 * key/value table, and overloads without a shared name use the table under the empty string.
 * Values are stored boxed as objects, and each Get returns the stored value only when its runtime
 * type matches the overload's type exactly, otherwise the default. Values live only as long as
 * this instance. Only finding or creating a table happens under the lock; reads and writes on the
 * returned table do not.
 */
using System;
using System.Collections.Generic;

using MvvmCross;

using TorriRen.Core.Adapters;

using Xamarin.Essentials.Interfaces;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public class InMemoryPreferencesImplementation : IInMemoryPreferences, IPreferences
    {
        /// <summary>
        /// Outer key is the shared name, with the empty string for the default table; inner tables
        /// are created lazily by Table and never removed, Clear only empties them.
        /// </summary>
        private readonly IDictionary<string, IDictionary<string, object>> _tables;
        private readonly object _lock = new object();
        public InMemoryPreferencesImplementation()
        {
            _tables = new Dictionary<string, IDictionary<string, object>>();
        }

        /// <summary>
        /// Returns the table for sharedName, creating an empty one on first use, so every Get, Set,
        /// Remove or ContainsKey works on any name without setup. A null sharedName throws from the
        /// dictionary's key check.
        /// </summary>
        private IDictionary<string, object> Table(string sharedName = "")
        {
            lock (_lock)
            {
                if (!_tables.ContainsKey(sharedName))
                {
                    _tables[sharedName] = new Dictionary<string, object>();
                }

                return _tables[sharedName];
            }
        }
        /// <summary>
        /// Empties only the default, empty-name table; named tables keep their values.
        /// </summary>
        public void Clear()
        {
            Table().Clear();
        }

        public void Clear(string sharedName)
        {
            Table(sharedName).Clear();
        }

        public bool ContainsKey(string key)
        {
            return Table().ContainsKey(key);
        }
        public bool ContainsKey(string key, string sharedName)
        {
            return Table(sharedName).ContainsKey(key);
        }

        /// <summary>
        /// Type-checked read: Set(key, 5) stores a boxed int, so Get(key, 5L) fails the long test
        /// and returns the default 5L.
        /// </summary>
        public string Get(string key, string defaultValue)
        {
            // A stored null string fails the pattern test, so the default is returned.
            return Table().TryGetValue(key, out var rawValue) && rawValue is string value ? value : defaultValue;
        }

        public bool Get(string key, bool defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is bool value ? value : defaultValue;
        }

        public int Get(string key, int defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is int value ? value : defaultValue;
        }

        public double Get(string key, double defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is double value ? value : defaultValue;
        }

        public float Get(string key, float defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is float value ? value : defaultValue;
        }
        public long Get(string key, long defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is long value ? value : defaultValue;
        }

        public string Get(string key, string defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is string value ? value : defaultValue;
        }

        public bool Get(string key, bool defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is bool value ? value : defaultValue;
        }

        public int Get(string key, int defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is int value ? value : defaultValue;
        }

        public double Get(string key, double defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is double value ? value : defaultValue;
        }

        public float Get(string key, float defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is float value ? value : defaultValue;
        }
        public long Get(string key, long defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is long value ? value : defaultValue;
        }

        /// <summary>
        /// The DateTime is boxed as-is, so its Kind comes back unchanged.
        /// </summary>
        public DateTime Get(string key, DateTime defaultValue)
        {
            return Table().TryGetValue(key, out var rawValue) && rawValue is DateTime value ? value : defaultValue;
        }
        public DateTime Get(string key, DateTime defaultValue, string sharedName)
        {
            return Table(sharedName).TryGetValue(key, out var rawValue) && rawValue is DateTime value ? value : defaultValue;
        }

        /// <summary>
        /// Removing a missing key does nothing; the table itself stays even when empty.
        /// </summary>
        public void Remove(string key)
        {
            Table().Remove(key);
        }

        public void Remove(string key, string sharedName)
        {
            Table(sharedName).Remove(key);
        }

        /// <summary>
        /// Indexer assignment inserts or overwrites, so Set(key, 1) then Set(key, "a") leaves only
        /// the string, and Get(key, 0) then returns 0.
        /// </summary>
        public void Set(string key, string value)
        {
            Table()[key] = value;
        }

        public void Set(string key, bool value)
        {
            Table()[key] = value;
        }

        public void Set(string key, int value)
        {
            Table()[key] = value;
        }

        public void Set(string key, double value)
        {
            Table()[key] = value;
        }

        public void Set(string key, float value)
        {
            Table()[key] = value;
        }

        public void Set(string key, long value)
        {
            Table()[key] = value;
        }

        /// <summary>
        /// Writes go to the named table, created on demand, so values under one non-empty shared
        /// name never appear in another or in the default table.
        /// </summary>
        public void Set(string key, string value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, bool value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, int value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, double value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, float value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, long value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }

        public void Set(string key, DateTime value)
        {
            Table()[key] = value;
        }

        public void Set(string key, DateTime value, string sharedName)
        {
            Table(sharedName)[key] = value;
        }
    }
}
