using UnityEngine;

/// <summary>
/// The obstacles of the battle's map (rocks that stop shots, DestroyProjectiles); their children
/// named "SafeTarget" are the shelters shown during the last boss's attack on the king.
/// </summary>
public class BattleObstacleManager : MonoBehaviour
{
	public static BattleObstacleManager instance;

	public GameObject currentObstacle;

	void Awake()
	{
		if (instance == null)
			instance = this;
		if (currentObstacle == null)
			currentObstacle = gameObject;
	}
}
