using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island's sea: the objects moving on it (recordedAsMoving), whose waves it shows; an object
/// destroyed leaves the list.
/// </summary>
public class WaveDisplayMaster : MonoBehaviour
{
	public static WaveDisplayMaster instance;

	public List<Transform> recordedAsMoving = new List<Transform>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	void LateUpdate()
	{
		recordedAsMoving.RemoveAll(t => t == null);
	}
}
