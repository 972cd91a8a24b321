/*
 * Sets the sails of a boat model when init is called.
 */
using UnityEngine;

public class FlotteurEffect : MonoBehaviour {

	public GameObject kingFlotteur;
	public GameObject normalFlotteur;


	public void init (TeamLayerManager.Hostility team, BoatModel model)
	{
		// Friendly boats and all campaign boats get team sails. Other enemies get alliance colors
		// and picto when the opponent has an alliance or is a bot, and faction sails otherwise.
		if(team == TeamLayerManager.Hostility.Friendly || GameManager.instance.campaignMode)
		{
			model.setSails(team);
		}
		else if(CombatCreatorManager.instance.getAnAlliance || CombatCreatorManager.instance.isABot)
		{
			model.setEnemySailsByAlliance(CombatCreatorManager.instance.colorSails,CombatCreatorManager.instance.pictoIndex,true);
		}
		else
		{
			model.setEnemySailsByFaction(CombatCreatorManager.instance.factionOpponent,true);
		}
	}
}
