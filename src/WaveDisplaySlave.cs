using UnityEngine;

/// <summary>
/// A boat's wake: a BoatTrail made from wavePrefab at Start, following this object (the boat's
/// agent).
/// </summary>
public class WaveDisplaySlave : MonoBehaviour
{
	public GameObject wavePrefab;

	private GameObject waveInst;

	void Start()
	{
		if (wavePrefab == null)
			return;
		waveInst = Instantiate(wavePrefab, transform.position, Quaternion.identity) as GameObject;
		FollowAsChild follow = waveInst.GetComponent<FollowAsChild>();
		if (follow != null)
			follow.followed = transform;
	}

	public GameObject getWaveInst()
	{
		return waveInst;
	}
}
