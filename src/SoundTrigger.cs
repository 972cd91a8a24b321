using UnityEngine;

/// <summary>
/// A looping sound of an object (a machine gun's rattle), started and stopped by its owner. The
/// sound plays from soundPrefab's instance while on.
/// </summary>
public class SoundTrigger : MonoBehaviour
{
	public GameObject soundPrefab;
	[HideInInspector]
	public bool playing;

	private GameObject soundInst;

	public void playSound()
	{
		if (playing)
			return;
		playing = true;
		if (soundPrefab != null) {
			soundInst = Instantiate(soundPrefab, transform.position, Quaternion.identity) as GameObject;
			soundInst.transform.SetParent(transform);
		}
	}

	public void stopSound()
	{
		playing = false;
		if (soundInst != null)
			Destroy(soundInst);
	}
}
