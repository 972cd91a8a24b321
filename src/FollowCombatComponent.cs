using UnityEngine;

/// <summary>
/// An effect that stays on a boat (its CombatCollider) and goes when the boat is gone.
/// </summary>
public class FollowCombatComponent : MonoBehaviour
{
	public CombatComponent followed;

	void LateUpdate()
	{
		if (followed == null) {
			Destroy(gameObject);
			return;
		}
		transform.position = followed.transform.position;
	}
}
