using UnityEngine;

/// <summary>
/// Volume of each kind of sound, 0 to 1, kept in PlayerPrefs ("volumeMusic", "volumeFX"; 1 when
/// never set). Whatever plays a sound reads the volume of its kind here.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public enum SoundType { Music, FX }
	public static SoundManager instance;

	private float[] volumes = new float[System.Enum.GetValues(typeof(SoundType)).Length];

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		foreach (SoundType type in System.Enum.GetValues(typeof(SoundType))) {
			volumes[(int)type] = PlayerPrefs.GetFloat(prefsKey(type), 1f);
		}
	}

	public float getSoundTypeVolume(SoundType type)
	{
		return volumes[(int)type];
	}

	/// <summary>
	/// save writes it to PlayerPrefs, so that it is the volume of the next run too.
	/// </summary>
	public void changeVolume(SoundType type, float volume, bool save)
	{
		volumes[(int)type] = Mathf.Clamp01(volume);
		if (save) {
			PlayerPrefs.SetFloat(prefsKey(type), volumes[(int)type]);
			PlayerPrefs.Save();
		}
	}

	private static string prefsKey(SoundType type)
	{
		return "volume" + type;
	}
}
