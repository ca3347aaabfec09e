// Stand-in for Invector's vWaypointArea: the patrol route's waypoints, by default its child vWaypoints in order.
using System.Collections.Generic;
using UnityEngine;

namespace Invector
{
    public class vWaypointArea : MonoBehaviour
    {
        public List<vWaypoint> waypoints = new List<vWaypoint>();

        void Awake()
        {
            if (waypoints.Count == 0)
            {
                waypoints.AddRange(GetComponentsInChildren<vWaypoint>());
            }
        }

        public List<vWaypoint> GetValidPoints()
        {
            return waypoints.FindAll(w => w != null && w.isValid);
        }
    }
}
