using UnityEngine;

/// <summary>
/// The team of one boat, and the physics layers that follow from it. The project's layer table
/// makes a team's projectiles and weapon ranges meet the opponent's boats only:
/// FriendlyProjectile and FriendlyWeaponRange meet EnemyBoat; EnemyProjectile and EnemyWeaponRange
/// meet FriendlyBoat; the heal projectile layers meet their own team's boats.
/// </summary>
public class TeamLayerManager : MonoBehaviour
{
	// Friendly is the player's side, team 0. TeamFoe is another name of Enemy.
	public enum Hostility { Friendly, Enemy, TeamFoe = Enemy }

	public Hostility team;

	/// <summary>
	/// Layer of this team's hit colliders (the CombatComponent's "CombatCollider").
	/// </summary>
	public string getCombatBoatLayer()
	{
		return getCombatBoatLayerOfTeam(team);
	}

	/// <summary>
	/// Layer of this team's weapon range spheres, which see the opponent's boats.
	/// </summary>
	public string getWeaponRangeLayer()
	{
		return team == Hostility.Friendly ? "FriendlyWeaponRange" : "EnemyWeaponRange";
	}

	/// <summary>
	/// Layer number for this team's projectiles. They hit the opponent's boats, or with
	/// towardOwnTeam (heal shots) the team's own boats.
	/// </summary>
	public int getProjectileLayer(bool towardOwnTeam)
	{
		return getProjectileLayerOfTeam(team, towardOwnTeam);
	}

	public static int getProjectileLayerOfTeam(Hostility team, bool towardOwnTeam)
	{
		string layer;
		if (team == Hostility.Friendly)
			layer = towardOwnTeam ? "FriendlyHealProjectile" : "FriendlyProjectile";
		else
			layer = towardOwnTeam ? "EnemyHealProjectile" : "EnemyProjectile";
		return LayerMask.NameToLayer(layer);
	}

	/// <summary>
	/// Layer of the opponent's hit colliders: what this team's weapons and bombs look for.
	/// </summary>
	public string getEnemiesCombatBoatLayer()
	{
		return getEnemiesCombatBoatLayerToThis(team);
	}

	public string getCombatBoatEnemyLayer()
	{
		return getEnemiesCombatBoatLayer();
	}

	public Hostility getOpponentToTeam()
	{
		return getOpponentToThisTeam(team);
	}

	public static Hostility getOpponentToThisTeam(Hostility team)
	{
		return team == Hostility.Friendly ? Hostility.Enemy : Hostility.Friendly;
	}

	public static string getCombatBoatLayerOfTeam(Hostility team)
	{
		return team == Hostility.Friendly ? "FriendlyBoat" : "EnemyBoat";
	}

	/// <summary>
	/// Layer of the hit colliders of team's opponent.
	/// </summary>
	public static string getEnemiesCombatBoatLayerToThis(Hostility team)
	{
		return getCombatBoatLayerOfTeam(getOpponentToThisTeam(team));
	}
}
