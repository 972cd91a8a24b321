// Stand-in for UnityEngine.Collider, SphereCollider and Rigidbody (the Unity engine is not here):
// they hold their values.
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

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}
}
