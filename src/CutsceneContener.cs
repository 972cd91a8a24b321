using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The campaign's cutscenes (their prefabs, each named after its scene, "Generique" the finale's).
/// </summary>
public class CutsceneContener : MonoBehaviour
{
	public static CutsceneContener instance;

	public List<GameObject> cutscenes = new List<GameObject>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}
}
