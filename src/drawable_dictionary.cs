using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;

/// <summary>
/// This non-generic base gives editor code one type to target for every SerializableDictionary.
/// </summary>
[Serializable]
public abstract class DrawableDictionary
{
    protected DrawableDictionary()
    {
    }
}

/// <summary>
/// The entries are kept as two parallel lists so that Unity can serialize them. The key at index i
/// pairs with the value at index i, and every change must keep both lists the same length.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>
{
    /// <summary>
    /// The keys.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<TKey> keys = new List<TKey>();

    /// <summary>
    /// The values.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public List<TValue> values = new List<TValue>();

    /// <summary>
    /// The cache is not serialized and starts as null, so lookups do a linear IndexOf until
    /// BuildIndexCache is called.
    /// </summary>
    private Dictionary<TKey, int> indexCache;

    /// <summary>
    /// Initializes a new instance of the
    /// SerializableDictionary<TKey,TValue> class.
    /// </summary>
    public SerializableDictionary()
    {
    }

    /// <summary>
    /// Initializes a new instance of the
    /// SerializableDictionary<TKey,TValue> class.
    /// </summary>
    /// <param name="other">Other.</param>
    public SerializableDictionary(SerializableDictionary<TKey, TValue> other)
    {
        keys = new List<TKey>(other.keys.Count);
        // Both lists are sized by the key count, and the copy assumes the other dictionary's lists
        // have equal length.
        values = new List<TValue>(other.keys.Count);
        for (int i = 0; i < other.keys.Count; i++)
        {
            keys.Add(other.keys[i]);
            values.Add(other.values[i]);
        }
    }

    /// <summary>
    /// value stored for a key that gets added by IndexByKey
    /// </summary>
    protected virtual TValue NewValue()
    {
        return default(TValue);
    }

    protected int IndexByKey(TKey key, bool addIfNecessary = false)
    {
        if (indexCache != null)
        {
            int i;
            // A miss that is not added falls through with i set to -1, so the cached and uncached
            // paths both return -1 and log an error.
            if (indexCache.TryGetValue(key, out i) == false)
            {
                if (addIfNecessary == true)
                {
                    // A new key goes at the end, so its index equals the count before the add, and
                    // the cache stays valid without a rebuild.
                    i = keys.Count;
                    keys.Add(key);
                    values.Add(NewValue());
                    indexCache.Add(key, i);
                    return i;
                }
                i = -1;
            }
            if (i == -1)
            {
                // Every failed lookup logs an error, including calls from ContainsKey and
                // TryGetValue, which are normal ways to test for a key.
                dbg.LogErrorFormat("Key Not Found: {0}", key);
            }
            return i;
        }

        // Without the cache each lookup is a linear scan, and a duplicate key in the lists
        // resolves to its first index.
        int index = keys.IndexOf(key);
        if (addIfNecessary == true && index == -1)
        {
            index = keys.Count;
            keys.Add(key);
            values.Add(NewValue());
        }
        else if(index == -1)
        {
            dbg.LogErrorFormat( "Key Not Found: {0}", key);
        }
        return index;
    }

    public void BuildIndexCache()
    {
        // A duplicate key in the serialized lists makes Add throw here.
        indexCache = new Dictionary<TKey, int>(keys.Count);
        for(int i = 0; i < keys.Count; i++)
        {
            indexCache.Add(keys[i], i);
        }
    }

    public void Add(TKey key, TValue value)
    {
        // Add overwrites the value for an existing key instead of throwing the way Dictionary.Add
        // does.
        int index = IndexByKey(key, true);
        values[index] = value;
    }

    /// <summary>
    /// Determines whether the SerializableDictionary&lt;TKey,TValue&gt; contains a specific key.
    /// </summary>
    /// <returns><c>true</c> if the SerializableDictionary&lt;TKey,TValue&gt; contains the
    /// specified key; otherwise, <c>false</c>.</returns>
    /// <param name="key">Key.</param>
    public bool ContainsKey(TKey key)
    {
        // A missing key logs an error here as well.
        return IndexByKey(key) != -1;
    }

    /// <summary>
    /// Remove the specified key.
    /// </summary>
    /// <returns><c>true</c> if the specified key is removed; otherwise, <c>false</c>.</returns>
    /// <param name="key">Key.</param>
    public bool Remove(TKey key)
    {
        int index = IndexByKey(key);
        bool found = index != -1;
        if (found == true)
        {
            keys.RemoveAt(index);
            values.RemoveAt(index);
            // Removing an entry shifts every later index down, so the whole cache has to be
            // rebuilt.
            if (indexCache != null)
                BuildIndexCache();
        }
        return found;
    }

    /// <summary>
    /// Tries the get value.
    /// </summary>
    /// <returns><c>true</c>, if get value was tryed, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public bool TryGetValue(TKey key, out TValue value)
    {
        int index = IndexByKey(key);
        bool found = index != -1;
        if (found == true)
        {
            value = values[index];
        }
        else
        {
            value = default(TValue);
        }
        return found;
    }

    /// <summary>
    /// Gets or sets the <see cref="SerializableDictionary`2"/> with the specified item.
    /// </summary>
    /// <param name="key">Key.</param>
    public TValue this[TKey key]
    {
        get {
            int index = IndexByKey(key);
            if (index != -1)
            {
                return values[index];
            }
            // The getter throws for a missing key the way Dictionary does, while the setter adds
            // the key.
            throw new KeyNotFoundException(string.Format("Key {0} not found in serialized dictionary", key));
        }
        set {
            Add(key, value);
        }
    }

    /// <summary>
    /// Gets the collection of the keys in the dictionary
    /// </summary>
    public ICollection<TKey> Keys
    {
        // The backing lists are returned directly, so editing them skips the index cache and can
        // break the pairing.
        get { return keys; }
    }

    /// <summary>
    /// Gets the collection of the values in the dictionary
    /// </summary>
    public ICollection<TValue> Values
    {
        get { return values; }
    }

    /// <summary>
    /// Merge the specified other.
    /// </summary>
    /// <param name="other">Other.</param>
    public void Merge(SerializableDictionary<TKey, TValue> other)
    {
        // Only keys already in this dictionary are updated. Keys found only in other are not
        // added, and a duplicate key in other makes this constructor throw.
        Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>(other);
        for (int i = 0; i < keys.Count; i++)
        {
            TValue val;
            if (dict.TryGetValue(keys[i], out val) == true)
                values[i] = val;
        }
    }

    #region '''Unimplemented APIs'''

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">Item.</param>
    public void Add(KeyValuePair<TKey, TValue> item)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        keys.Clear();
        values.Clear();
        // The cache is emptied but kept, so lookups still take the cached path.
        if (indexCache != null)
            indexCache.Clear();
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">Item.</param>
    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="array">Array.</param>
    /// <param name="arrayIndex">Array index.</param>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Weaks the copy.
    /// </summary>
    /// <returns>The copy.</returns>
    /// <param name="dict">Dict.</param>
    public void WeakCopy(IDictionary<TKey, TValue> dict)
    {
        // Both lists are replaced, and a cache built earlier is rebuilt to match them. Dictionary
        // gives Keys and Values in the same order, which keeps them paired.
        keys.Clear();
        keys.AddRange(dict.Keys);
        values.Clear();
        values.AddRange(dict.Values);
        if (indexCache != null)
            BuildIndexCache();
    }

    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="item">Item.</param>
    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Gets the count.
    /// </summary>
    /// <value>The count.</value>
    public int Count
    {
        get { return keys.Count; }
    }

    /// <summary>
    /// Gets a value indicating whether this
    /// SerializableDictionary<TKey,TValue> is read only.
    /// Always returns false
    /// </summary>
    public bool IsReadOnly
    {
        get { return false; }
    }

    /// <summary>
    /// Yields a valuetype enumarator
    /// </summary>
    /// <returns>The enumerator.</returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        // The loop yields new pairs in list order, so the enumeration follows insertion order.
        for (int i = 0; i < keys.Count; i++)
            yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
    }

    /// <summary>
    /// Yeilds the data as a non-generic keyvalue pair
    /// </summary>
    /// <returns>The enumerator.</returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        for (int i = 0; i < keys.Count; i++)
            yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
    }

    #endregion

    /// <summary>
    /// Implementor has a chance to serialize themselves
    /// to a string.
    /// </summary>
    /// <returns>serialized.</returns>
    public virtual string SerializeToString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < keys.Count; ++i)
        {
            sb.Append(keys[i].ToString());
            sb.Append(':');
            // A null value throws here. Each line is written as key:value:type.
            sb.Append(values[i].ToString());
            sb.Append(':');
            sb.Append(values[i].GetType());
            sb.Append('\n');
        }
        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }
}
