// Stand-in for Unity's Camera (headless): nothing is rendered; it keeps its settings and maps points
// between world, viewport and screen with a plain perspective or orthographic projection over the
// whole Screen. Camera.main is the first enabled camera tagged "MainCamera", else the first camera.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;

		public static Camera main
		{
			get
			{
				var cams = Engine.FindAll(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToList();
				return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
			}
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = orthographic ? HalfHeight : HalfHeight * p.z;
			return new Vector3(p.x / (scale * aspect) * 0.5f + 0.5f, p.y / scale * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float scale = orthographic ? HalfHeight : HalfHeight * position.z;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * scale * aspect, (position.y - 0.5f) * 2f * scale, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
	}
}
