using UnityEngine;

/// <summary>
/// The player support SDK (Helpshift): the options menu opens its FAQ.
/// </summary>
public class HelpshiftManager : MonoBehaviour
{
	public static HelpshiftManager instance;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void showFAQ()
	{
		Helpshift.showFAQs();
	}
}
