// Stand-in for Ara's AraTrail: records the points that its object passes through.
using System.Collections.Generic;
using UnityEngine;

namespace Ara
{
    public class AraTrail : MonoBehaviour
    {
        public struct Point
        {
            public Vector3 position;
        }

        public List<Point> points = new List<Point>();
        public float minDistance = 0.1f;
        public int maxPoints = 60;

        void Update()
        {
            Vector3 here = transform.position;
            if (points.Count > 0 && (points[points.Count - 1].position - here).magnitude < minDistance) return;
            points.Add(new Point { position = here });
            if (points.Count > maxPoints) points.RemoveAt(0);
        }
    }
}
