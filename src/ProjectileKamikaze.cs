using UnityEngine;

/// <summary>
/// A kamikaze's blast: it grows from its size to maxSize over growTime seconds, hitting the boats
/// its sphere reaches (a piercing projectile), then it is gone.
/// </summary>
public class ProjectileKamikaze : Projectile
{
	public float growTime = 0.5f;

	[HideInInspector]
	public Vector3 maxSize = Vector3.one;

	private Vector3 startSize;
	private float spent;

	protected void Start()
	{
		base.Start();
		startSize = transform.localScale;
	}

	protected void Update()
	{
		base.Update();
		spent += Time.deltaTime;
		transform.localScale = Vector3.Lerp(startSize, maxSize, spent / growTime);
		if (spent >= growTime)
			destroyMe();
	}
}
