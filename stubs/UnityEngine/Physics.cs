// Stand-in for the Unity engine (physics): not Unity's physics; colliders are world-aligned boxes that rays and spheres test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		// The local box of the shape.
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.zero); }

		// A disabled collider reports empty bounds, as in Unity.
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy)
					return new Bounds(Vector3.zero, Vector3.zero);
				return Physics.WorldBox(transform, LocalBox());
			}
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Bounds LocalBox() { return new Bounds(m_Center, Vector3.one * (m_Radius * 2f)); }
	}

	public class CharacterController : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		internal override Bounds LocalBox() { return new Bounds(m_Center, new Vector3(m_Radius * 2f, m_Height, m_Radius * 2f)); }
	}

	// No forces are simulated: a rigidbody keeps what it is told.
	public class Rigidbody : Component
	{
		[SerializeField] bool m_IsKinematic;

		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

		/// <summary>
		/// Does nothing here, unlike Unity, where it wakes a sleeping rigidbody.
		/// </summary>
		public void WakeUp() { }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		internal static bool Usable(Collider c)
		{
			return !c.m_Destroyed && c.enabled && Engine.InScene(c.gameObject) && c.gameObject.activeInHierarchy;
		}

		internal static Bounds WorldBox(Transform t, Bounds local)
		{
			Vector3 min = local.min, max = local.max;
			Bounds b = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return b;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(origin, 0f, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Engine.s_Colliders) {
				RaycastHit h;
				if (Test(c, ray.origin, 0f, ray.direction.normalized, maxDistance, DefaultRaycastLayers, out h))
					hits.Add(h);
			}
			return hits.ToArray();
		}

		// The nearest hit of a ray, or of a sphere swept along it, on the layers of the mask. Triggers are not hit.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			foreach (Collider c in Engine.s_Colliders) {
				RaycastHit h;
				if (Test(c, origin, radius, dir, maxDistance, layerMask, out h) && (!found || h.m_Distance < hitInfo.m_Distance)) {
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		static bool Test(Collider c, Vector3 origin, float radius, Vector3 dir, float maxDistance, int layerMask, out RaycastHit hit)
		{
			hit = new RaycastHit();
			// Triggers are skipped by every query here, unlike Unity, whose raycasts and sphere
			// casts hit triggers by default.
			if (c.isTrigger || !Usable(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
				return false;
			Bounds b = c.bounds;
			Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-9f) {
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tmin) {
					tmin = near;
					axis = i;
					sign = d[i] > 0 ? -1f : 1f;
				}
				tmax = Math.Min(tmax, far);
			}
			// A ray that starts inside a collider does not hit it, as in Unity.
			if (tmin > tmax || tmin < 0f || tmin > maxDistance || axis < 0)
				return false;
			Vector3 normal = Vector3.zero;
			if (axis == 0) normal.x = sign;
			if (axis == 1) normal.y = sign;
			if (axis == 2) normal.z = sign;
			hit.m_Distance = tmin;
			hit.m_Normal = normal;
			hit.m_Point = origin + dir * tmin - normal * radius;
			hit.m_Collider = c;
			return true;
		}
	}
}
