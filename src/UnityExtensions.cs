/*
 * Unity helpers: a parent-chain component search that can include inactive objects, and a
 * slash-separated hierarchy path for logs.
 */
using UnityEngine;

public static class UnityExtensions
{
    /// <summary>
    /// GetComponentInParent with option to find even when parent is disabled
    /// </summary>
    public static T GetComponentInParent<T>( this Transform t, bool alsoInactive ) where T : Component
    {
        // Without the flag, the call goes to Unity's built-in parent search.
        if ( !alsoInactive )
        {
            return t.GetComponentInParent<T>();
        }
        
        T currentResult = null;
        // Checks t itself first, then each parent, and stops at the first match or past the root,
        // giving null if none has T.
        while ( t != null && currentResult == null )
        {
            currentResult = t.GetComponent<T>();
            t = t.parent;
        }

        return currentResult;
    }

    public static string LogObjectNameWithParent(GameObject g)
    {
        string name = g.name;
        
            // Prepends each ancestor in turn, so Hand under Arm under Root becomes
            // "Root/Arm/Hand".
            for ( Transform t = g.transform; t.parent != null; t = t.parent )
            {
                name = t.parent.name + "/" + name;
            }

        return name;
    }
}
