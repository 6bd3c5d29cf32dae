// Stand-in for Simple Waypoint System's PathManager: a path whose waypoints are its child transforms, in order.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public int GetWaypointCount()
        {
            return transform.childCount;
        }

        /// <summary>The world positions of the waypoints.</summary>
        public Vector3[] GetPathPoints()
        {
            Vector3[] points = new Vector3[transform.childCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = transform.GetChild(i).position;
            }
            return points;
        }
    }
}
