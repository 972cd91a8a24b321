// Stand-in for UnityEngine.Collider, SphereCollider and Rigidbody (the Unity engine is not here):
// they hold their values; the physics step (Physics.cs) moves bodies and raises the triggers.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	// Moved by the physics step (Physics.cs); constraints and angularDrag are held only.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public float drag;
		public float angularDrag = 0.05f;
		public RigidbodyConstraints constraints;
	}
}
