using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object which represents pool setting for every prefab that we need to create objects pull for.
/// Create a new setting information and add it to the collection of object pool system to handle pull recycling
/// </summary>
[CreateAssetMenu ( menuName = "FallOfLight/Pool/PoolItem" )]
public class ObjectPoolEntry : ScriptableObject
{
    /// <summary>
    /// Prefab which is need to have a pool for.
    /// </summary>
    public GameObject prefab;
    /// <summary>
    /// Limits amount of used objects in the scene at the same time
    /// </summary>
    public int instanceLimit;
    /// <summary>
    /// Amount of objects that need to be created upfront to start using pooled prototype. Speeds up game during use of this pull.
    /// </summary>
    public int preloadCount;
    /// <summary>
    /// Parameter determines whether to expand pool if we haven't reach limit yet, but there are no more objects to provide from pull;
    /// </summary>
    public bool expandable;
}

/// <summary>
/// Object Pooling is the most optimal way to handle almost identical game objects.
/// For example bullets in the game.
/// If you instantiate and then destroy new objects a lot of times - you'll get lags due to
/// the garbage collection process.
/// Pooling prevents constant allocation and release of the game objects.
/// How it's used:
/// 1) On game start, an X amount of game objects are created (preloaded as they called)
/// 2) When you call an new instance of the prefab - it takes the object from the stack
/// 3) When you destroy an instance, you are not destroying it, but returning into the pool (putting back the stack).
/// 
/// To specify what prefabs you want to pool - configure settings accordingly.
/// </summary>
public class ObjectPoolSystem: MonoBehaviour
{
    /// <summary>
    /// Export object one prototype from config of every object we need
    /// </summary>
    [SerializeField]
    private ObjectPoolEntry[] collection;

    /// <summary>
    /// Recycle-bins as inner structure that handles object_create/object_release actions
    /// </summary>
    private List<RecycleBin> bins;

    /// <summary>
    /// Binds object entry id to appropriate pool for them
    /// </summary>
    private Dictionary<int, RecycleBin> binsMap;

    // local cache for any quick search of pull by prototype name
    private Dictionary<string, RecycleBin> objectNameToBin;
    
    // Simplified access to class - there always will be only one.
    private static ObjectPoolSystem _instance;

    // Track all objects that was requested to be created in either of the bins.
    private HashSet<int> _createdObjectIds;

    /// <summary>
    /// Pairs a pending delayed release with its coroutine, so a second delayed request for the same
    /// object can be ignored.
    /// </summary>
    private struct DelayedDestroy
    {
        public GameObject obj;
        public IEnumerator coroutine;
    }
    
    // Holds a queue of objects destroyed on instance-by-instance basis instead of batching
    private List<DelayedDestroy> _delayed;

    /// <summary>
    /// When in debug mode, it helps us to verify number of objects getting back in
    /// correct state.
    /// </summary>
    [SerializeField]
    private bool showPoolDebug;

    /// <summary>
    /// _instance is set here, and the bins, maps and id set are built here too.
    /// </summary>
    void Awake()
    {
        _instance = this;
        AllocatePoolObjects();
    }

    /// <summary>
    /// Destroys only the objects still in the bins; instances in use in the scene stay where they
    /// are.
    /// </summary>
    void OnDisable()
    {
        DisposePool();
    }

    #region static API
    /// <summary>
    /// Primary instantiation method. Supposed to be called from any script.
    /// </summary>
    /// <param name="prefab">Prefabto be created from</param>
    /// <param name="position">world position where object spawns</param>
    /// <param name="rotation">its rotation</param>
    /// <param name="parent">optional parent</param>
    public static GameObject InstantiateGameObject( GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null )
    {
        // With no pool system in the scene, this falls back to a plain Instantiate.
        if( _instance != null )
        {
            return _instance.CreateObject( prefab, position, rotation, parent );
        }
        
        return GameObject.Instantiate( prefab, position, rotation, parent );
    }

    /// <summary>
    /// Allow create objects in scene by name of the prefab instead of prefab itself.
    /// Helps when you want to have access on demand.
    /// Undefined behavior if two objects exist with the same name.
    /// </summary>
    /// <param name="poolName">prefab name</param>
    /// <param name="position">world position where object spawns</param>
    /// <param name="rotation">its rotation</param>
    /// <param name="parent">optional parent</param>
    public static GameObject InstantiateGameObject( string poolName, Vector3 position, Quaternion rotation, Transform parent = null )
    {
        if ( _instance != null )
        {
            return _instance.CreateObject(poolName, position, rotation, parent);
        }

        // By-name creation needs the pool system, so without it this returns null.
        return null;
    }
    
