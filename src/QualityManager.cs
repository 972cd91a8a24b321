using UnityEngine;

/// <summary>
/// The graphics quality chosen in the options (Player.properties.graphicsQualityIndex, an index of
/// the project's Unity quality levels), its name in the game and applying it.
/// </summary>
public class QualityManager : MonoBehaviour
{
	public static QualityManager instance;

	// Localisation key of the game's name for each graphics quality index, from the lowest up.
	// An index past the end gets the last name.
	public string[] gameQualityLevels = { "QualityLow", "QualityMedium", "QualityHigh" };

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public string getGameQualityLevelByGraphicsQualityIndex(int graphicsQualityIndex)
	{
		return gameQualityLevels[Mathf.Clamp(graphicsQualityIndex, 0, gameQualityLevels.Length - 1)];
	}

	/// <summary>
	/// Applies the stored index to the engine, expensive changes included.
	/// </summary>
	public void updateQualityLevel()
	{
		QualitySettings.SetQualityLevel(Player.instance.properties.graphicsQualityIndex, true);
	}
}
