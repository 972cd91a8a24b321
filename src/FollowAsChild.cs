using UnityEngine;

/// <summary>
/// Keeps this object (a boat's shadow or wake, which live outside the boat) on the followed object,
/// as if it were its child, while following is on.
/// </summary>
public class FollowAsChild : MonoBehaviour
{
	public Transform followed;
	public Vector3 offset;
	public bool following = true;

	public void activeFollowing(bool active)
	{
		following = active;
	}

	void LateUpdate()
	{
		if (following && followed != null)
			transform.position = followed.position + offset;
	}
}
