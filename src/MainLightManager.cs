using System.Collections;
using UnityEngine;

/// <summary>
/// The battle's main light: its colour, which flashes for the spells and the bosses' attacks, then
/// comes back to baseColor.
/// </summary>
public class MainLightManager : MonoBehaviour
{
	public static MainLightManager instance;

	public Color baseColor = Color.white;
	public float flashTime = 0.5f;
	[HideInInspector]
	public Color color;

	void Awake()
	{
		if (instance == null)
			instance = this;
		color = baseColor;
	}

	public void clignChangeColor(Color flash)
	{
		StopAllCoroutines();
		StartCoroutine(flashRoutine(flash, flashTime));
	}

	public void clignLightBlack()
	{
		clignChangeColor(Color.black);
	}

	/// <summary>
	/// Turns to the colour and back over time seconds.
	/// </summary>
	public void clignChangeColorSmooth(Color flash, float time)
	{
		StopAllCoroutines();
		StartCoroutine(smoothRoutine(flash, time));
	}

	IEnumerator flashRoutine(Color flash, float time)
	{
		color = flash;
		yield return new WaitForSeconds(time);
		color = baseColor;
	}

	IEnumerator smoothRoutine(Color flash, float time)
	{
		float spent = 0f;
		while (spent < time) {
			spent += Time.deltaTime;
			// Up to the colour in the first half, back in the second.
			float t = spent / time;
			color = Color.Lerp(baseColor, flash, t < 0.5f ? t * 2f : (1f - t) * 2f);
			yield return null;
		}
		color = baseColor;
	}
}
