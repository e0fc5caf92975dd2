using System;
using System.Collections.Concurrent;

namespace WelvaLix.EnterpriseVariables
{
    /// <summary>
    /// In-process cache of resolved values, keyed by a section and two keys; safe across threads.
    /// It lives as long as the application domain.
    /// </summary>
    public static class Storage
    {
        private static readonly ConcurrentDictionary<Tuple<string, string, string>, string> values = new ConcurrentDictionary<Tuple<string, string, string>, string>();

        /// <summary>
        /// Returns whether the cache holds a value for the keys.
        /// </summary>
        public static bool Get(string section, string key1, string key2, out string value)
        {
            return values.TryGetValue(Tuple.Create(section, key1, key2), out value);
        }

        /// <summary>
        /// Adds the value, or replaces the one held for the keys.
        /// </summary>
        public static void CreateOrPut(string section, string key1, string key2, string value)
        {
            values[Tuple.Create(section, key1, key2)] = value;
        }
    }
}
