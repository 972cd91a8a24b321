using UnityEngine;

/// <summary>
/// A shot that follows a boat wherever it goes, at currentVelocity, until it meets it.
/// </summary>
public class ProjectileFollowCC : Projectile
{
	[HideInInspector]
	public CombatComponent toFollow;
	[HideInInspector]
	public float currentVelocity;

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{
		base.Update();
		if (toFollow == null)
			return;
		Vector3 toGo = toFollow.transform.position - transform.position;
		if (toGo == Vector3.zero)
			return;
		transform.rotation = Quaternion.LookRotation(toGo);
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = toGo.normalized * currentVelocity;
	}
}
