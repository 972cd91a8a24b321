using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animations of a success banner: the full one for the first banner of a queue, the short one for
/// those that follow, and the short close, after which closeFinished is set. Opening a banner plays
/// its "success" sound.
/// </summary>
public class SuccessPopupPanelAnim : MonoBehaviour
{
	public string fullAnimName = "SuccessFull";
	public string simpleAnimName = "SuccessSimple";
	public string closeSimpleAnimName = "SuccessSimpleClose";
	public float closeDuration = 0.5f;

	public List<GameObject> sound = new List<GameObject>();

	public bool closeFinished;

	private Animation anim;

	void Awake()
	{
		anim = GetComponent<Animation>();
	}

	public void doFullAnim()
	{
		closeFinished = false;
		anim.Play(fullAnimName);
		playSuccessSound();
	}

	public void doSimpleAnim()
	{
		closeFinished = false;
		anim.Play(simpleAnimName);
		playSuccessSound();
	}

	public void closeSimpleAnim()
	{
		closeFinished = false;
		anim.Play(closeSimpleAnimName);
		StartCoroutine(waitCloseEnd());
	}

	private IEnumerator waitCloseEnd()
	{
		yield return new WaitForSeconds(closeDuration);
		closeFinished = true;
	}

	private void playSuccessSound()
	{
		Instantiate(sound.Find(c => c.name == "success"));
	}
}
