/*
 * Plays sound effects through one scene-wide manager that pools both its playback wrappers and
 * Unity audio sources. Static PlaySound calls reach the registered instance. It rejects a request
 * when no wrapper is left, when the tag's concurrent limit is reached, or when a 3D sound lies
 * farther from Teseo.current than the tag's maxDistance plus a buffer. Otherwise it pops a
 * wrapper, fills it from the request and starts it. Each wrapper borrows an AudioSource, either
 * from the fixed pool built in Awake or from a per-prefab stack that grows on demand, and gives it
 * back on release. LateUpdate switches ambience to the last listed source, reclaims wrappers whose
 * source stopped, and eases listener volume toward the game setting after FadeInVolume.
 */
using UnityEngine.Audio;
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Awake with AudioSettings.GetConfiguration(), so a value set in the inspector
    /// does not survive startup.
    /// </summary>
    public AudioConfiguration    configuration      = default;
    /// <summary>
    /// EnableGameSounds sets its exposed MasterVolume parameter to 0 and DisableGameSounds sets it
    /// to -100.
    /// </summary>
    public AudioMixer            gameMixer          = default;
    public AudioCullingSystem    cullingSystem      = default;
    /// <summary>
    /// Number of AudioInstance wrappers preallocated in Awake, also used as pool capacity; Play
    /// returns null once every wrapper is handed out.
    /// </summary>
    public int                   maxInstances       = 1024;
    /// <summary>
    /// Number of plain AudioSource objects created up front and shared by all sounds that have no
    /// prefab.
    /// </summary>
    public int                   maxSources         = 100;
    /// <summary>
    /// Added to a tag's maxDistance in CheckRange, e.g. maxDistance 20 with buffer 5 culls a 3D
    /// sound more than 25 units away.
    /// </summary>
    public float                 cullingDistanceBuffer = 5f;

	[Tooltip("Supported audio tags, used to reference by tag string")]
	public AudioTags             tags               = null;

	/// <summary>
	/// Name of the exposed mixer parameter written by EnableGameSounds and DisableGameSounds.
	/// </summary>
	public const string          MASTER_VOLUME      = "MasterVolume";

	/// <summary>
	/// Handle returned to callers; it stores the request (tag, clip or prefab, parent, local
	/// position) and holds an AudioSource only between acquiring one from the manager's pools and
	/// returning it.
	/// </summary>
	public class                 AudioInstance : IAudioSourceInstance
    {
        public AudioSource      audioSource         = null;
        public AudioTag         cue                 = null;
        public AudioClip        clip                = null;
        public GameObject       prefab              = null;
        public Transform        parent              = null;
        public Vector3          position            = default;
        private double          fadeStartTime       = default;
        private float           soundVolume         = default;

        /// <summary>
        /// Reads false when no source could be acquired or the source has finished; LateUpdate uses
        /// this to reclaim the wrapper.
        /// </summary>
        public bool             IsActive            { get { return audioSource != null && audioSource.isPlaying; } }
        /// <summary>
        /// Kept on the wrapper and copied to the source on every Update, so a change set through
        /// the handle reaches the source in the next LateUpdate.
        /// </summary>
        public float            volume              { get { return soundVolume; } set { soundVolume = value; } }

        public void OnAwake( AudioTag audioCue, Transform sourceParent, Vector3 localPosition )
        {
            cue         = audioCue;
            // Without a tag the sound starts at full volume 1.
            soundVolume = cue != null ? cue.volume : 1f;
            parent      = sourceParent;
            position    = localPosition;
            audioSource = null;
        }

        public void OnRelease()
        {
            // Returns the source first, while the prefab reference still selects which pool it
            // goes back to.
            ReleaseAudioSource();
            cue             = null; 
            audioSource     = null;
        }

        public void Update()
        {
            // Tries again to take a source when the wrapper has a clip but holds none.
            if (clip != null && audioSource == null)
            {
                AcquireAudioSource();
            }

            if (audioSource)
            {
                audioSource.volume = soundVolume;
            }
        }

        public void Play()
        {
            // Acts only while no source is attached, so calling Play on a wrapper that already has
            // a source does nothing.
            if (clip != null && audioSource == null)
            {
                AcquireAudioSource();
                clip.LoadAudioData();
                
                // If no source was available nothing plays, IsActive stays false and the wrapper
                // is reclaimed in the next LateUpdate.
                if (audioSource)
                {
                    audioSource.volume = soundVolume;
                    audioSource.clip = clip;
                    audioSource.Play();
                }
            }
        }

        public void Stop(bool immediate)
        {
            // After this IsActive reads false, so LateUpdate reclaims the wrapper in the same or
            // next frame.
            ReleaseAudioSource();
            audioSource = null;
        }

        private void AcquireAudioSource()
        {
            // Every source setting below is copied from the tag, so with a null tag no source is
            // acquired.
            if (audioSource == null && cue != null)
            {
                AudioSource acquiredSource = null;

                if (prefab)
                {
                    Stack<AudioSource> sourceStack = null;
                    // A prefab's stack is created the first time that prefab is played, with
                    // capacity 32.
                    if (_instance.prefabPool.TryGetValue(prefab, out sourceStack) == false)
                    {
                        sourceStack = new Stack<AudioSource>(32);
                        _instance.prefabPool.Add(prefab, sourceStack);
                    }

                    if (sourceStack.Count > 0)
                    {
                        acquiredSource = sourceStack.Pop();
                    }
                    else
                    {
                        // New instances are parented under the pool parent and are not counted
                        // against maxSources; if the prefab has no AudioSource, nothing is
                        // acquired.
                        GameObject go = GameObject.Instantiate(prefab);
                        acquiredSource = go.GetComponent<AudioSource>();
                        go.transform.parent = _instance.sourcePoolParent;
                    }
                }
                else if (_instance.audioSourcePool.Count > 0)
                {
                    // Once all maxSources sources are in use, none is acquired.
                    acquiredSource = _instance.audioSourcePool.Pop();
                }

                if (acquiredSource)
                {
                    // Pooled sources keep the settings of their previous use, so every property is
                    // reset here before this sound's values are applied.
                    acquiredSource.gameObject.SetActive(true);
                    acquiredSource.gameObject.hideFlags = HideFlags.DontSave;
                    
                    acquiredSource.volume           = soundVolume;
                    acquiredSource.time             = 0f;
                    acquiredSource.timeSamples      = 0;
                    acquiredSource.panStereo        = 0f;
                    acquiredSource.pitch            = cue.pitch;
                    acquiredSource.priority         = cue.priority;
                    acquiredSource.maxDistance      = cue.maxDistance;
                    acquiredSource.minDistance      = cue.minDistance;
                    acquiredSource.rolloffMode      = cue.rollOff;
                    // spatialBlend 0 plays fully 2D and 1 plays fully 3D.
                    if (cue.is2D)
                    {
                        acquiredSource.spatialBlend     = 0f;
                    }
                    else
                    {
                        acquiredSource.spatialBlend     = 1f;
                    }
                    
                    acquiredSource.spread           = (float)cue.spread;
                    acquiredSource.dopplerLevel     = cue.doppler;
                    acquiredSource.loop             = false;
                    acquiredSource.enabled          = true;

                    // With a null parent the source sits at the scene root, so the local position
                    // is the world position, the same point CheckRange tested.
                    acquiredSource.transform.parent        = parent;  
                    acquiredSource.transform.localPosition = position;

                    audioSource                     = acquiredSource;
                }
            }
        }

        /// <summary>
        /// Stops and clears the source, deactivates it under the pool parent and pushes it onto the
        /// stack it came from.
        /// </summary>
        private void ReleaseAudioSource()
        {
            if (audioSource != null)
            {
                audioSource.Stop();
                audioSource.loop = false;
                audioSource.clip = null;
                audioSource.gameObject.SetActive(false);
                audioSource.transform.parent = _instance.sourcePoolParent;
                audioSource.gameObject.hideFlags = HideFlags.DontSave;

                if (prefab != null)
                {
                    // This stack exists because AcquireAudioSource created it when the source was
                    // taken.
                    _instance.prefabPool[prefab].Push(audioSource);
                }
                else
                {
                    _instance.audioSourcePool.Push(audioSource);
                }
            }
        }
    }

    /// <summary>
    /// The registered manager that all static methods act on; most of them return quietly while it
    /// is null.
    /// </summary>
    static AudioManager         _instance           = null;
    bool                        _fadeInVolume       = false;

    /// <summary>
    /// Parent of every source not in use; created once in AllocatePoolObjects and destroyed in
    /// OnDestroy.
    /// </summary>
    private Transform                                       sourcePoolParent    = null;
    private Stack<AudioSource>                              audioSourcePool     = null;
    private Stack<AudioInstance>                            instancePool        = null;
    /// <summary>
    /// One stack of idle sources per prefab, keyed by the prefab asset.
    /// </summary>
    private Dictionary<GameObject, Stack<AudioSource>>      prefabPool          = null;
    private Dictionary<AudioTag, int>                       activeInstances     = null;

    /// <summary>
    /// Wrappers handed out and not yet reclaimed; Play checks its count, and CheckInstanceLimit
    /// counts tag matches in it.
    /// </summary>
    private List<AudioInstance>                             activeSources       = null;
    private AudioSource                                     currentAmbience    	= null;
    /// <summary>
    /// Its last entry is the ambience that should play; PushAmbience appends and PopAmbience
    /// removes.
    /// </summary>
    private List<AudioSource>                               ambienceStack       = null;
    private AudioClip                                       currentMusic        = null;

    static public void EnableGameSounds()
    {
        if ( _instance != null )
        {
            _instance.gameMixer.SetFloat( MASTER_VOLUME, 0.0f );
        }

        // The listener is unpaused even when no manager is registered.
        AudioListener.pause = false;
    }

    static public void DisableGameSounds()
    {
        if ( _instance != null )
        {
            _instance.gameMixer.SetFloat( MASTER_VOLUME, -100.0f );
        }

        AudioListener.pause = true;
    }

    public static void FadeInVolume()
    {
       if ( _instance != null )
        {
           _instance._fadeInVolume = true;
        }
    }

    /// <summary>
    /// Sets listener volume to 0; a later FadeInVolume eases it back toward the game setting.
    /// </summary>
    public static void Mute()
    {
        AudioListener.volume = 0f;
    }

    public static void InitCulling()
    {
        _instance.cullingSystem.Initialize();
    }

    public static void ResetCulling()
    {
        _instance.cullingSystem.ResetCulling();
    }

    /// <summary>
    /// Sector and chunk sources are both handed to the same culling-system registration call.
    /// </summary>
    public static void RegisterSectorSources( List<AudioSource> audioSources )
    {
        _instance.cullingSystem.RegisterSceneSources( audioSources );
    }

    public static void RegisterChunkSources( List<AudioSource> audioSources )
    {
        _instance.cullingSystem.RegisterSceneSources( audioSources );
    }

    /// <summary>
    /// Returns null when no manager is registered or the sound is rejected by Play.
    /// </summary>
    public static IAudioSourceInstance PlaySound( AudioClip clip, AudioTag audioTag, Vector3 position )
    {
        if ( _instance == null )
        {
            return null;
        }

        return _instance.Play( clip, audioTag, null, position );
    }

    public static IAudioSourceInstance PlaySound( GameObject audioPrefab, AudioTag audioTag, Vector3 position )
    {
        if ( _instance == null )
        {
            return null;
        }

        return _instance.Play( audioPrefab, audioTag, null, position );
    }

    /// <summary>
    /// Looks up the tag by the hash that AudioTag.OnValidate derives from the asset name; logs an
    /// error and returns null when no tag matches.
    /// </summary>
    public static IAudioSourceInstance PlaySound( AudioClip clip, int tagHash, Vector3 position )
    {
        if ( _instance == null )
        {
            return null;
        }

        for ( int i = 0; i < _instance.tags.soundTags.Count; i++ )
        {
            if ( _instance.tags.soundTags[i].tagHash == tagHash )
            {
                return _instance.Play( clip, _instance.tags.soundTags[i], null, position );
            }
        }

        dbg.LogErrorFormat( "Tag {0} not found", tagHash );
        return null;
    }

    public static IAudioSourceInstance PlaySound( GameObject audioPrefab, int tagHash, Vector3 position )
    {
        if ( _instance == null )
        {
            return null;
        }

        for ( int i = 0; i < _instance.tags.soundTags.Count; i++ )
        {
            if ( _instance.tags.soundTags[i].tagHash == tagHash )
            {
                return _instance.Play( audioPrefab, _instance.tags.soundTags[i], null, position );
            }
        }

        dbg.LogErrorFormat( "Tag {0} not found", tagHash );
        return null;
    }

    public static void PushAmbience( AudioSource ambience )
    {
        if ( _instance == null )
        {
            return;
        }

        // A source already listed keeps its position, so pushing it again does not move it to the
        // top.
        if ( ambience != null && _instance.ambienceStack.Contains( ambience ) == false )
        {
            _instance.ambienceStack.Add( ambience );
        }
    }

    public static void PopAmbience( AudioSource ambience )
    {
        if ( _instance == null )
        {
            return;
        }

        // Removal stops nothing by itself; LateUpdate switches to the new last entry, and when the
        // list becomes empty the current ambience keeps playing.
        if ( ambience != null )
        {
            _instance.ambienceStack.Remove( ambience );
        }
    }

    void Awake()
    {
        // When a second manager awakes, the new component is destroyed and the existing one stays
        // registered.
        if ( _instance != null && _instance != this )
        {
            UnityEngine.Object.Destroy( this );
        }
        else
        {
            _instance = this;
            _fadeInVolume = false;

		    configuration = AudioSettings.GetConfiguration();

            AllocatePoolObjects();
        }
    }

    void OnDestroy()
    {
        if ( _instance == this )
        {
            // Active wrappers are stopped first so their sources return to the pools, and are then
            // destroyed with the rest of the pooled sources.
            for ( int i = 0; i < activeSources.Count; i++ )
            {
                activeSources[i].Stop( true );
            }

            while ( audioSourcePool.Count > 0 )
            {
                UnityEngine.Object.Destroy( audioSourcePool.Pop().gameObject );
            }

            foreach ( var pair in prefabPool )
            {
                while ( pair.Value.Count > 0 )
                {
                    UnityEngine.Object.Destroy( pair.Value.Pop().gameObject );
                }
            }

            // Destroys the pool parent after its pooled sources are destroyed.
            UnityEngine.Object.Destroy( sourcePoolParent.gameObject );

            activeSources.Clear();
            prefabPool.Clear();
            audioSourcePool.Clear();
            prefabPool = null;
            audioSourcePool = null;
            activeSources = null;
            _instance = null;
        }
    }

    void AllocatePoolObjects()
    {
        audioSourcePool      = new Stack<AudioSource>(maxInstances);
        instancePool         = new Stack<AudioInstance>(maxInstances);
        prefabPool           = new Dictionary<GameObject, Stack<AudioSource>>(32);
        activeInstances      = new Dictionary<AudioTag, int>(64);
        ambienceStack        = new List<AudioSource>(8);

        // Initial capacity is an eighth of maxInstances, e.g. 1024 gives 128; the list grows past
        // that if needed.
        activeSources        = new List<AudioInstance>(maxInstances / 8);

        //source pool
        if ( sourcePoolParent == null )
        {
            sourcePoolParent = new GameObject("AudioPool").transform;
            // DontSave keeps the pool objects out of saved scenes.
            sourcePoolParent.gameObject.hideFlags = HideFlags.DontSave;
        }
        for ( int i = 0; i < maxSources; i++ )
        {
            GameObject          go = new GameObject( "AudioObject" + i );
            go.transform.parent    = sourcePoolParent.transform;
            AudioSource     source = go.AddComponent<AudioSource>();

            source.hideFlags            = HideFlags.DontSave;
            // Keeps SetActive(true) in AcquireAudioSource from starting playback by itself.
            source.playOnAwake          = false;
            source.loop                 = false;
            go.SetActive(false);

            audioSourcePool.Push( source );
        }

        for ( int i = 0; i < maxInstances; i++ )
        {
            AudioInstance instance = new AudioInstance();
            instancePool.Push(instance);
        }
    }

    void LateUpdate()
    {
        if ( _instance != null )
        {
            //if ambiance has changed, update it
            if ( ambienceStack.Count > 0 && ambienceStack[ ambienceStack.Count - 1 ] != currentAmbience )
            {
				// Only one ambience plays at a time: the previous one is stopped before the new
				// top entry starts.
				if ( currentAmbience != null )
				{
					currentAmbience.Stop();
				}
				currentAmbience = ambienceStack[ ambienceStack.Count - 1 ];
				currentAmbience.Play();
            }

            // The index advances only when a wrapper is kept, because RemoveAt shifts the next
            // wrapper into slot i; with [A, B] and A finished, B is checked at index 0 in the next
            // pass.
            for ( int i = 0; i < activeSources.Count; )
            {
                var instance = activeSources[i];
                // Update runs first so a wrapper that can still get a source is not reclaimed
                // before trying.
                instance.Update();
                
                if (instance.IsActive == false)
                {
                    activeSources.RemoveAt(i);
                    instance.OnRelease(); //move to pool
                    instancePool.Push(instance);
                }
                else
                    i++;
            }

            if ( _fadeInVolume )
            {
            	float targetVolume = GameSettings.GetVolume();
            	// Moves a fraction deltaTime * 2 of the remaining gap each frame, about 3.3% at 60
            	// fps, so the volume approaches the target smoothly.
            	AudioListener.volume = Mathf.Lerp( AudioListener.volume, targetVolume, Time.deltaTime * 2.0f );
            	// Fading ends once the listener volume is approximately equal to the target.
            	_fadeInVolume = !Mathf.Approximately( AudioListener.volume, targetVolume );
            }
        }
    }

    IAudioSourceInstance Play(AudioClip clip, AudioTag audioTag, Transform parent, Vector3 position)
    {
        // Rejects when more than maxInstances wrappers are active or the wrapper pool is empty.
        if ( activeSources.Count > maxInstances || instancePool.Count == 0 )
        {
            return null;
        }

        bool willPlay = true;
        if ( audioTag != null )
        {
            if ( CheckInstanceLimit(audioTag) == false )
            {
                return null;
            }
            
            // 2D sounds skip the distance check; 3D sounds play only within range.
            willPlay = audioTag.is2D || CheckRange(audioTag, parent, position);
        }

        if ( willPlay )
        {
            AudioInstance instance  = instancePool.Pop();

            // prefab is cleared so AcquireAudioSource takes a source from the shared pool instead
            // of a prefab stack.
            instance.OnAwake(audioTag, parent, position);
            instance.cue            = audioTag;
            instance.clip           = clip;
            instance.prefab         = null;
            instance.position       = position;
            instance.parent         = parent;

            instance.Play();
            
            // The wrapper is listed even if no source was free; LateUpdate then reclaims it
            // because IsActive is false.
            activeSources.Add( instance );
            return instance;
        }

        return null;
    }

    IAudioSourceInstance Play(GameObject prefab, AudioTag audioTag, Transform parent, Vector3 position)
    {
        if ( activeSources.Count > maxInstances || instancePool.Count == 0 )
        {
            return null;
        }

        bool willPlay = true;
        if ( audioTag != null )
        {
            if ( CheckInstanceLimit(audioTag) == false )
            {
                return null;
            }

            willPlay = audioTag.is2D || CheckRange(audioTag, parent, position);
        }

        if ( willPlay )
        {
            AudioInstance instance  = instancePool.Pop();

            instance.OnAwake(audioTag, parent, position);
            instance.cue            = audioTag;
            // Setting the prefab makes AcquireAudioSource use that prefab's own stack of
            // instances.
            instance.prefab         = prefab;
            // The sound is the clip of the prefab's own source.
            AudioSource prefabSource = prefab.GetComponent<AudioSource>();
            instance.clip           = prefabSource != null ? prefabSource.clip : null;
            instance.position       = position;
            instance.parent         = parent;

            instance.Play();

            activeSources.Add(instance);
            return instance;
        }

        return null;
    }

    private bool CheckRange( AudioTag cue, Transform parent, Vector3 localPosition)
    {
        Vector3 soundPosition;
        if ( parent != null )
        {
            // A parent turns the local position into world space; otherwise the position is used
            // as world space.
            soundPosition = parent.TransformPoint(localPosition);
        }
        else
        {
            soundPosition = localPosition;
        }

        float cullDistance = cue.maxDistance + cullingDistanceBuffer;
        // Compares squared distances to avoid a square root, e.g. cullDistance 25 rejects any
        // squared distance above 625.
        if ( Vector3.SqrMagnitude( soundPosition - Teseo.current.cachedTransform.position ) > cullDistance * cullDistance )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A tag maxInstances of 0 means no limit. Otherwise the sounds of the tag not yet returned to
    /// the pool are counted against the limit.
    /// </summary>
    private bool CheckInstanceLimit( AudioTag cue )
     {
        if ( cue.maxInstances == 0 )
        {
            return true;
        }

        int result = 0;
        for ( int i = 0; i < activeSources.Count; i++ )
        {
            if ( activeSources[i].cue == cue ) result++;
        }
        // With maxInstances 2 and two wrappers of this tag listed, 2 < 2 fails and the new sound
        // is rejected.
        return (result < cue.maxInstances) ? true : false;
    }
}
