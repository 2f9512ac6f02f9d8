/*
 * Keeps one shared store of named game statistics, split into separate int, float and string
 * dictionaries held by a StatObject. Every accessor first creates the store if it is null, so any
 * method can be called first with no setup. Reads of a missing key return a default (0, 0f or an
 * empty string) rather than throwing, and Increment starts a missing key at the given amount.
 * GetStatObject hands out the live store and SetStatObject replaces it wholesale; replacing it
 * with null just makes the next call start an empty one.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Lorlara
{
    public static class GameStats
    {
        /// <summary>
        /// The single shared store; null until first use or after SetStatObject(null), and
        /// recreated on demand by every method below.
        /// </summary>
        static StatObject statistics;

        /// <summary>
        /// Writes each int stat to the Unity console as key and value; float and string stats are
        /// not logged.
        /// </summary>
        public static void LogAllInts()
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            foreach (var stat in statistics.intStats)
            {
                Debug.Log(stat.Key + "   " + stat.Value);
            }

        }
        /// <summary>
        /// Overwrites an existing int or adds a new one. The three Set overloads write to separate
        /// dictionaries, so one key can hold an int, a float and a string at once. A null key makes
        /// the dictionary throw ArgumentNullException.
        /// </summary>
        public static void Set(string key, int value)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }

            if (statistics.intStats.ContainsKey(key))
            {
                statistics.intStats[key] = value;
            }
            else
            {
                statistics.intStats.Add(key, value);
            }
        }
        public static void Set(string key, float value)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.floatStats.ContainsKey(key))
            {
                statistics.floatStats[key] = value;
            }
            else
            {
                statistics.floatStats.Add(key, value);
            }
        }
        public static void Set(string key, string value)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.stringStats.ContainsKey(key))
            {
                statistics.stringStats[key] = value;
            }
            else
            {
                statistics.stringStats.Add(key, value);
            }
        }


        /// <summary>
        /// Adds value to the stored int, or stores value itself when the key is absent, which is
        /// the same as counting up from zero: Increment("k", 2) twice gives 4. A negative value
        /// counts down.
        /// </summary>
        public static void Increment(string key, int value)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.intStats.ContainsKey(key))
            {
                statistics.intStats[key] += value;
            }
            else
            {
                statistics.intStats.Add(key, value);
            }
        }
        public static void Increment(string key, float value)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.floatStats.ContainsKey(key))
            {
                statistics.floatStats[key] += value;
            }
            else
            {
                statistics.floatStats.Add(key, value);
            }
        }


        /// <summary>
        /// Returns 0 for an absent key, which looks the same as a stored 0; use ContainsInt to tell
        /// them apart.
        /// </summary>
        public static int GetInt(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.intStats.ContainsKey(key))
            {
                return statistics.intStats[key];
            }
            return 0;
        }
        public static float GetFloat(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.floatStats.ContainsKey(key))
            {
                return statistics.floatStats[key];
            }
            return 0f;
        }
        public static string GetString(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.stringStats.ContainsKey(key))
            {
                return statistics.stringStats[key];
            }
            return string.Empty;
        }


        public static bool ContainsInt(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.intStats.ContainsKey(key))
            {
                return true;
            }
            return false;
        }
        public static bool ContainsFloat(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.floatStats.ContainsKey(key))
            {
                return true;
            }
            return false;
        }
        public static bool ContainsString(string key)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.stringStats.ContainsKey(key))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns target minus the stored value, so a positive result means the target is still
        /// above the stat: stored 3 and target 5 give 2. An absent key logs a warning and returns
        /// 0, the same result as an exact match.
        /// </summary>
        public static int Compare(string key, int target)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.intStats.ContainsKey(key))
            {
                return target - statistics.intStats[key];
            }
            Debug.LogWarning("Doesn't exist int key: " + key);
            return 0;
        }
        public static float Compare(string key, float target)
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }
            if (statistics.floatStats.ContainsKey(key))
            {
                return target - statistics.floatStats[key];
            }
            Debug.LogWarning("Doesn't exist float key: " + key);
            return 0.0f;
        }


        /// <summary>
        /// Returns the live store, not a copy, so changes made through it show up in every later
        /// GameStats call.
        /// </summary>
        public static StatObject GetStatObject()
        {
            if (statistics == null)
            {
                statistics = new StatObject();
            }

            return statistics;
        }
        /// <summary>
        /// Replaces the whole store, so the old dictionaries are no longer reached through
        /// GameStats.
        /// </summary>
        public static void SetStatObject(StatObject newObject)
        {
            statistics = newObject;
        }
    }

    /// <summary>
    /// Serializable container for the three stat dictionaries, each created empty along with the
    /// object.
    /// </summary>
    [System.Serializable]
    public class StatObject
    {
        public Dictionary<string, int> intStats = new Dictionary<string, int>();
        public Dictionary<string, float> floatStats = new Dictionary<string, float>();
        public Dictionary<string, string> stringStats = new Dictionary<string, string>();
    }
}
