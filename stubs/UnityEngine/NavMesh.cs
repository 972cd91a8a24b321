// Stand-in for UnityEngine.NavMesh and NavMeshHit (the Unity engine is not here): there is no
// navigation mesh, the whole sea is open, so every point is its own nearest point on the mesh.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
		public float distance;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
			return true;
		}
	}
}
