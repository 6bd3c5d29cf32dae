// Stand-in for Simple Waypoint System's splineMove: moves its transform along a PathManager's waypoints at its speed.
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        /// <summary>Only the loop type the game sets: the move stops at the path's end.</summary>
        public enum LoopType
        {
            none,
        }

        public PathManager pathContainer;
        /// <summary>Units a second.</summary>
        public float speed = 5f;
        /// <summary>Index on the path of the waypoint last reached (counted from the path's start also when reversed).</summary>
        public int currentPoint;
        /// <summary>Whether StartMove runs from the last waypoint to the first.</summary>
        public bool reverse;
        public LoopType loopType = LoopType.none;

        /// <summary>Waypoint positions in the order of travel.</summary>
        private Vector3[] points;
        /// <summary>Travel index of the waypoint being moved to; the move is over when it reaches points.Length.</summary>
        private int next;

        public void SetPath(PathManager newPath)
        {
            Stop();
            pathContainer = newPath;
            StartMove();
        }

        /// <summary>Puts the object on the first waypoint of its direction and starts moving; a path without waypoints ends at once.</summary>
        public void StartMove()
        {
            points = pathContainer.GetPathPoints();
            if (reverse)
            {
                System.Array.Reverse(points);
            }
            if (points.Length == 0)
            {
                // The end of an empty path: -1 (last index) forwards, 0 (first index) reversed.
                currentPoint = PathIndex(-1);
                return;
            }
            transform.position = points[0];
            currentPoint = PathIndex(0);
            next = 1;
        }

        public void Stop()
        {
            points = null;
        }

        private int PathIndex(int travelIndex)
        {
            return reverse ? points.Length - 1 - travelIndex : travelIndex;
        }

        private void Update()
        {
            if (points == null || next >= points.Length)
            {
                return;
            }
            Vector3 offset = points[next] - transform.position;
            float step = speed * Time.deltaTime;
            float distance = offset.magnitude;
            if (distance <= step)
            {
                transform.position = points[next];
                currentPoint = PathIndex(next);
                next++;
            }
            else
            {
                transform.position += offset * (step / distance);
            }
        }
    }
}
