// Stand-in for UnityEngine.Rigidbody (not Unity's code): a body that keeps its mass, velocities, centre of mass
// and inertia, adds up the forces and torques that scripts apply, and is moved by Physics.Simulate each fixed step.
// No contacts are simulated.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		/// <summary>Relative to the transform's position and rotation.</summary>
		public Vector3 centerOfMass;
		/// <summary>Diagonal, about the centre of mass in the body's axes; 0 on an axis means it cannot turn about it.</summary>
		public Vector3 inertiaTensor = Vector3.one;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public float maxAngularVelocity = 7f;
		// Applied since the last step: velocity change per second and at once, linear and angular (world space).
		[NonSerialized] Vector3 acceleration, velocityChange, angularAcceleration, angularVelocityChange;

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocityChange += force / mass; break;
				default: velocityChange += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// Force and Impulse go through the inertia tensor, Acceleration and VelocityChange do not.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: angularAcceleration += ThroughInertia(torque); break;
				case ForceMode.Acceleration: angularAcceleration += torque; break;
				case ForceMode.Impulse: angularVelocityChange += ThroughInertia(torque); break;
				default: angularVelocityChange += torque; break;
			}
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

		public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);

		Vector3 ThroughInertia(Vector3 torque)
		{
			Quaternion q = transform.rotation;
			Vector3 t = Quaternion.Inverse(q) * torque;
			return q * new Vector3(Div(t.x, inertiaTensor.x), Div(t.y, inertiaTensor.y), Div(t.z, inertiaTensor.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		// One fixed step (semi-implicit Euler): gravity and what was applied change the velocities, drag slows them,
		// frozen axes are zeroed, then the body moves and turns about its centre of mass.
		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				Vector3 a = acceleration + (useGravity ? Physics.gravity : Vector3.zero);
				velocity = Freeze((velocity + a * dt + velocityChange) * Mathf.Clamp01(1f - drag * dt), 0);
				angularVelocity = Freeze(Vector3.ClampMagnitude((angularVelocity + angularAcceleration * dt + angularVelocityChange) * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity), 3);
				Quaternion q = transform.rotation;
				Vector3 center = worldCenterOfMass + velocity * dt;
				float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				if (angle > 0f) q = Quaternion.Lerp(q, Quaternion.AngleAxis(angle, angularVelocity) * q, 1f); // Lerp renormalizes
				transform.rotation = q;
				transform.position = center - q * centerOfMass;
			}
			acceleration = velocityChange = angularAcceleration = angularVelocityChange = Vector3.zero;
		}
		Vector3 Freeze(Vector3 v, int shift)
		{
			int c = (int)constraints >> shift;
			return new Vector3((c & 2) != 0 ? 0f : v.x, (c & 4) != 0 ? 0f : v.y, (c & 8) != 0 ? 0f : v.z);
		}
	}
}
