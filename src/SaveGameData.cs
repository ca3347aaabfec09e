using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// wrapper class to handle save data
/// </summary>
public class SaveGameData : IDisposable
{
    /// <summary>
    /// The changed flag stays out of the JSON, and the converter always reads it back as false.
    /// </summary>
    [JsonIgnore]
    private bool changed = false;

    [JsonProperty]
    private IDictionary < string, object > data;

    /// <summary>
    /// ctor
    /// </summary>
    public SaveGameData()
    {
        // Every key holds one boxed value of any type, and the typed setters and getters share
        // this map.
        data = new Dictionary < string, object >();
    }

    /// <summary>
    /// ctor with capacity initialitzation
    /// </summary>
    /// <param name="capacity"></param>
    public SaveGameData(int capacity)
    {
        data = new Dictionary < string, object >(capacity);
    }

    /// <summary>
    /// dispose 
    /// </summary>
    public void Dispose()
    {
        // This disposes only the values that implement IDisposable and keeps the entries in place,
        // so Clear must still empty the map afterward.
        foreach (var d in data.Values)
        {
            var entry = d as IDisposable;
            if (entry != null)
                entry.Dispose();
        }
    }

    /// <summary>
    /// has data been changed?
    /// </summary>
    public bool IsChanged
    {
        set { changed = value; }
        get { return changed; }
    }

    /// <summary>
    /// does key exist?
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool HasKey(string key)
    {
        return data.ContainsKey(key);
    }

