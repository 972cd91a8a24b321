using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds of the island's objects: a building plays its own sound when the player selects it. As
/// elsewhere in the game, a sound is a prefab that plays when it is instantiated.
/// </summary>
public class ObjectSoundManager : MonoBehaviour
{
	[Serializable]
	public class ObjectSound
	{
		// The building id ("goldMine", "harbour", ...).
		public string id;
		public GameObject sound;
	}

	public static ObjectSoundManager instance;

	public List<ObjectSound> sounds = new List<ObjectSound>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	private Dictionary<string, GameObject> playing = new Dictionary<string, GameObject>();

	/// <summary>
	/// The sound of this id (a boat type's, lower-cased); with oneAtATime it does not start again
	/// while the last one is still playing (its object not yet destroyed).
	/// </summary>
	public void playSound(string id, bool oneAtATime)
	{
		GameObject last;
		if (oneAtATime && playing.TryGetValue(id, out last) && last != null) {
			return;
		}
		ObjectSound objectSound = sounds.Find(s => s != null && s.id == id);
		if (objectSound != null && objectSound.sound != null) {
			playing[id] = Instantiate(objectSound.sound);
		}
	}

	/// <summary>
	/// A building with no sound plays nothing.
	/// </summary>
	public void playSound(Affectable affectable)
	{
		if (affectable == null) {
			return;
		}
		ObjectSound objectSound = sounds.Find(s => s != null && s.id == affectable.buildingId);
		if (objectSound != null && objectSound.sound != null) {
			Instantiate(objectSound.sound);
		}
	}
}
