using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class WeaponTrace : MonoBehaviour
{
    [System.Serializable]
    public class Box
    {
        public BoxCollider collider;
    }

    public struct Trace {
        public Vector3 position;
        public Quaternion rotation;
        public bool interpolated;
    }

    public Box[] colliders;
    public Vector3[] colliderSizes;
    HitProperties hitProperties;
    List<Trace>[] boxTraces;
    float traceSubSteps = 2;
    int lastTraceIndex;

    public bool showBoxes;
    public bool showFulltrace;
    public bool addLastFrame;

    iMeleeManager meleeManager;

    private void Awake()
    {
        boxTraces = new List<Trace>[colliders.Length];
        colliderSizes = new Vector3[colliders.Length];

        for (int i = 0; i < boxTraces.Length; i++)
        {
            boxTraces[i] = new List<Trace>(30);
            var box = colliders[i];
            var size = box.collider.size;
            size.x *= 0.5f;
            size.y *= 0.5f;
            size.z *= 0.5f;
            size.Scale(box.collider.transform.lossyScale);
            colliderSizes[i] = size;
        }
        enabled = false;
        foreach (var item in colliders)
        {
            item.collider.enabled = false;
            item.collider.isTrigger = true;
        }
    }

    public void Configure(iMeleeManager meleeManager)
    {
        hitProperties = meleeManager.hitProperties;
        this.meleeManager = meleeManager;
    }

    void OnEnable()
    {
        ClearTraces();
        uniqueHits.Clear();
        foreach (var item in colliders)
        {
            item.collider.enabled = true;
        }

        lastTraceIndex = 0;
    }
    void OnDisable()
    {
        foreach (var item in colliders)
        {
            item.collider.enabled = false;
        }
    }

    void UpdateTraces()
    {
        float deltaTime = Time.deltaTime;
        int substeps = Mathf.FloorToInt(traceSubSteps * deltaTime / Time.fixedDeltaTime);

        for (int i = 0; i < boxTraces.Length; i++)
        {
            var boxTrace = boxTraces[i];
            Vector3 position = colliders[i].collider.transform.position;
            Quaternion rotation = colliders[i].collider.transform.rotation;

            if (boxTrace.Count == 0) {
                boxTrace.Add(new Trace() { position = position, rotation = rotation, interpolated = false });
            }

            else
            {
                Vector3 lastPosition = boxTrace[boxTrace.Count - 1].position;
                Quaternion lastRotation = boxTrace[boxTrace.Count - 1].rotation;

                float lerp = 1f / substeps;
                float lerpValue = 0;
                while (lerpValue < 1)
                {
                    lerpValue += lerp;
                    var lerpedPosition = Vector3.Lerp(lastPosition, position, lerpValue);
                    var lerpedRotation = Quaternion.Lerp(lastRotation, rotation, lerpValue);
                    boxTrace.Add(new Trace() { position = lerpedPosition, rotation = lerpedRotation, interpolated = lerpValue < 0.99f });
                }
            }
        }

        CheckForCollision();
    }

    public void ClearTraces()
    {
        if (boxTraces == null) return;
        foreach (var item in boxTraces)
        {
            item.Clear();
        }
    }

    Collider[] overlapHits = new Collider[16];
    void CheckForCollision()
    {
        for (int c = 0; c < colliders.Length; c++)
        {
            List<Trace> boxTrace = boxTraces[c];
            for (int i = boxTrace.Count - 1; i >= lastTraceIndex; i--)
            {
                int hits = Physics.OverlapBoxNonAlloc(boxTrace[i].position, colliderSizes[c], overlapHits, boxTrace[i].rotation, hitProperties.hitLayers, QueryTriggerInteraction.Ignore);
                for (int j = 0; j < hits; j++) {
                    AddCollision(overlapHits[j]);
                }
            }
        }
        lastTraceIndex = Mathf.Max(boxTraces[0].Count - 1, 0);
    }

    void DebugCheckAllTrace()
    {
        int hits = 0;

        for (int c = 0; c < colliders.Length; c++)
        {
            List<Trace> boxTrace = boxTraces[c];
            for (int i = boxTrace.Count - 1; i >= 0; i--)
            {
                int _hits = Physics.OverlapBoxNonAlloc(boxTrace[i].position, colliderSizes[c], overlapHits, boxTrace[i].rotation, hitProperties.hitLayers, QueryTriggerInteraction.Ignore);
                for (int j = 0; j < _hits; j++)
                {
                    hits++;
                }
            }
        }

        if(hits != 0 && uniqueHits.Count == 0) {
            Debug.Break();
        }
    }

    List<Collider> uniqueHits = new List<Collider>();
    void AddCollision(Collider other)
    {
        if (!uniqueHits.Contains(other))
        {
            uniqueHits.Add(other);
            meleeManager.MeleeHit(other);
        }
    }

    void Update()
    {
        UpdateTraces();
    }

    void LateUpdate()
    {

    }
}
