using UnityEngine;

/// <summary>
/// Save system helper for apply save state on melees during the loading phase.
/// </summary>
public class SaveWeapon : MonoBehaviour, ISaveable
{
    public string key;
    public bool startActive = false;
    public vCollectableMelee melee;

    /// <summary>
    /// Guards both the parameterless Save and Load against re-entry; when Lock fails the call is
    /// skipped, not waited for.
    /// </summary>
    WorkGuard saveLock;

    /// <summary>
    /// Invoke save logic for the script.
    /// </summary>
    public void Save()
    {
        // No saving without a manager, while loading, or when saving is disabled; Load applies the
        // same guard.
        if (GameService.saveManager == null || GameService.loading || GameService.saveDisabled)
        {
            return;
        }

        if (saveLock.Lock())
        {
            Save(GameService.saveManager.context);
            saveLock.Unlock();
        }
    }

    /// <summary>
    /// Load data from save game and apply it on itself.
    /// </summary>
    public void Load()
    {
        if (GameService.saveManager == null || GameService.loading || GameService.saveDisabled)
        {
            return;
        }

        if (saveLock.Lock())
        {
            Load(GameService.saveManager.context);
            saveLock.Unlock();
        }
    }

    /// <summary>
    /// Load from save game. If there is no any previous save then store current status.
    /// </summary>
    /// <param name="context">Save game data to be used.</param>
    public void LoadOrCreate(SaveDataContext context)
    {
        // On the first visit the current state is saved, so later loads find an entry.
        WeaponData wdata = context.gameData.GetObject<WeaponData>(key, null);

        if (wdata != null)
        {
            RestoreWeaponState(wdata);
        }
        else
        {
            // Detached the same way RestoreWeaponState does for states -1 and 0, before the first
            // state is stored.
            melee.transform.parent = null;
            Save(context);            
        }
    }

    /// <summary>
    /// Load data from saved game and appli to itself.
    /// </summary>
    /// <param name="context">The save system object used for dialog with underlaying provider.</param>
    public void Load(SaveDataContext context)
    {
        WeaponData wdata = context.gameData.GetObject<WeaponData>(key, null);
        
        if (wdata != null)
        {
            RestoreWeaponState(wdata);
        }
    }

    /// <summary>
    /// Save method used to store on ISaveable object on saveable state.
    /// </summary>
    /// <param name="context">The save system object used for dialog with underlaying provider.</param>
    public void Save(SaveDataContext context)
    {
        // This global switch also suppresses the initial save from LoadOrCreate, so no entry is
        // created.
        if (GameController.instance.disableWeaponSave)
        {
            return;
        }

        WeaponData wdata = context.gameData.GetObject<WeaponData>(key, null);

        // if it doesn't exist, crate it
        if (wdata == null)
        {
            wdata = context.factory.Create<WeaponData>();
            context.gameData.SetObject(key, wdata);
        }

        // store go activ state
        if (!melee.gameObject.activeSelf)
        {
            wdata.state = -1;
        }
        else
        {
            if (melee.isOnGround)
            {
                wdata.state = 0;

                Vector3 pos = melee.transform.position;
                Quaternion rot = melee.transform.rotation;

                wdata.x = pos.x;
                wdata.y = pos.y;
                wdata.z = pos.z;
                wdata.qx = rot.x;
                wdata.qy = rot.y;
                wdata.qz = rot.z;
                wdata.qw = rot.w;
            }
            else
            {
                wdata.state = 1;

                // The pose has no meaning here; qw = 1 keeps the stored quaternion a valid
                // identity.
                wdata.x = 0.0f;
                wdata.y = 0.0f;
                wdata.z = 0.0f;
                wdata.qx = 0.0f;
                wdata.qy = 0.0f;
                wdata.qz = 0.0f;
                wdata.qw = 1.0f;
            }
        }
    }
    
    void RestoreWeaponState(WeaponData weaponData)
    {
        if (weaponData.state == -1)
        {
            melee.transform.parent = null;
            melee.gameObject.SetActive(false);
        }
        else if(weaponData.state == 0)
        {
            melee.gameObject.SetActive(true);
            // enabled refers to this component, not to the melee.
            enabled = true;

            Transform selft = melee.transform;
            selft.parent = null;
            selft.position = new Vector3(weaponData.x, weaponData.y, weaponData.z);
            selft.rotation = new Quaternion(weaponData.qx, weaponData.qy, weaponData.qz, weaponData.qw);
        }
        else
        {
            // State 1, or any other value, only reactivates the melee; parent and pose are left
            // unchanged.
            melee.gameObject.SetActive(true);
        }
    }
}
