// Stand-in for UnityEngine.NavMeshAgent (the Unity engine is not here): no navigation mesh; it holds
// its speed. With a destination it moves its transform straight there at its speed each physics
// step (Physics.cs), facing where it goes, until it is within stoppingDistance.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public Vector3 velocity;
		public Vector3 destination;
		public bool hasPath;

		public bool SetDestination(Vector3 target) {
			destination = target;
			hasPath = true;
			return true;
		}

		public void ResetPath() {
			hasPath = false;
			velocity = Vector3.zero;
		}

		internal void Move(float dt) {
			if (!enabled || !hasPath) {
				velocity = Vector3.zero;
				return;
			}
			Vector3 toGo = destination - transform.position;
			float distance = toGo.magnitude;
			if (distance <= Mathf.Max(stoppingDistance, 1e-3f)) {
				ResetPath();
				return;
			}
			float step = Mathf.Min(speed * dt, distance);
			Vector3 direction = toGo / distance;
			velocity = direction * speed;
			if (updatePosition) {
				transform.position = transform.position + direction * step;
			}
			if (updateRotation && (direction.x != 0f || direction.z != 0f)) {
				transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
			}
		}
	}
}
