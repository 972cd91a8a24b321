using UnityEngine;

/// <summary>
/// Slides a popup in and out sideways, as the player steps through a list of popups: the popup
/// leaving swipes out (and is gone once its swipe is over), the one coming comes in from the side
/// it was asked from (fromLeft or fromRight, set before its Start). The slides are Animator
/// triggers of the same names.
/// </summary>
public class UIAnimationController : MonoBehaviour
{
	public bool fromLeft;
	public bool fromRight;
	// How long a swipe out lasts.
	public float swipeTime = 0.5f;

	void Start()
	{
		if (fromLeft) {
			trigger("fromLeft");
		} else if (fromRight) {
			trigger("fromRight");
		}
	}

	public void swipeLeft()
	{
		trigger("swipeLeft");
		Destroy(gameObject, swipeTime);
	}

	public void swipeRight()
	{
		trigger("swipeRight");
		Destroy(gameObject, swipeTime);
	}

	void trigger(string name)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null) {
			animator.SetTrigger(name);
		}
	}
}
