using UnityEngine;

/// <summary>
/// A piece of a boat's wake (BoatTrail's pool): dropped where the boat was, it shows for lifeTime
/// seconds, then hides its texture and is free to be taken again. A piece dropped by a boat that
/// stands still shows the still-water ring.
/// </summary>
public class VagueMover : MonoBehaviour
{
	public Renderer texture;
	public float lifeTime = 2f;
	[HideInInspector]
	public bool still;

	private float timeStart;

	public void init(Vector3 position, Quaternion rotation, bool isStill)
	{
		transform.position = position;
		transform.rotation = rotation;
		still = isStill;
		timeStart = Time.time;
		if (texture != null)
			texture.enabled = true;
	}

	void Update()
	{
		if (texture != null && texture.enabled && Time.time - timeStart > lifeTime)
			texture.enabled = false;
	}
}