    /// <summary>
    /// Objects this pool never handed out are destroyed; pooled ones go back to their bin.
    /// </summary>
    public static void DestroyGameObject( GameObject prefab, float time = 0f )
    {
        if ( _instance != null )
        {
            // A time of zero or less releases at once.
            if ( time > 0f )
            {
                _instance.ReleaseObjectDelayed( prefab, time );
            }
            else
            {
                _instance.ReleaseObject( prefab );
            }
        }
        else
        {
            Destroy( prefab, time );
        }
    }

    public static void DestroyObjectAfterDelay( GameObject prefab, float delay )
    {
        if ( _instance != null )
        {
            _instance.ReleaseObjectDelayed( prefab, delay );
        }
        else
        {
            Destroy( prefab, delay );
        }
    }
    #endregion
    #region Object Manipulations

    /// <summary>
    /// Prefabs without a bin are instantiated normally and are not tracked, so releasing them
    /// destroys them.
    /// </summary>
    GameObject CreateObject( GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null )
    {
        RecycleBin bin;
        GameObject created = null;

        // Bins are keyed by the prefab asset's instance id, so a scene copy of the prefab will not
        // match.
        if ( binsMap.TryGetValue( prefab.GetInstanceID(), out bin ) )
        {
            created = bin.Create( position, rotation, parent );

            // Create returns null when the limit is reached or the bin cannot grow; the caller
            // must handle that.
            if ( !ReferenceEquals( created, null) )
            {
                _createdObjectIds.Add( created.GetInstanceID() );
            }

            return created;
        }

        return GameObject.Instantiate( prefab, position, rotation, parent );
    }

    /// <summary>
    /// Finds pull of objects which name matches provided prefab name, and picks one of the instances if we have them.
    /// </summary>
    GameObject CreateObject( string poolName, Vector3 position, Quaternion rotation, Transform parent = null )
    {
        RecycleBin bin;
        GameObject created = null;

        if (objectNameToBin.TryGetValue(poolName, out bin))
        {
            created = bin.Create( position, rotation, parent );
            if ( !ReferenceEquals( created, null) )
            {
                _createdObjectIds.Add( created.GetInstanceID() );
            }
            
            return created;
        }

        return null;
    }

    /// <summary>
    /// A tracked object is found by name, so pooled instances must keep the prefab name that
    /// Initialize and Create give them.
    /// </summary>
    void ReleaseObject( GameObject go )
    {
        // Remove also prevents a second release, because the id is gone after the first.
        if ( _createdObjectIds.Remove( go.GetInstanceID() ) )
        {
            RecycleBin bin = objectNameToBin[ go.name ];
            bin.Release( go );
            // Stopping the pending coroutine and dropping the queued entry cancels a delayed
            // release for this object.
            for ( int i = 0; i < _delayed.Count; i++ )
            {
                if ( _delayed[ i ].obj == go )
                {
                    StopCoroutine( _delayed[ i ].coroutine );
                }
            }
            RemoveFromDelayedQueue( go );
        }
        else
        {
            GameObject.Destroy( go );
        }
    }

    /// <summary>
    /// A release already queued for this object wins; later delays are ignored.
    /// </summary>
    void ReleaseObjectDelayed( GameObject go, float time )
    {
        if ( _createdObjectIds.Contains( go.GetInstanceID() ) )
        {
            if (IsInDelayedQueue( go ))
            {
                return;
            }

            DelayedDestroy destroyObject = new DelayedDestroy();
            destroyObject.coroutine = _instance.ReleaseDelayed( go, time );
            destroyObject.obj = go;

            _instance._delayed.Add( destroyObject );
            _instance.StartCoroutine( destroyObject.coroutine );
        }
        else
        {
            // Untracked objects use Unity's own timed destroy.
            Destroy( go, time );
        }
    }

