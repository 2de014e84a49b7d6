// Stand-in for the Unity engine (physics): the only shape is, for each active GameObject with a Renderer on a layer in
// the mask, the horizontal plane at that object's world y.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        // Hits of the segment origin + t*dir (0 <= t <= maxDistance) with the planes, swept by a sphere of the radius.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, int layerMask)
        {
            dir = dir.normalized;
            var hits = new List<RaycastHit>();
            var seen = new HashSet<GameObject>();
            // Each active GameObject with a Renderer is taken as an endless horizontal plane at
            // its world y with an upward normal, and is hit at most once; Unity's casts test
            // Colliders and their real shapes.
            foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
            {
                GameObject go = r.gameObject;
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || !seen.Add(go)) continue;
                float h = go.transform.position.y - origin.y, t;
                // A plane already within the radius of the origin is hit at distance 0 here, while
                // Unity's sphere casts skip colliders the sphere overlaps at the start.
                if (Math.Abs(h) <= radius) t = 0;
                else if (dir.y == 0) continue;
                else t = (h - Math.Sign(h) * radius) / dir.y;
                if (t < 0 || t > maxDistance) continue;
                Vector3 p = origin + dir * t;
                hits.Add(new RaycastHit { point = new Vector3(p.x, go.transform.position.y, p.z), normal = Vector3.up, distance = t, transform = go.transform });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, direction, 0, maxDistance, layerMask);
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0, maxDistance, layerMask).ToArray();
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(Cast(ray.origin, ray.direction, 0, maxDistance, layerMask), results);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(Cast(ray.origin, ray.direction, radius, maxDistance, layerMask), results);
        }

        static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }
    }
}
