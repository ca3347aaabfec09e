/*
 * Treats objects tagged "NavPoint" as a set in which at most one is active, the current navigation
 * target. Setting a point deactivates every other tagged object and activates this one. Resetting
 * deactivates them all. GetCurrentNavPoint returns the first active one, or null if there is none.
 */
using UnityEngine;

public class NavPoint : MonoBehaviour
{
    public NavPoint()
    {
    }

    public void SetCurrentNav()
    {
        // Without a GameController instance the call leaves every point unchanged.
        if (GameController.instance == null)
        {
            return;
        }

        UpdateCurrentNavs(this.gameObject);
    }
    

    public void ResetCurrentNav()
    {
        if (GameController.instance == null)
        { 
            return;
        }

        UpdateCurrentNavs(null);
    }

    public static GameObject GetCurrentNavPoint()
    {
        GameObject[] navs = GameObject.FindGameObjectsWithTag("NavPoint");

        for (int i = 0; i < navs.Length; i++)
        {
            if (navs[i].activeSelf)
            {
                return navs[i];
            }
        }

        return null;
    }

    private static void UpdateCurrentNavs(GameObject navPoint)
    {
        GameObject[] navs = GameObject.FindGameObjectsWithTag("NavPoint");

        for (int i = 0; i < navs.Length; i++)
        {
            // Each found point stays active only if it is the chosen one, so passing null switches
            // all of them off.
            navs[i].SetActive(navs[i] == navPoint);
        }
        // The search finds active points only, so the chosen one may have been switched off by an
        // earlier choice.
        if (navPoint != null)
        {
            navPoint.SetActive(true);
        }
    }
}
