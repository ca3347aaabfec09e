using System;
using System.Collections.Generic;

/// <summary>
/// be careful this pretty much goes from old style to new style pooling
/// </summary>
public class SaveGameFactory :
     ISavePool,
     IDisposable,
     ISaveFactory
{
    /// <summary>
    /// keep track of each pool
    /// </summary>
    private class PoolEntry
    {
        /// <summary>
        /// Every pooled object is created by this type's parameterless constructor and must derive
        /// from BaseSaveEntry, otherwise the as cast yields null.
        /// </summary>
        private Type type;
        private Stack<BaseSaveEntry> entries;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="poolSize"></param>
        public PoolEntry(Type dataType, int poolSize)
        {
            type = dataType;
            entries = new Stack<BaseSaveEntry>(poolSize);
            // The pool is filled up front, so building the factory allocates every entry listed in
            // __types.
            for(int i = 0; i < poolSize; i++)
            {
                var entry = Activator.CreateInstance(type) as BaseSaveEntry;
                entries.Push(entry);
            }
        }

        /// <summary>
        /// store an unused save entry
        /// </summary>
        /// <param name="entry"></param>
        public void Store(BaseSaveEntry entry)
        {
            entries.Push(entry);
        }

        /// <summary>
        /// fetch a cleared entry
        /// </summary>
        /// <returns></returns>
        public BaseSaveEntry Fetch()
        {
            if (entries.Count > 0)
                return entries.Pop();
            // When the stack is empty a new instance is made, so Fetch never fails for lack of
            // entries, but the pool grows each time such an entry is later released.
            return Activator.CreateInstance(type) as BaseSaveEntry; ;
        }

        /// <summary>
        /// how many entries are left
        /// </summary>
        public int Count { get { return entries.Count; } }
    }

    /// <summary>
    /// pool dictionary
    /// </summary>
    private Dictionary<Type, PoolEntry> __pools;

    /// <summary>
    /// types and their pooling size
    /// </summary>
    private KeyValuePair<Type, int>[] __types = 
    {
       new KeyValuePair<Type, int>(typeof(WeaponData),         50),
       new KeyValuePair<Type, int>(typeof(TransformState),    100),
       new KeyValuePair<Type, int>(typeof(ObjectsState),      300),
       new KeyValuePair<Type, int>(typeof(InteractableState), 200),
       new KeyValuePair<Type, int>(typeof(DoorState),         100),
       new KeyValuePair<Type, int>(typeof(ChestState),        100),
       new KeyValuePair<Type, int>(typeof(TrapState),         100),
       new KeyValuePair<Type, int>(typeof(DestructibleState), 100)
    };

    /// <summary>
    /// ctor
    /// </summary>
    public SaveGameFactory()
    {
        // Each type in __types needs its own pool, and a type listed twice makes Add throw.
        __pools = new Dictionary<Type, PoolEntry>(__types.Length);

        foreach (var type in __types)
        {
            var pool = new PoolEntry(type.Key, type.Value);
            __pools.Add(type.Key, pool);
        }

        IsDisposed = false;
    }

    /// <summary>
    /// is this factory disposed
    /// </summary>
    public bool IsDisposed { get; set; }

    /// <summary>
    /// create a save item - using keyed pooling
    /// </summary>
    /// <typeparam name="SaveItem"></typeparam>
    /// <returns></returns>
    public SaveItem Create<SaveItem>() 
        where SaveItem : BaseSaveEntry, new()
    {
        // A type with no pool throws KeyNotFoundException here, even though the new() constraint
        // would allow direct construction.
        return __pools[typeof(SaveItem)].Fetch() as SaveItem;
    }

    /// <summary>
    /// Old fashioned - not keyed pooling method
    /// </summary>
    /// <param name="objectType"></param>
    /// <returns></returns>
    public BaseSaveEntry Create(System.Type objectType)
    {
        return __pools[objectType].Fetch();
    }

    /// <summary>
    /// release the data 
    /// </summary>
    /// <param name="entry"></param>
    public void Release(BaseSaveEntry entry)
    {
        // The pool is chosen by the runtime type, so a subclass of a pooled type throws
        // KeyNotFoundException. The entry is not reset or checked for double release here.
        __pools[entry.GetType()].Store(entry);
        // savePool is cleared only after the entry is back in its stack.
        entry.savePool = null;
    }

    /// <summary>
    /// dispose the factory
    /// </summary>
    public void Dispose()
    {
        // A second Dispose does nothing.
        if (IsDisposed)
            return;

        IsDisposed = true;
        foreach (var pool in __pools.Values)
        {
            // Only the entries still in the pools are disposed. Entries that were fetched and
            // never released are left to their holders.
            while (pool.Count > 0)
                pool.Fetch().Dispose();
        }
    }
}
