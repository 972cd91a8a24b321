/*
 * Passes a level click to the LevelCollider on the parent, which must have one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClickOnLevel : MonoBehaviour
{
	public Text levelText;
	public GameObject levelParticle;
	public List<CampaignFriendObject> friendPicto;

	public void click()
	{
		transform.parent.GetComponent<LevelCollider>().levelClicked();
	}
}
