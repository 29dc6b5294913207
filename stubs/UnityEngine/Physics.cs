// Stand-in for the Unity engine's physics queries and its navmesh types: not Unity itself. Rays and
// sphere casts hit box colliders for real; the navmesh is a plain straight line.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	/// <summary>A box the size of its transform: centre position, size lossyScale, turned by rotation.</summary>
	public class BoxCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Vector3 normal;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, 0, direction, out RaycastHit hit, maxDistance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);

		/// <summary>The nearest box (grown by radius) on the mask within maxDistance; a ray starting inside a box misses it.</summary>
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			float best = maxDistance;
			bool found = false;
			foreach (Component c in EngineLoop.components)
			{
				if (!(c is BoxCollider box) || !box || !box.enabled || !box.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
				Transform t = box.transform;
				Quaternion inv = Quaternion.Inverse(t.rotation);
				Vector3 o = inv * (origin - t.position), d = inv * dir, s = t.lossyScale;
				Vector3 half = new Vector3(Mathf.Abs(s.x) / 2 + radius, Mathf.Abs(s.y) / 2 + radius, Mathf.Abs(s.z) / 2 + radius);
				if (!Entry(o, d, half, out float dist, out Vector3 normal) || dist > best) continue;
				best = dist;
				found = true;
				hitInfo = new RaycastHit { distance = dist, point = origin + dir * dist, normal = t.rotation * normal, collider = box };
			}
			return found;
		}

		/// <summary>Slab test in the box's own space; only a ray that enters from outside hits.</summary>
		static bool Entry(Vector3 o, Vector3 d, Vector3 half, out float dist, out Vector3 normal)
		{
			float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, h = { half.x, half.y, half.z };
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = -1;
			dist = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(dir[i]) < 1e-9f)
				{
					if (origin[i] < -h[i] || origin[i] > h[i]) return false;
					continue;
				}
				float a = (-h[i] - origin[i]) / dir[i], b = (h[i] - origin[i]) / dir[i];
				if (a > b) { float tmp = a; a = b; b = tmp; }
				if (a > near) { near = a; axis = i; }
				if (b < far) far = b;
			}
			if (axis < 0 || near > far || near < 0) return false;
			dist = near;
			float[] n = new float[3];
			n[axis] = dir[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			return true;
		}
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	/// <summary>A plain navmesh: paths are straight lines from the agent to the target.</summary>
	public class NavMeshAgent : Behaviour
	{
		public bool updatePosition = true;
		public bool updateRotation = true;

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.corners = Pathfinding.GridSearch.Find(transform.position, targetPosition).ToArray();
			return true;
		}
	}

	public class NavMeshObstacle : Behaviour { }
}