    bool RemoveFromDelayedQueue( GameObject obj )
    {
        for ( int i = 0; i < _delayed.Count; i++ )
        {
            if ( _delayed[ i ].obj == obj )
            {
                _delayed.RemoveAt( i );
                return true;
            }
        }

        return false;
    }
    bool IsInDelayedQueue( GameObject obj )
    {
        for ( int i = 0; i < _delayed.Count; i++ )
        {
            if ( _delayed[ i ].obj == obj )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only releases if the entry is still queued; an immediate release in the meantime removes it.
    /// </summary>
    IEnumerator ReleaseDelayed ( GameObject go, float delay )
    {
        yield return new WaitForSeconds( delay );
        if ( RemoveFromDelayedQueue( go ) )
        { 
            ReleaseObject( go );
        }
    }


    /// <summary>
    /// Builds one bin per entry, each with its own parent object holding its idle instances.
    /// </summary>
    void AllocatePoolObjects()
    {
        bins = new List<RecycleBin>( collection.Length );
        binsMap = new Dictionary<int, RecycleBin>( collection.Length );
        objectNameToBin = new Dictionary<string, RecycleBin>( collection.Length );
        _delayed = new List<DelayedDestroy>( 32 );
        _createdObjectIds = new HashSet<int>();

        for( int i = 0; i < collection.Length; i ++ )
        {
            ObjectPoolEntry entry = collection[ i ];
            
            GameObject go = new GameObject("Pool-" + entry.name);

            Transform goTransform = go.transform;
            RecycleBin newBin = new RecycleBin( entry, goTransform);
            newBin.Initialize();
            
            bins.Add( newBin );
            // Two entries with the same prefab, or prefabs with the same name, make Add throw.
            binsMap.Add( entry.prefab.GetInstanceID(), newBin);
            objectNameToBin.Add( entry.prefab.name, newBin );
        }
    }

    void DisposePool()
    {
        binsMap.Clear();
        objectNameToBin.Clear();
        _createdObjectIds.Clear();
        foreach (RecycleBin bin in bins)
        {
            bin.Dispose();
        }
    }
    #endregion
    #region Recycle Bin structures
    /// <summary>
    /// Holds the idle instances of one prefab and counts how many are handed out.
    /// </summary>
    class RecycleBin
    {
        private Stack<GameObject> objectStack;
        public ObjectPoolEntry config;
        public Transform parent;
        
        private int activeInstances;
        
        public RecycleBin( ObjectPoolEntry entry, Transform parent )
        {
            // The stack starts with room for at least 16 objects.
            objectStack = new Stack<GameObject>(Mathf.Max(entry.preloadCount, 16) );
            config = entry;
            this.parent = parent;
        }

        public void Initialize()
        {
            for( int i = 0; i < config.preloadCount; i++)
            {
                GameObject go = GameObject.Instantiate( config.prefab );
                // Idle objects are hidden from the hierarchy and never saved with the scene.
                go.hideFlags = HideFlags.HideAndDontSave;
                go.transform.parent = parent;
                go.name = config.prefab.name;
                go.SetActive( false );
                objectStack.Push( go );
            }
        }

        public void Dispose()
        {
            while( objectStack.Count > 0 )
            {
                GameObject.Destroy( objectStack.Pop() );
            }
        }

        /// <summary>
        /// Primary bin API - takes objects out of recycle bin (either preexisting or new)
        /// </summary>
        public GameObject Create( Vector3 position, Quaternion rotation, Transform parent )
        {
            // An instanceLimit of 0 means no limit.
            if( config.instanceLimit == 0 || activeInstances < config.instanceLimit)
            {
                if( objectStack.Count > 0 )
                {
                    GameObject prefab = objectStack.Pop();
                    SetPosition( prefab, position, rotation, parent );
                    prefab.SetActive(true);
                    prefab.hideFlags = HideFlags.None;
                    PoolBehavior pb = prefab.GetComponent<PoolBehavior>();
                    if ( pb != null )
                    {
                        pb.OnPoolAwake();
                    }
                    activeInstances++;
                    return prefab;
                }

                // Instances created here skip OnPoolAwake and the hide flags, but Release still
                // adopts them.
                if( config.expandable )
                {
                    GameObject prefab = GameObject.Instantiate( config.prefab, position, rotation, parent );
                    prefab.name = config.prefab.name;
                    activeInstances++;
                    return prefab;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// With a parent, the world pose is set first and kept through SetParent. Without one, the
        /// object is unparented first, so the pose is in world space.
        /// </summary>
        private void SetPosition( GameObject prefab, Vector3 position, Quaternion rotation, Transform parent )
        {
            Transform tr  = prefab.GetComponent<Transform>();
            if( parent != null )
            {
                tr.position = position;
                tr.rotation = rotation;
                tr.SetParent(parent, true);
            }
            else
            {
                tr.parent = null;
                tr.position = position;
                tr.rotation = rotation;
            }
        }
        
        /// <summary>
        /// Release object that was previously taken out of the bin
        /// </summary>
        public void Release(GameObject objectInstance)
        {
            if (!ReferenceEquals(objectInstance, null))
            {
                // The object is on the stack before OnPoolRelease runs.
                objectStack.Push(objectInstance);
                PoolBehavior pb = objectInstance.GetComponent<PoolBehavior>();
                if ( pb != null )
                {
                    pb.OnPoolRelease();
                }
                objectInstance.hideFlags = HideFlags.HideAndDontSave;
                objectInstance.transform.parent = parent;
                objectInstance.SetActive( false );
                activeInstances--;

                // Releasing more objects than were handed out would push the count below zero, so
                // it is clamped.
                if( activeInstances < 0 )
                {
                    // Error!
                    dbg.LogError("activeInstances < 0!!");
                    activeInstances = 0;
                }
            }
        }
    }
    #endregion // Recycle Bin
}
