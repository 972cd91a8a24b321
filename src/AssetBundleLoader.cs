using UnityEngine;

/// <summary>
/// Knows which level is loaded and which set of assets suits the device: SD devices (a screen
/// whose short side is under hdMinShortSide pixels) get the light assets and the lowest quality.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
	public static AssetBundleLoader instance;

	public int hdMinShortSide = 720;

	// Name of the level now loaded ("Splash", "Game", "IntroBattle"...).
	public string loadedLevelName {
		get { return Application.loadedLevelName; }
	}

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public bool isSDDevice()
	{
		return Mathf.Min(Screen.width, Screen.height) < hdMinShortSide;
	}
}
