// Stand-in for UnityEngine.Physics and RaycastHit (not Unity's code): ray, sphere and line casts and box/sphere
// overlaps tested against the enabled colliders on active objects, and the fixed step that moves the rigidbodies.
// No contacts are simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		/// <summary>
		/// Always the collider's own transform in this stub, while Unity's RaycastHit.transform
		/// gives the transform of the attached rigidbody when the collider has one.
		/// </summary>
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool autoSyncTransforms { get; set; }

		public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
			Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Cast(origin, direction.normalized, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Linecast(start, end, out _, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
			Cast(start, (end - start).normalized, 0f, (end - start).magnitude, layerMask, QueryTriggerInteraction.UseGlobal, out hitInfo);

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
			Colliders(layerMask, QueryTriggerInteraction.UseGlobal).Where(c => c.Overlaps(center, orientation, halfExtents)).ToArray();
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
			OverlapBox(center, halfExtents, orientation, layerMask).Length > 0;
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
			Colliders(layerMask, QueryTriggerInteraction.UseGlobal).Any(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius);

		// UseGlobal hits triggers, as Unity's default settings do.
		static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q) =>
			Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
				&& !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

		// The nearest collider that a ray (radius 0) or a sphere swept along a unit direction meets within maxDistance;
		// colliders the ray starts inside are not hit.
		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hit)
		{
			hit = default;
			if (direction == Vector3.zero) return false;
			bool found = false;
			foreach (Collider c in Colliders(layerMask, q))
			{
				if (!c.Cast(origin, direction, radius, out float distance, out Vector3 normal) || distance > maxDistance || found && distance >= hit.distance) continue;
				Vector3 at = origin + direction * distance;
				Vector3 point = radius > 0f ? c.ClosestPoint(at) : at;
				if (radius > 0f && at != point) normal = (at - point).normalized;
				hit = new RaycastHit { collider = c, point = point, normal = normal, distance = distance };
				found = true;
			}
			return found;
		}

		/// <summary>
		/// Internal here, while Unity's Physics.Simulate is public; it only calls Step on each
		/// rigidbody found, with no collision response.
		/// </summary>
		internal static void Simulate(float step)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(step);
		}
	}
}
