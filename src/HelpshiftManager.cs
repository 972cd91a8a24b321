using UnityEngine;

/// <summary>
/// The player support SDK (Helpshift): the options menu opens its FAQ. The SDK is not here, so each
/// request is counted and logged.
/// </summary>
public class HelpshiftManager : MonoBehaviour
{
	public static HelpshiftManager instance;

	public int faqRequests;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void showFAQ()
	{
		faqRequests++;
		Debug.Log("Helpshift: FAQ requested");
	}
}
