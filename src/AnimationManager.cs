using UnityEngine;

/// <summary>
/// Plays the clips of a model's Animation by name.
/// </summary>
public class AnimationManager : MonoBehaviour
{
	// The model's Animation; the first one in this object's children when not set.
	public Animation anim;

	void Awake()
	{
		if (anim == null)
			anim = GetComponentInChildren<Animation>();
	}

	/// <summary>
	/// Plays the clip once.
	/// </summary>
	public void playOnce(string clip)
	{
		anim.wrapMode = WrapMode.Once;
		anim.Play(clip);
	}

	/// <summary>
	/// Plays the clip once from its start, even if it is playing.
	/// </summary>
	public void playOnceEnforce(string clip)
	{
		anim.wrapMode = WrapMode.Once;
		anim.Play(clip);
	}

	/// <summary>
	/// Plays the clip over and over until another clip is asked for.
	/// </summary>
	public void playLoop(string clip)
	{
		anim.wrapMode = WrapMode.Loop;
		anim.Play(clip);
	}
}
