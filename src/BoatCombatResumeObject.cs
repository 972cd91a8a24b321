using UnityEngine;

/// <summary>
/// One boat of the army in a combat report (CombatResumePopup): its picture and level, crossed out
/// when it was lost. ship and alive are set before its Start.
/// </summary>
public class BoatCombatResumeObject : MonoBehaviour
{
	public Ship ship;
	public bool alive = true;

	public UISprite icon;
	public UILabel level;
	public GameObject lostCross;

	void Start()
	{
		icon.spriteName = ship.type.ToString();
		level.text = ship.level.ToString();
		lostCross.SetActive(!alive);
	}
}
