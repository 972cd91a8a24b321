// Stand-in for NGUI's tweens TweenPosition and TweenScale (NGUI is not here): like the iTween
// stand-in, a tween sets its end value at once when it starts, so nothing waits on an animation.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	void Start() {
		transform.localPosition = to;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	void Start() {
		transform.localScale = to;
	}
}
