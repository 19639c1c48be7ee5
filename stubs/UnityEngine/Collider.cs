// Stand-in for Unity's Collider, BoxCollider and SphereCollider (headless): shapes placed by their
// transform, which Physics casts rays against.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// World-space box around the shape.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal virtual bool Cast(Ray ray, out float distance) { return bounds.IntersectRay(ray, out distance); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				Vector3 e = size * 0.5f;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// The ray is taken into the box's own space, where the box is axis-aligned.
		internal override bool Cast(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float len = d.magnitude;
			// An origin inside the box hits at distance 0 here; Unity's raycasts miss a collider
			// that contains their origin.
			if (len <= 0f || !new Bounds(center, size).IntersectRay(new Ray(o, d), out distance)) { distance = 0f; return false; }
			distance /= len;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
		}

		internal override bool Cast(Ray ray, out float distance)
		{
			Vector3 m = ray.origin - transform.TransformPoint(center);
			float r = WorldRadius;
			float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - r * r;
			distance = 0f;
			if (c > 0f && b > 0f) return false;
			float disc = b * b - c;
			if (disc < 0f) return false;
			// Likewise an origin inside the sphere hits at distance 0, which Unity's raycasts
			// would miss.
			distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			return true;
		}
	}
}
