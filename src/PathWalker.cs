/*
 * Moves the target transform along a polyline of corners, taken from a NavMesh path or from
 * waypoints, by linear interpolation at a fixed speed. The two setters fill the shared corners
 * buffer and set nextCorner to -1. Each Walk call, normally once per frame, then advances along
 * the current segment. Walk does nothing until Resume is called, since enabled starts false.
 */
using Invector;
using UnityEngine;
using UnityEngine.AI;

public class PathWalker
{
    public float speed;
    public Transform target;
    
    /// <summary>
    /// Buffer shared by both setters and refilled in place rather than reallocated for each new
    /// path.
    /// </summary>
    private Vector3[] corners = new Vector3[ 16 ];

    private int cornersCount;
    private int nextCorner;
    
    private float moveTime;
    private bool enabled;
    
    private NavMeshPath agentPath = new NavMeshPath();

    private float moveDT;
    private float currentTime;
    
    public void SetPathToNavmeshPoint( Vector3 destination )
    {
        // An area mask of -1 includes every area. An invalid result leaves the previous corners in
        // place.
        NavMesh.CalculatePath( target.position, destination, -1, agentPath );
        
        // AI always has a path to some point
        if ( agentPath.status != NavMeshPathStatus.PathInvalid )
        {
            cornersCount = agentPath.GetCornersNonAlloc(corners);
            // -1 tells the next Walk call to restart from the first segment.
            nextCorner = -1;
        }
    }

    public void SetWaypoints( vWaypointArea waypoints )
    {
        for ( int i = 0; i < waypoints.waypoints.Count; i++ )
        {
            corners[i] = waypoints.waypoints[ i ].position;
        }

        cornersCount = waypoints.waypoints.Count;
        nextCorner = -1;
    }

    public void Stop()
    {
        enabled = false;
    }

    public void Resume()
    {
        enabled = true;
    }
    public void Walk()
    {
        if (enabled && cornersCount > 0 && speed > 0)
        {
            if ( nextCorner == -1 )
            {
                nextCorner = 1;
                // The segment time is its length divided by speed. For example, corners 6 units
                // apart at speed 3 give moveDT 2 seconds.
                moveDT = Vector3.Distance( corners[nextCorner-1], corners[nextCorner]) / speed;
                currentTime = 0;
            }

            if ( nextCorner < cornersCount )
            {
                currentTime += Time.deltaTime;
                // The clamp holds the target on the segment's end corner when a frame's deltaTime
                // overshoots moveDT.
                target.position = Vector3.Lerp( corners[nextCorner-1], corners[nextCorner], Mathf.Clamp01( currentTime / moveDT ) );
                if ( currentTime >= moveDT )
                {
                    // After the last corner, nextCorner equals cornersCount, so later calls leave
                    // the target still until a setter resets nextCorner.
                    nextCorner++;
                    if ( nextCorner < cornersCount )
                    {
                        moveDT = Vector3.Distance( corners[nextCorner-1], corners[nextCorner]) / speed;
                        currentTime = 0;
                    }
                }
            }
        }
    }
}
