using UnityEngine;

/// <summary>
/// The scene's parent object for what is spawned at run time (projectiles, impacts), so they stay
/// out of the boats' hierarchies. One per scene: a later scene's object takes over once the
/// previous one is gone.
/// </summary>
public class InstancesSingleton : MonoBehaviour
{
	public static InstancesSingleton instance;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}
}
