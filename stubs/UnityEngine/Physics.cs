// Stand-in for Unity's Physics and RaycastHit (headless): rays are cast against the enabled colliders
// on active objects, filtered by the layer mask of their GameObject's layer; nothing moves by itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			var hits = RaycastAll(new Ray(origin, direction), distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Hits nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Engine.FindAll(typeof(Collider), false))
			{
				float d;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Cast(ray, out d) || d > distance) continue;
				hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
