/*
 * Reads typed values out of nested Dictionary<string, object> and List<object> trees by dotted
 * path, returning a caller-supplied default when a value is missing or unusable. Every typed
 * reader goes through GetValue, which tries ResolvePath first and then searches one level into
 * nested dictionaries. GetValue logs an error when nothing is found, unless debugError is false.
 * The numeric readers parse through an invariant-culture string and write the converted number
 * back into the caller's dictionary, so a read mutates it. The rest turn stored JSON text into
 * MinionSO, ChampionSO and TowerSO objects and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class FSConverter
{
    /// <summary>
    /// The value is in the dictionary with the given path (e.g. "easingNode2.offPositions.offPositionActivate.easingType")
    /// </summary>
    public static object ResolvePath(
        string path,
        Dictionary<string, object> dictionary)
    {
        // A null dictionary or an empty path gives null, which callers treat the same as a missing
        // key.
        if (dictionary == null || string.IsNullOrEmpty(path))
            return null;

        // Primero buscar clave exacta (flat key con puntos)
        if (dictionary.TryGetValue(path, out var exact))
            return exact;

        // Si no hay puntos, no es ruta anidada → ya se sabe que no existe
        if (!path.Contains("."))
            return null;

        // Navegar por jerarquía
        string[] keys = path.Split('.');
        // Each segment is looked up by key in a dictionary or by integer index in a list: "a.1.b"
        // on {a: [x, {b: 5}]} returns 5. Any other node type, a missing key, or a non-numeric or
        // out-of-range index returns null.
        object current = dictionary;

        for (int i = 0; i < keys.Length; i++)
        {
            // A null partway down the path ends the walk, and a stored null at the last segment
            // also comes back as null, so it cannot be told apart from a missing key.
            if (current == null)
                return null;

            string key = keys[i];

            if (current is Dictionary<string, object> dict)
            {
                if (dict.TryGetValue(key, out current) == false)
                    return null;
            }
            else if (current is List<object> list)
            {
                if (int.TryParse(key, out int index) &&
                    index >= 0 && index < list.Count)
                {
                    current = list[index];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        return current;
    }
    /// <summary>
    /// Returns null when nothing is found, after logging unless debugError is false.
    /// </summary>
    static object GetValue(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        // Ahora key puede ser "focusPosition.offPositions.offPositionActivate.easingType"
        var value = ResolvePath(key, dictionary);
        // When the path does not resolve, the whole key, dots included, is looked up inside each
        // top-level value that is a dictionary. The first non-null hit in enumeration order wins
        // and skips the log; deeper levels are never searched.
        if (value == null && dictionary != null)
        {
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                var dict = pair.Value as Dictionary<string, object>;
                if (dict != null && dict.TryGetValue(key, out var innerValue))
                {
                    if (innerValue != null)
                    {
                        return innerValue;
                    }
                }
            }
        }
        if (value == null && debugError)
        {
            Debug.LogError($"DeserializeFS: does not exist path '{key}'.");
            return null;
        }
        return value;
    }

    /// <summary>
    /// Uses ResolvePath alone, without GetValue's one-level fallback, so it can return false for a
    /// key that the To readers still find. A key stored with a null value also counts as absent.
    /// </summary>
    public static bool ExistsInDatabase(string key, Dictionary<string, object> dictionary)
    {
        // Ahora key puede ser "focusPosition.offPositions.offPositionActivate.easingType"
        var value = ResolvePath(key, dictionary);
        return value != null;
    }

    /// <summary>
    /// Converts the object with the given key to bool.
    /// </summary>
    public static bool ToBool(string key, Dictionary<string, object> dictionary, bool defaultValue = false, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value != null)
        {
            // This is an unboxing cast, so the stored value must already be a bool; a string such
            // as "true" throws InvalidCastException.
            return (bool)value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Converts the object with the given key to int.
    /// </summary>
    public static int ToInt(string key, Dictionary<string, object> dictionary, int defaultValue = 0, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            return defaultValue;
        }

        float floatValue;
        // Any value whose invariant text parses as a float is accepted, so "3", 3L and 2.7 all
        // work. Non-numeric text returns defaultValue without a log.
        if (float.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
        {
            // Mathf.RoundToInt rounds halves to even: 2.5 gives 2, 3.5 gives 4, and 2.7 gives 3.
            var intValue = Mathf.RoundToInt(floatValue);
            // The converted number is cached under the full key at the dictionary's top level,
            // even when it was found by a nested path or by the fallback. Later reads of that key
            // then hit ResolvePath's exact-key check first.
            dictionary[key] = intValue;
            return intValue;
        }
        return defaultValue;
    }

    public static T ToEnum<T>(string key, Dictionary<string, object> dictionary, T defaultValue, bool debugError = true) where T : struct, Enum
    {
        T value = defaultValue;
        string stringValue = FSConverter.ToString(key, dictionary, "", debugError);
        // With a string argument, Enum.IsDefined matches only declared names, case-sensitively. A
        // numeric string like "2", or different casing, keeps defaultValue.
        if (!string.IsNullOrEmpty(stringValue) && Enum.IsDefined(typeof(T), stringValue))
        {
            Enum.TryParse(stringValue, out value);
        }
        return value;
    }

    /// <summary>
    /// Converts the object with the given key to long.
    /// </summary>
    public static long ToLong(string key, Dictionary<string, object> dictionary, long defaultValue = 0, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            return defaultValue;
        }

        double doubleValue;
        if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
        {
            // Unlike ToInt, halves round away from zero here: 2.5 gives 3 and -2.5 gives -3.
            var resultValue = (long)Math.Round(doubleValue, MidpointRounding.AwayFromZero);
            dictionary[key] = resultValue;
            return resultValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the object with the given key to float.
    /// </summary>
    public static float ToFloat(string key, Dictionary<string, object> dictionary, float defaultValue = 0, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            return defaultValue;
        }

        float floatValue;
        if (float.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
        {
            dictionary[key] = floatValue;
            return floatValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the object with the given key to double.
    /// </summary>
    public static double ToDouble(string key, Dictionary<string, object> dictionary, double defaultValue = 0, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            return defaultValue;
        }

        double doubleValue;
        if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
        {
            dictionary[key] = doubleValue;
            return doubleValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the object with the given key to string.
    /// </summary>
    public static string ToString(string key, Dictionary<string, object> dictionary, string defaultValue = "", bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value != null)
        {
            return value.ToString();
        }
        return defaultValue;
    }

    /// <summary>
    /// Converts the object with the given key to a List<object>.
    /// </summary>
    public static List<object> ToList(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            // This new empty list is not stored in the dictionary, so adding to it changes nothing
            // in the source.
            return new List<object>();
        }

        try
        {
            // This is a reference cast, so the caller gets the same list instance the dictionary
            // holds, and changes to it show up in later reads. Any other type is caught below and
            // logged.
            return (List<object>)value;
        }
        catch (Exception e)
        {
            Debug.LogError($"Key: {key} is not a List. " + e.Message);
            return new List<object>();
        }
    }

    /// <summary>
    /// Converts the object with the given key to a Dictionary<string, object>
    /// </summary>
    public static Dictionary<string, object> ToDictionary(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);
        if (value == null)
        {
            return new Dictionary<string, object>();
        }

        try
        {
            return (Dictionary<string, object>)value;
        }
        catch (Exception e)
        {
            Debug.LogError($"Key: {key} is not a Dictionary. " + e.Message);
            return new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Converts the object with the given key to DateTimeOffset
    /// </summary>
    public static DateTimeOffset ToTimestamp(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        var value = GetValue(key, dictionary, debugError);

        // A missing value becomes 0, which is the Unix epoch. The stored text must be a whole
        // number of seconds, because long.Parse throws on "1.5".
        long unixTime = value == null ? 0 : long.Parse(value.ToString());
        return DateTimeOffset.FromUnixTimeSeconds(unixTime);
    }

    public static MinionSO ToMinion(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        // The stored value must be JSON text that JsonUtility can map onto MinionSO's serialized
        // fields. ToChampion and ToTower follow the same pattern.
        return JsonUtility.FromJson<MinionSO>(ToString(key, dictionary, "", debugError));
    }

    public static ChampionSO ToChampion(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        return JsonUtility.FromJson<ChampionSO>(ToString(key, dictionary, "", debugError));
    }

    public static TowerSO ToTower(string key, Dictionary<string, object> dictionary, bool debugError = true)
    {
        return JsonUtility.FromJson<TowerSO>(ToString(key, dictionary, "", debugError));
    }

    public static string MinionToJson(MinionSO minion)
    {
        // Serializes the object that Clone returns rather than the argument itself.
        return JsonUtility.ToJson(minion.Clone());
    }

    public static string ChampionToJson(ChampionSO champion)
    {
        return JsonUtility.ToJson(champion.Clone());
    }

    public static string TowerToJson(TowerSO tower)
    {
        // Unlike the Clone calls above, the tower passes through the TowerSO copy constructor
        // before serialization.
        var towerClone = new TowerSO(tower);
        return JsonUtility.ToJson(towerClone);
    }
}
