// Stand-in for UnityEngine.NavMeshAgent (the Unity engine is not here): no navigation mesh; it holds
// its speed.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
	}
}
