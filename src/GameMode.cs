using System.Linq;
using UnityEngine;

/// <summary>
/// The rules that end a battle, by mode. ATTACK, REWARD and PREBUILD: the player wins once every
/// enemy wave is sunk. DEFENSE: the same, but the player loses if the building to defend ("abuilding")
/// sinks. VIP: the player wins when the escorted VIP ("avip") reaches its last waypoint and loses if
/// it sinks. In every mode the player loses when no boat of the player's side is left in the fight.
/// The battle's modes sit on the battle's objects (BattleBoatsManager.allModes).
/// </summary>
public class GameMode : MonoBehaviour
{
	public enum MODE { ATTACK, DEFENSE, REWARD, PREBUILD, VIP }

	public MODE mode;

	/// <summary>
	/// Called when a boat sinks and when the VIP arrives. A wave sunk brings the next one in.
	/// </summary>
	public virtual void checkGameOver()
	{
		BattleBoatsManager battle = BattleBoatsManager.instance;
		if (battle.invokeGameOverDone)
			return;

		if (BoatStatistic.isTeamDestroyed(TeamLayerManager.Hostility.Friendly) || protectedUnitSunk()) {
			battle.gameOver(false);
			return;
		}

		if (mode == MODE.VIP) {
			IAVIPBehavior vip = FindObjectsOfType<IAVIPBehavior>().FirstOrDefault();
			if (vip != null && vip.arrivedToFinalDestination)
				battle.gameOver(true);
			return;
		}

		if (BoatStatistic.isTeamDestroyed(TeamLayerManager.Hostility.Enemy) && !battle.revealNextWave())
			battle.gameOver(true);
	}

	private bool protectedUnitSunk()
	{
		string id = mode == MODE.DEFENSE ? "abuilding" : mode == MODE.VIP ? "avip" : null;
		if (id == null)
			return false;
		BoatStatistic unit = BoatStatistic.getBoatByID(id);
		return unit != null && unit.isDead;
	}
}
