using UnityEngine;

/// <summary>
/// A flamer's flame (the root; the flame's ProjectileFlamer is a child): tweenPos carries the flame
/// forward and tweenScale stretches it, over a range that the weapon lengthens with its range; the
/// flame lasts lifeTime seconds.
/// </summary>
public class ProjectileFlamerIndex : MonoBehaviour
{
	public TweenPosition tweenPos;
	public TweenScale tweenScale;
	public ParticleSystem mainParticleSystem;
	public ParticleSystem secondaryParticleSystem;
	public float lifeTime = 1f;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}
}
