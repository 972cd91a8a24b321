using UnityEngine;

/// <summary>
/// A homing rocket: launched at startVelocity (upwards, then spread), it turns towards its target
/// at turnSpeed degrees a second and speeds up to maxVelocity; with no target left it flies on.
/// </summary>
public class ProjectileRocket : Projectile
{
	public float startVelocity = 10f;
	public float maxVelocity = 80f;
	public float acceleration = 60f;
	public float turnSpeed = 360f;

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{
		base.Update();
		Rigidbody body = GetComponent<Rigidbody>();
		if (body == null)
			return;
		float speed = Mathf.Min(maxVelocity, body.velocity.magnitude + acceleration * Time.deltaTime);
		Vector3 heading = body.velocity == Vector3.zero ? transform.forward : body.velocity.normalized;
		if (target != null) {
			Vector3 wanted = (target.transform.position - transform.position).normalized;
			float angle = Vector3.Angle(heading, wanted);
			float t = angle > 0f ? Mathf.Min(1f, turnSpeed * Time.deltaTime / angle) : 1f;
			heading = Vector3.Normalize(Vector3.Lerp(heading, wanted, t));
			if (heading == Vector3.zero)
				heading = wanted;
		}
		body.velocity = heading * speed;
		transform.rotation = Quaternion.LookRotation(heading);
	}
}
