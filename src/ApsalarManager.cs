using UnityEngine;

/// <summary>
/// The marketing analytics (Apsalar): the game's events worth counting.
/// </summary>
public class ApsalarManager : MonoBehaviour
{
	public static ApsalarManager instance;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// A rewarded video was watched to the end.
	/// </summary>
	public void sendAdView()
	{
		Apsalar.Event("AdView");
	}
}
