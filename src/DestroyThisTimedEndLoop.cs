using UnityEngine;

/// <summary>
/// A looping effect that ends after time seconds (set right after it is made).
/// </summary>
public class DestroyThisTimedEndLoop : MonoBehaviour
{
	public float time = 1f;

	void Start()
	{
		Destroy(gameObject, time);
	}
}
