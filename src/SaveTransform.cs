using UnityEngine;

/// <summary>
/// Specialized save component to store and restore 'real' position
/// of moving platforms.
/// </summary>
public class SaveTransform : SaveObject
{
    Transform targetTransform;

    [SerializeField]
    Vector3 overridePos;

    [SerializeField]
    Vector3 overrideMask;

    // Use this for initialization
    void OnEnable()
    {
        // Cached here; Load and SaveWithContext fall back to transform when this has not run yet.
        targetTransform = transform;
    }
    
    /// <summary>
    /// Load the saved data from game data and restore interactable state.
    /// </summary>
    /// <param name="context"></param>
    public override void Load(SaveDataContext context)
    {
        TransformState trans = context.gameData.GetObject<TransformState>(key, null);
        if(trans != null)
        {
            Vector3 vpos;

            vpos.x = trans.x;
            vpos.y = trans.y;
            vpos.z = trans.z;

            Quaternion vrot;

            vrot.x = trans.qx;
            vrot.y = trans.qy;
            vrot.z = trans.qz;
            vrot.w = trans.qw;

            // Load can run before OnEnable, for instance on an inactive object.
            if (targetTransform == null)
            {
                targetTransform = this.transform;
            }

            // Only the position can be patched; rotation is always restored as saved.
            PatchSaveGame(ref vpos);

            targetTransform.position = vpos;
            targetTransform.rotation = vrot;

            // 0 means active and anything else inactive, matching SaveWithContext.
            if (trans.state == 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }   
    }

    void PatchSaveGame(ref Vector3 pos)
    {
        // Overrides apply only to a slot written by a different save version; each axis is
        // replaced when its mask component is positive. Example: mask (1,0,0) replaces only x.
        if(GameService.saveManager.CurrentSlotVersion != SaveVersion.GetVersionID())
        {
            if(overrideMask.x > 0.0f)
            {
                pos.x = overridePos.x;
            }

            if(overrideMask.z > 0.0f)
            {
                pos.z = overridePos.z;
            }

            if(overrideMask.y > 0.0f)
            {
                pos.y = overridePos.y;
            }
        }
    }
    

    /// <summary>
    /// Save the save data in game data
    /// </summary>
    /// <param name="context"></param>
    protected override void SaveWithContext(SaveDataContext context)
    {
        // The existing entry is reused, so the key maps to a single object in gameData.
        TransformState trans = context.gameData.GetObject<TransformState>(key, null);

        // if it doesn't exist, crate it
        if (trans == null)
        {
            trans = context.factory.Create<TransformState>();
            context.gameData.SetObject(key, trans);
        }
        
        // store go activ state
        if(gameObject.activeSelf)
        {
            trans.state = 0;
        }
        else
        {
            trans.state = -1;
        }
        
        // store position/rotation
        if(targetTransform == null)
        {
            targetTransform = this.transform;
        }

        // World-space values, so they do not depend on the parent when restored.
        Vector3 pos = targetTransform.position;
        Quaternion rot = targetTransform.rotation;

        trans.x = pos.x;
        trans.y = pos.y;
        trans.z = pos.z;
        trans.qx = rot.x;
        trans.qy = rot.y;
        trans.qz = rot.z;
        trans.qw = rot.w;
    }
}
