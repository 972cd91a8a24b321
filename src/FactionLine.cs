using UnityEngine;

/// <summary>
/// One faction to choose in FactionPopup: its logo and name; a click selects it.
/// </summary>
public class FactionLine : MonoBehaviour
{
	public FactionPopup master;
	public int faction;

	public UISprite logo;
	public UILabel title;
	public UIWidget background;
	public Color defaultColor = Color.white;

	public void init(FactionPopup master, int factionId)
	{
		this.master = master;
		faction = factionId;
		logo.spriteName = FactionManager.instance.getFactionLogoName(factionId);
		title.text = GameLocalization.instance.Get("Faction_" + factionId + "_Title");
		title.color = FactionManager.instance.getFactionColor(factionId);
		background.color = defaultColor;
	}

	public void select()
	{
		master.selectFaction(this);
	}
}