    /// <summary>
    /// remove key from data
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool RemoveKey(string key)
    {
        // The flag is set only when a key was really removed, so removing a missing key leaves the
        // data unchanged.
        if (data.Remove(key))
        {
            changed = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// count of elements
    /// </summary>
    public int Count
    {
        get { return data.Count;}
    }

    /// <summary>
    /// clear out all data
    /// </summary>
    public void Clear()
    {
        // Values are disposed before the map is emptied, because after Clear they can no longer be
        // reached.
        Dispose();
        data.Clear();
        // An emptied store counts as unchanged and will not be saved again until a setter runs.
        changed = false;
    }

    #region '''SetData Methods'''

    /// <summary>
    /// Sets a value in the dictionary as an object.
    /// Actual type is more relevant and as of now I don't
    /// see a case where the strong type will be lost during a load.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetObject(string key, object value)
    {
        // Assigning through the indexer replaces an existing key rather than throwing on a
        // duplicate.
        data[key] = value;
        changed = true;
    }

    /// <summary>
    /// Sets the bool.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetBool(string key, bool value)
    {
        data[key] = value;
        changed = true;
    }

    /// <summary>
    /// Sets the int.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetInt(string key, int value)
    {
        data[key] = value;
        changed = true;
    }

    /// <summary>
    /// Sets the long.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetLong(string key, long value)
    {
        data[key] = value;
        changed = true;
    }

    /// <summary>
    /// Sets the float.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetFloat(string key, float value)
    {
        data[key] = value;
        changed = true;
    }

    /// <summary>
    /// Sets the string.
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public void SetString(string key, string value)
    {
        data[key] = value;
        changed = true;
    }

    #endregion

    #region '''Load Methods'''

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public object UnsafeGet(string key)
    {
        // A missing key throws KeyNotFoundException here, because no HasKey check is made first.
        return data[key];
    }

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public bool UnsafeGetBool(string key)
    {
        // This is an unbox, so the stored type must be exactly bool, and null or another type
        // throws InvalidCastException.
        return (bool)data[key];
    }

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public int UnsafeGetInt(string key)
    {
        // The stored value must be a boxed int. A boxed long, such as a number read back from
        // JSON, throws rather than converting.
        return (int)data[key];
    }

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public long UnsafeGetLong(string key)
    {
        return (long)data[key];
    }

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public float UnsafeGetFloat(string key)
    {
        return (float)data[key];
    }

    /// <summary>
    /// Unsafe version of Get. Returns whatever value is there
    /// without type conversion. Only use if you are sure
    /// of the type or will handle it on your own.
    /// </summary>
    /// <returns>
    /// The get.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public string UnsafeGetString(string key)
    {
        // Unlike the other unsafe getters, a value that is not a string gives null instead of
        // throwing.
        return data[key] as string;
    }

    /// <summary>
    /// Safely gets a value from the dictionary.
    /// Returns false if the value doesn't exist.
    /// </summary>
    /// <returns>
    /// The bool.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public bool LoadBool(string key, ref bool value)
    {
        return SafeGet(key, ref value);
    }

    /// <summary>
    /// Safely gets a value from the dictionary.
    /// Returns false if the value doesn't exist.
    /// </summary>
    /// <returns>
    /// The int.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public bool LoadInt(string key, ref int value)
    {
        return SafeGet(key, ref value);
    }

    /// <summary>
    /// Safely gets a value from the dictionary.
    /// Returns false if the value doesn't exist.
    /// </summary>
    /// <returns>
    /// The long.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public bool LoadLong(string key, ref long value)
    {
        return SafeGet(key, ref value);
    }

    /// <summary>
    /// Safely gets a value from the dictionary.
    /// Returns false if the value doesn't exist.
    /// </summary>
    /// <returns>
    /// The float.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public bool LoadFloat(string key, ref float value)
    {
        return SafeGet(key, ref value);
    }

    /// <summary>
    /// Safely gets a value from the dictionary.
    /// Returns false if the value doesn't exist.
    /// </summary>
    /// <returns>
    /// The string.
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public bool LoadString(string key, ref string value)
    {
        return SafeGet(key, ref value);
    }

    /// <summary>
    /// Do you want to load the value and if not add it with a default?
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    /// <param name='defaultValue'>
    /// Default value.
    /// </param>
    public void LoadAddBool(string key, ref bool value, bool defaultValue = false)
    {
        SafeGetSet(key, ref value, defaultValue);
    }

    /// <summary>
    /// Do you want to load the value and if not add it with a default?
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    /// <param name='defaultValue'>
    /// Default value.
    /// </param>
    public void LoadAddInt(string key, ref int value, int defaultValue = 0)
    {
        SafeGetSet(key, ref value, defaultValue);
    }

    /// <summary>
    /// Do you want to load the value and if not add it with a default?
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    /// <param name='defaultValue'>
    /// Default value.
    /// </param>
    public void LoadAddLong(string key, ref long value, long defaultValue = 0)
    {
        SafeGetSet(key, ref value, defaultValue);
    }

    /// <summary>
    /// Do you want to load the value and if not add it with a default?
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    /// <param name='defaultValue'>
    /// Default value.
    /// </param>
    public void LoadAddFloat(string key, ref float value, float defaultValue = 0.0f)
    {
        SafeGetSet(key, ref value, defaultValue);
    }

    /// <summary>
    /// Do you want to load the value and if not add it with a default?
    /// </summary>
    /// <param name='key'>
    /// Key.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    /// <param name='defaultValue'>
    /// Default value.
    /// </param>
    public void LoadAddString(string key, ref string value, string defaultValue = null)
    {
        SafeGetSet(key, ref value, defaultValue);
    }

    /// <summary>
    /// Gets an object value
    /// </summary>
    /// <returns> object value or default value if not found</returns>
    public object GetObject(string key, object defaultValue = null)
    {
        object value;
        // A key stored with a null value returns null, not defaultValue.
        return data.TryGetValue(key, out value) ? value : defaultValue;
    }

    /// <summary>
    /// gets an object value as specific type
    /// </summary>
    /// <returns> object value or default value if not found</returns>
    public T GetObject<T>(string key, object defaultValue = null) 
        where T: class
    {
        object value;
        // A value of another type gives null through the as cast, not defaultValue.
        return data.TryGetValue(key, out value) ? value as T : defaultValue as T;
    }

    /// <summary>
    /// Gets a the bool.
    /// </summary>
    /// <returns>
    /// returns defaultValue if the key isn't found
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public bool GetBool(string key, bool defaultValue = false)
    {
        return SafeGetRet(key, defaultValue);
    }

    /// <summary>
    /// Gets the int.
    /// </summary>
    /// <returns>
    /// returns defaultValue if the key isn't found
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public int GetInt(string key, int defaultValue = 0)
    {
        return SafeGetRet(key, defaultValue);
    }

    /// <summary>
    /// Gets the long.
    /// </summary>
    /// <returns>
    /// returns defaultValue if the key isn't found
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public long GetLong(string key, long defaultValue = 0)
    {
        return SafeGetRet(key, defaultValue);
    }

    /// <summary>
    /// Gets the float.
    /// </summary>
    /// <returns>
    /// returns defaultValue if the key isn't found
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        return SafeGetRet(key, defaultValue);
    }

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>
    /// returns defaultValue if the key isn't found
    /// </returns>
    /// <param name='key'>
    /// Key.
    /// </param>
    public string GetString(string key, string defaultValue = null)
    {
        return SafeGetRet(key, defaultValue);
    }

    /// <summary>
    /// Gets the type value.
    /// </summary>
    /// <returns>
    /// The type value.
    /// </returns>
    /// <param name='typeName'>
    /// Type name.
    /// </param>
    /// <param name='value'>
    /// Value.
    /// </param>
    public static object GetTypeValue(string typeName, string value)
    {
        // These names match the output of Type.ToString in SerializeToString, so the two must
        // change together. Any other type loads as null.
        switch (typeName)
        {
        case "System.String":
            // Calling ToString on a null value throws NullReferenceException.
            return value.ToString ();
        case "System.Int32":
            // Convert parses with the current culture, so a float written as "1.5" may not read
            // back under a culture that uses a comma as the decimal mark.
            return Convert.ToInt32 (value);
        case "System.Boolean":
            return Convert.ToBoolean (value);
        case "System.Single":
            return Convert.ToSingle (value);
        case "System.Int64":
            return Convert.ToInt64 (value);
        default:
            return null;
        }
    }

    /// <summary>
    /// Safe type conversion method that handles null 
    /// </summary>
    /// <returns>the converted value, or defaultValue if the key isn't found.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    private T SafeGetRet<T>(string key, T defaultValue)
    {
        object value;
        // Convert.ChangeType lets a long read from JSON come back as an int. A failed conversion
        // throws, and a stored null throws for value types.
        return data.TryGetValue(key, out value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
    }

    /// <summary>
    /// Safe type conversion method that handles null 
    /// </summary>
    /// <returns><c>true</c>, if get was safed, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    private bool SafeGet<T>(string key, ref T value)
    {
        object v;
        if (data.TryGetValue(key, out v))
        {
            // The ref value is written only on success, so on a miss the caller's value is left as
            // it was.
            value = (T)Convert.ChangeType(v, typeof(T));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Safe type conversion method that handles null 
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    private void SafeGetSet<T>(string key, ref T value, T defaultValue)
    {
        object v;
        if (data.TryGetValue(key, out v))
        {
            value = (T)Convert.ChangeType(v, typeof(T));
        }
        else
        {
            // A missing key is added with the default, but changed is not set, so this insert
            // alone does not mark the data dirty.
            data.Add(key, defaultValue);
            value = defaultValue;
        }
    }

    /// <summary>
    /// custom Load/Save converter for SaveGameData
    /// </summary>  
    [JsonConverter(typeof(SaveGameData))]
    public class SaveDataConverter : JsonConverter
    {
        public SaveDataConverter()
        {
        }

        /// <summary>
        /// determine what is convertable
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            // Only the exact SaveGameData type matches, not subclasses.
            return objectType == typeof(SaveGameData);
        }

        /// <summary>
        /// write the data to json
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            var gameData = value as SaveGameData;
            // Only the inner dictionary is written, so the JSON is a flat object of keys and
            // values.
            serializer.Serialize(writer, gameData.data);
        }

        /// <summary>
        /// read save json to SaveGameData
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Numbers come back as the JSON reader's own types, such as long and double, so the
            // typed getters rely on ChangeType rather than a cast.
            SaveGameData gameData = new SaveGameData()
            {
                data    = serializer.Deserialize<Dictionary<string, object>>(reader),
                changed = false
            };
            return gameData;
        }
    }

    /// <summary>
    /// helper method for loading - to change this make sure to change it
    /// in SerializeToString
    /// </summary>
    /// <param name="serializedString"></param>
    public void LoadFromString(string serializedString)
    {
        // Splitting drops empty lines, so blank lines or a trailing newline are ignored.
        var lines = serializedString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        foreach(string line in lines)
        {
            // A value that holds ':' splits into extra parts, which shifts the type name out of
            // index 2. A line with fewer than three parts throws IndexOutOfRangeException.
            var value = line.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            if (data.ContainsKey(value[0]) == false)
            {
                // Keys that are already present are overwritten rather than added, so loading
                // merges into the existing data instead of replacing it.
                data.Add(value[0], GetTypeValue(value[2], value[1]));
            }
            else
            {
                data[value[0]] = GetTypeValue(value[2], value[1]);
            }
        }
    }

    /// <summary>
    /// Serializes to string.
    /// </summary>
    /// <returns>
    /// The to string.
    /// </returns>
    public string SerializeToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach(var kv in data)
        {
            sb.Append(kv.Key);
            sb.Append(':');
            // A null value throws here. Each line is written as key:value:type, for example
            // "hp:10:System.Int32".
            sb.Append(kv.Value.ToString());
            sb.Append(':');
            sb.Append(kv.Value.GetType());
            sb.Append('\n');
        }
        // This drops the final newline so that the last entry has no separator after it.
        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }
}
#endregion
