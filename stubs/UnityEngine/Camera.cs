// Stand-in for UnityEngine.Camera (the Unity engine is not here): it renders nothing. A point's
// screen position is its offset from the camera, unrotated and unscaled.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Vector3 WorldToScreenPoint(Vector3 position) {
			return position - transform.position;
		}
	}
}
