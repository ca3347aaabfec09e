/*
 * Keeps only the scene lights that are near and in view of the camera switched on, and removes
 * their shadows when they are far away or lie mostly behind the view. Lights come in through
 * RegisterLightSources. InitLightCulling indexes them in a VpTree and switches them all off. Each
 * Update then takes the tree's candidates around Camera.main, tests their range boxes against the
 * frustum planes and enables the ones that pass. ResetLightCulling turns every light back on with
 * its original shadow mode and returns the per-light records to a pool. The component also gathers
 * campfire objects at Start and answers nearest-campfire queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles visibility of scene lights according to the camera viewport.
/// Games like MGS V use a similar approach to disable lights that can't be
/// seen by the player and save some processing power
/// </summary>
public class LightsourceManager : MonoBehaviour
{
    /// <summary>
    /// Built from allLightsTransform by InitLightCulling, with DataDistance as its metric. The
    /// results of its Search are used as indices into allLightsTransform.
    /// </summary>
    private VpTree<Data> lightSourceTree;
    /// <summary>
    /// Campfire objects gathered once in Start; FindNearestCampfire scans them.
    /// </summary>
    private List<GameObject> safeAreas;

    /// <summary>
    /// Registered lights in registration order. Every index held in visibleLights points into this
    /// list.
    /// </summary>
    private List<Data> allLightsTransform;
    /// <summary>
    /// Indices of the lights handled in the last update. The next update switches these off before
    /// building a new set.
    /// </summary>
    private List<int> visibleLights;
    /// <summary>
    /// Filled with 1024 empty records in Awake so registration does not allocate. Records return
    /// here in ResetLightCulling.
    /// </summary>
    private Stack<Data> dataPool;
    private int totalCasting = 0;
    private int totalEnabled = 0;
    public bool LM_active = false;
    /// <summary>
    /// Radius passed to the tree search around the camera position.
    /// </summary>
    public float maxLightDistance;
    /// <summary>
    /// Horizontal distance inside which a visible light keeps its original shadows. It is compared
    /// squared against distSqr.
    /// </summary>
    public float maxInShadowDist;
    public bool clipBackLight = false;
    private Plane[] planes = new Plane[6];
    /// <summary>
    /// Multiplies the box extents of each light before the frustum test, so values above 1 keep
    /// lights on a little beyond the view edge.
    /// </summary>
    public float rangeFactor = 1.0f;
    /// <summary>
    /// Fraction of the box half-width that the center may lie behind any frustum plane before the
    /// light is hidden; only used when clipBackLight is set.
    /// </summary>
    public float backRangeFactor = 0.2f;
    /// <summary>
    /// Same as backRangeFactor, but past this depth the light only loses its shadows.
    /// </summary>
    public float backShadowFactor = 0.2f;

    /// <summary>
    /// One record per registered light. It keeps the shadow mode at registration so culling can
    /// restore it.
    /// </summary>
    public class Data
    {
        public Bounds bounds;
        public Light light;
        public LightShadows originalShadow;
        public Transform transform;
    }

    private static LightsourceManager _instance;

    public LightsourceManager()
    {
    }

    /// <summary>
    /// The instance is set whether or not culling is active. The pool and lists exist only if
    /// LM_active is already true here.
    /// </summary>
    void Awake()
    {
        _instance = this;

        if (LM_active)
        {
            totalCasting = 0;
            allLightsTransform = new List<Data>(1024);
            dataPool = new Stack<Data>(1024);

            for (int i = 0; i < 1024; i++)
            {
                dataPool.Push(new Data());
            }

            visibleLights = new List<int>(1024);
            lightSourceTree = new VpTree<Data>(new DataDistance());
        }
    }

    public static LightsourceManager instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Collects campfires from the world streamer's sectors when one exists; otherwise it finds
    /// objects tagged "CampFire" in the scene.
    /// </summary>
    void Start()
    {
        safeAreas = new List<GameObject>(16);

        if (GameService.worldStreamer != null)
        {
            foreach(WorldChunk chunk in GameService.worldStreamer.sectors)
            {
                foreach(Campfire f in chunk.sector.campfires)
                {
                    safeAreas.Add(f.gameObject);
                }
            }
        }
        else
        {
            GameObject[] campfires = GameObject.FindGameObjectsWithTag("CampFire");
            foreach (GameObject camp in campfires)
            {
                safeAreas.Add(camp);
            }
        }
    }

    void Update()
    {
        if (LM_active == false)
        {
            return;
        }

        UpdateVisibleLights(Camera.main);
    }

    public void RegisterLightSources(List<Light> sceneLights)
    {
        if (LM_active == false)
        {
            return;
        }

        if ((sceneLights != null) && (sceneLights.Count > 0))
        {
            foreach (Light light in sceneLights)
            {
                // Stack.Pop throws InvalidOperationException once all 1024 pooled records are in
                // use.
                Data curdata = dataPool.Pop();

                float range = light.range;

                curdata.transform = light.transform;
                curdata.light = light;
                curdata.originalShadow = light.shadows;
                // The Bounds constructor takes a size, so a range of 10 gives a cube 10 wide with
                // extents of 5, centred on the light.
                curdata.bounds = new Bounds(curdata.transform.position, new Vector3(range, range, range));
                allLightsTransform.Add(curdata);
            }
        }
    }

    // Debug
    public int total
    {
        get
        {
            return allLightsTransform != null ? allLightsTransform.Count : 0;
        }
    }

    // Debug
    public int visibles
    {
        get
        {
            return visibleLights != null ? visibleLights.Count : 0;
        }
    }

    // Debug
    public int actives
    {
        get
        {
            return totalEnabled;
        }
    }

    // Debug
    public int casting
    {
        get
        {
            return totalCasting;
        }
    }

    public void ResetLightCulling()
    {
        if (LM_active == false)
        {
            return;
        }

        // Restores each light to enabled with its original shadows, drops the light reference and
        // returns the record to the pool.
        foreach (Data d in allLightsTransform)
        {
            d.light.shadows = d.originalShadow;
            d.light.enabled = true;
            d.light = null;
            dataPool.Push(d);
        }

        lightSourceTree.Clear();
        allLightsTransform.Clear();
        // Cleared together with allLightsTransform so the next update cannot index records that
        // are gone.
        visibleLights.Clear();
    }

    public void InitLightCulling()
    {
        if (LM_active == false)
        {
            return;
        }

        visibleLights.Clear();
        
        // Must follow registration, since the tree is built from the current list. Every light
        // starts off, and the updates enable the ones in view.
        lightSourceTree.Create(allLightsTransform);

        foreach (Data obj in allLightsTransform)
        {
            obj.light.enabled = false;
        }
    }

    public void UpdateVisibleLights(Camera currentCamera)
    {
        if (LM_active == false)
        {
            return;
        }

        // Does nothing until the tree has been created by InitLightCulling.
        if ((currentCamera == null) || (lightSourceTree.initialized == false))
        {
            return;
        }

        float maxShadowSqr = (maxInShadowDist*maxInShadowDist);

        // Refills the same six-plane array each frame instead of allocating a new one.
        GeometryUtilityUser.CalculateFrustumPlanes(currentCamera, ref planes);

        Vector3 camForward = currentCamera.transform.forward;
        camForward.y = 0.0f;

        // Switching off last frame's set first makes any light that has left the search radius
        // stay off.
        for (int i = 0; i < visibleLights.Count; i++)
        {
            allLightsTransform[visibleLights[i]].light.enabled = false;
        }

        visibleLights.Clear();
        totalCasting = 0;
        totalEnabled = 0;

        Vector3 camPos = currentCamera.transform.position;

        lightSourceTree.Search(camPos, maxLightDistance, visibleLights);

        for (int i = 0; i < visibleLights.Count; i++)
        {
            int ind = visibleLights[i];

            Bounds bounds = allLightsTransform[ind].bounds;
            // Bounds is a struct, so this scales a local copy and leaves the stored box unchanged.
            bounds.extents = bounds.extents * rangeFactor;

            // The height difference is dropped, so distance is horizontal: a light at (3, 10, 4)
            // seen from the origin gives distSqr 25, which is under maxShadowSqr 36 when
            // maxInShadowDist is 6.
            Vector3 dir = allLightsTransform[ind].bounds.center - camPos;
            dir.y = 0.0f;
            float distSqr = dir.sqrMagnitude; 

            if (GeometryUtility.TestPlanesAABB(planes, bounds))
            {
                bool visible = true;
                bool behind = false;

                // Example with extents.x 5 and both factors at 0.2: a center more than 1 unit
                // behind any plane hides the light. With equal factors, a light marked behind is
                // also hidden.
                if (clipBackLight)
                {
                    Vector3 center = bounds.center;

                    for (int p = 0; p < planes.Length; p++)
                    {
                        float distToPlane = planes[p].GetDistanceToPoint(center);

                        if (distToPlane < -bounds.extents.x*backShadowFactor)
                        {
                            behind = true;
                        }

                        if (distToPlane < -bounds.extents.x*backRangeFactor)
                        {
                            visible = false;
                            // One plane past the threshold is enough to hide the light.
                            break;
                        }
                    }
                }
                
                allLightsTransform[ind].light.enabled = visible;

                if (visible)
                {    
                    totalEnabled++;

                    // Shadows are kept only for near lights that are not behind; other visible
                    // lights render without shadows.
                    if ((distSqr < maxShadowSqr) && (behind == false))
                    {                    
                        allLightsTransform[ind].light.shadows = allLightsTransform[ind].originalShadow;
                        totalCasting++;
                    }
                    else
                    {
                        allLightsTransform[ind].light.shadows = LightShadows.None;
                    }
                }
            }
            else
            {
                // Lights whose box misses the frustum are switched off.
                allLightsTransform[ind].light.enabled = false;
            } 
        }
    }

    /// <summary>
    /// Linear scan over the active campfires for the smallest squared distance; returns null when
    /// none is active.
    /// </summary>
    public GameObject FindNearestCampfire(Vector3 position)
    {
        float minDistSqr = float.MaxValue;
        GameObject nearestCamp = null;

        for (int i = 0; i < safeAreas.Count; i++)
        {
            if (safeAreas[i].activeSelf && safeAreas[i].gameObject.activeSelf)
            {
                float distsqr = Vector3.SqrMagnitude(safeAreas[i].transform.position - position);
                if (distsqr < minDistSqr)
                {
                    nearestCamp = safeAreas[i];
                    minDistSqr = distsqr;
                }
            }
        }

        return nearestCamp;
    }

    /// <summary>
    /// Euclidean distance between box centers, or from a center to a point, used by the tree for
    /// its searches.
    /// </summary>
    internal struct DataDistance : IDistance<Data>
    {
        public float Distance(Data a, Data b)
        {
            Vector3 dir = a.bounds.center;
            dir.x -= b.bounds.center.x;
            dir.y -= b.bounds.center.y;
            dir.z -= b.bounds.center.z;
            return dir.magnitude;
        }

        public float Distance(Data a, Vector3 b)
        {
            Vector3 dir = a.bounds.center;
            dir.x -= b.x;
            dir.y -= b.y;
            dir.z -= b.z;
            return dir.magnitude;
        }
    }
}
