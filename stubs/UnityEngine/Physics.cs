// Stand-in for UnityEngine.Physics: ray and sphere queries against the colliders' world boxes (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = default(RaycastHit);
			foreach (RaycastHit h in hits)
				if (hitInfo.mCollider == null || h.mDistance < hitInfo.mDistance) hitInfo = h;
			return hits.Length > 0;
		}

		// Hits in no particular order, as in Unity.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float d;
				if (c.bounds.IntersectRay(ray, out d) && d <= maxDistance)
					hits.Add(new RaycastHit { mCollider = c, mDistance = d });
			}
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
				if ((closest - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		// Enabled colliders with a size, on active objects in the mask's layers.
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c is BoxCollider box && box.size == Vector3.zero) continue;
				yield return c;
			}
		}

		// The world-space axis-aligned box around a local box (centre, size) under a transform.
		internal static Bounds ToWorld(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f, min = Vector3.zero, max = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z));
				min = i == 0 ? p : Vector3.Min(min, p);
				max = i == 0 ? p : Vector3.Max(max, p);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
