/*
 * Passes a click to the RandomLevelCollider on the parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickOnRandomLevel : MonoBehaviour
{
	public Sprite[] difficultySprites;
	public Image imageToSwitch;

	public void click()
	{
		transform.parent.GetComponent<RandomLevelCollider>().clickOnLevel();
	}
}
