// Stand-in for NGUI's UISlider (NGUI is not here): its value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public int numberOfSteps;
	public Transform foreground;
	float current;

	public float sliderValue {
		get { return current; }
		set { current = Mathf.Clamp01(value); }
	}
}
