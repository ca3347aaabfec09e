/*
 * Switches a waypoint between its on and off looks and shows or hides its portal, and turns on
 * when a collider with a listed tag enters. Awake finds the children waypoint_on, waypoint_off,
 * effect and sfx by name, so WayPoint must contain them. Turning one teleport on turns off every
 * other object tagged Teleport, so the one activated last stays on.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public GameObject WayPoint;
    public GameObject Portal;
    public TagsCollection tags;
    public bool TeleportOn;

    private GameObject WayPointObjActive;
    private GameObject WayPointObjDeactive;
    private ParticleSystem WayPointEffect;
    private AudioSource WayPointSfx;

    private void Awake()
    {
        WayPointObjActive = WayPoint.transform.Find("waypoint_on").gameObject;
        WayPointObjDeactive = WayPoint.transform.Find("waypoint_off").gameObject;
        WayPointEffect = WayPoint.transform.Find("effect").gameObject.GetComponent<ParticleSystem>();
        WayPointSfx = WayPoint.transform.Find("sfx").gameObject.GetComponent<AudioSource>();
    }

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Applies the current TeleportOn value; Start calls it so the value set in the Inspector takes
    /// effect.
    /// </summary>
    private void Init()
    {
        if (TeleportOn)
        {
            ActivateTeleport();
        }
        else
        {
            DeactivateTeleport();
        }
    }

    public void TurnOn()
    {
        // The guard runs Init only when the state really changes, so repeated trigger entries do
        // not replay the effect and sound.
        if (!TeleportOn)
        {
            TeleportOn = true;
            Init();
        }
    }

    public void TurnOff()
    {
        if (TeleportOn)
        {
            TeleportOn = false;
            Init();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (tags.IsTagInList(collider.gameObject))
        {
            TurnOn();
        }
    }

    private void ActivateTeleport()
    {
        WayPointObjActive.SetActive(true);
        WayPointObjDeactive.SetActive(false);
        WayPointEffect.Play();
        WayPointSfx.Play();
        Portal.SetActive(true);
        UpdateTeleportManager();
    }

    private void DeactivateTeleport()
    {
        WayPointObjActive.SetActive(false);
        WayPointObjDeactive.SetActive(true);
        if (WayPointEffect.isPlaying)
        {
            WayPointEffect.Stop();
        }
        if (WayPointSfx.isPlaying)
        {
            WayPointSfx.Stop();
        }
        Portal.SetActive(false);
    }

    void UpdateTeleportManager()
    {
        UpdateTeleportList(gameObject);
        //if enabled removes from "queue" all other teleport
    }

    static void UpdateTeleportList(GameObject teleportON)
    {
        GameObject[] teleportObjs = GameObject.FindGameObjectsWithTag("Teleport");
        foreach (GameObject o in teleportObjs)
        {
            if (o != teleportON)
            {
                // TurnOff only deactivates and never calls back here, so switching the others off
                // cannot recurse; every tagged object needs a Teleport component.
                o.GetComponent<Teleport>().TurnOff();
            }
        }
    }
}
