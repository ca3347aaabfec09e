/*
 * A string-keyed SerializableDictionary of VariantValue entries. Every typed Set, Load and Get
 * calls IndexByKey with addIfNecessary true, so a missing key is appended with a fresh Null value
 * instead of being reported. Save and Load(SaveDataContext) copy the entries into and out of
 * context.gameData.
 */
using System;
using UnityEngine;

[Serializable]
public class VariantDict : SerializableDictionary<string, VariantValue>
{
    public VariantDict()
    {
    }

    public VariantDict(VariantDict other) : base(other)
    {
    }

    /// <summary>
    /// IndexByKey calls this when it appends a key. Each new entry starts as a Null VariantValue
    /// rather than default(VariantValue), which would be null and make the property access after
    /// the lookup throw.
    /// </summary>
    protected override VariantValue NewValue()
    {
        return new VariantValue();
    }

    public void Set(string key, object value)
    {
        // With true, IndexByKey appends a missing key, so Set both adds and overwrites. The setter
        // also replaces the entry's type tag.
        int index = IndexByKey(key, true);
        values[index].Value = value;
    }

    public void Set(string key, bool value)
    {
        int index = IndexByKey(key, true);
        values[index].BoolValue = value;
    }

    public void Set(string key, int value)
    {
        int index = IndexByKey(key, true);
        values[index].IntValue = value;
    }

    public void Set(string key, float value)
    {
        int index = IndexByKey(key, true);
        values[index].FloatValue = value;
    }

    public void Set(string key, string value)
    {
        int index = IndexByKey(key, true);
        values[index].StringValue = value;
    }

    public void Load(string key, ref bool value)
    {
        // A missing key is added here too. An entry of another type yields the getter's fallback;
        // e.g. an Integer entry read as bool gives false.
        int index = IndexByKey(key, true);
        value = values[index].BoolValue;
    }

    public void Load(string key, ref int value)
    {
        int index = IndexByKey(key, true);
        value = values[index].IntValue;
    }

    public void Load(string key, ref float value)
    {
        int index = IndexByKey(key, true);
        value = values[index].FloatValue;
    }

    public void Load(string key, ref string value)
    {
        int index = IndexByKey(key, true);
        value = values[index].StringValue;
    }

    public bool Get(string key)
    {
        // Like the Load overloads, a lookup of an absent key adds it, so reading can grow the
        // dictionary and Count.
        int index = IndexByKey(key, true);
        return values[index].BoolValue;
    }

    public int GetInt(string key)
    {
        int index = IndexByKey(key, true);
        return values[index].IntValue;
    }

    public float GetFloat(string key)
    {
        int index = IndexByKey(key, true);
        return values[index].FloatValue;
    }

    public string GetString(string key)
    {
        int index = IndexByKey(key, true);
        return values[index].StringValue;
    }

    public override string SerializeToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Writes one key:value:type line per entry, with type being the VariantType name rather
        // than the CLR type that the base class writes. The trailing newline is removed. A
        // GameObject or Null entry prints an empty value.
        for(int i = 0; i < keys.Count; ++i)
        {
            sb.Append(keys[i].ToString());
            sb.Append(':');
            sb.Append(values[i].ToString());
            sb.Append(':');
            sb.Append(values[i].type);
            sb.Append('\n');
        }
        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    public void Save(SaveDataContext context)
    {
        for(int i = 0; i < keys.Count; ++i)
        {
            // Value boxes the entry as bool, int, float, string, GameObject or null before it is
            // stored.
            context.gameData.SetObject(keys[i], values[i].Value);
        }
    }

    public void Load(SaveDataContext context)
    {
        // Only keys already present in this dictionary are read. Keys in gameData that it lacks
        // are ignored, and keys absent from gameData leave their entry unchanged.
        for(int i = 0; i < keys.Count; ++i)
        {
            if(context.gameData.HasKey(keys[i]))
            {
                // The assignment goes through Value, so a type that GetVariantType does not know
                // turns the entry into Null.
                values[i].Value = context.gameData.UnsafeGet(keys[i]);
            }
        }
    }
}
