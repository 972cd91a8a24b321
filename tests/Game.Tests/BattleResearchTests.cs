/*
 * Seeds the "Researches" rows and the player's island in the shared database, loads the game, then
 * runs campaign, prebuild and PvP battles to check that research levels change what happens in
 * combat. Every test builds a level and a grid, enters the battle through GoToCampaign or the
 * opponent screen, and stops the boats with Still. It then hits a boat, waits for a shot or casts
 * spells, and checks health, buffs or weapon state. All tests share the seeded rows and the Fleet
 * built by the constructor.
 */
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

// The researches in a battle: their effects, read from the "Researches" reference rows when the
// game starts, and each side's research levels (a campaign level's, or a PvP rival's).
public class BattleResearchTests : Scene
{
	readonly Fleet fleet;

	/// <summary>
	/// The rows and the island are put before Scenes.Game runs, so they are already in the database
	/// when the game starts.
	/// </summary>
	public BattleResearchTests() {
		SeedGame();
		// Chances at levels 1, 2 and 3; the player holds reload and fragmentation at level 2.
		Row("reload", "chanceReload", 0f, 100f);
		Row("fragmentation", "chanceFragmentation", 0f, 100f);
		Row("deflect", "chanceDeflect", 0f, 0f, 100f);
		Row("whalebars", "spellCount", 2f);
		// The rows above give level 2 the second entry, 100, so every reload and fragmentation
		// roll of the player's boats succeeds.
		PlayerIO.SharedBigDB.Put("Islands", "player1", new DatabaseObject().Set("researches", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "reload").Set("researchLevel", 2))
			.Add(new DatabaseObject().Set("id", "fragmentation").Set("researchLevel", 2))));
		Scenes.Game();
		EngineLoop.Frames(12);
		fleet = new Fleet();
	}

	/// <summary>
	/// Each value becomes one array entry, and entry i is level i+1. For example, deflect's 0, 0,
	/// 100 is 100 only at level 3, and whalebars' single 2 is its level-1 spellCount.
	/// </summary>
	static void Row(string id, string variable, params float[] values) {
		var levels = new DatabaseArray();
		foreach (float value in values) {
			levels.Add(value);
		}
		PlayerIO.SharedBigDB.Put("Researches", id, new DatabaseObject().Set("id", id).Set("type", "research")
			.Set("variables", new DatabaseObject().Set(variable, levels)));
	}

	[Fact]
	public void ThePlayersSniperReloadsAndHisLaserFragmentsAtTheirLevelsChance() {
		GameObject sniperGun = Fleet.Gun<WeaponSniper>("SniperGun", 10f, 2f, 80f, fleet.shell);
		// The sniper's reload is seen only through this buff: after the sink, the test looks for a
		// BuffWind in the sniper's activeBuffs.
		sniperGun.GetComponent<WeaponSniper>().buffReload = Fleet.Buff<BuffWind>("Wind", 20, 1f);
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.sniper, sniperGun, 100f));
		GameObject beam = EngineLoop.Prefab("Laser");
		beam.AddComponent<ProjectileLaser>();
		beam.AddComponent<Rigidbody>().useGravity = false;
		GameObject laserGun = Fleet.Gun<WeaponLaser>("LaserGun", 50f, 1f, 60f, beam);
		laserGun.GetComponent<WeaponLaser>().effectOnShoot = EngineLoop.Prefab("Flash");
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.lazer, laserGun, 100f));
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 60, -20), Fleet.Enemy("e2", "gunner", -60, 20));
		fleet.Grid(("s1", 3, Ship.ShipType.sniper), ("l1", 5, Ship.ShipType.lazer));
		fleet.GoToCampaign(1);
		fleet.Still();
		// The enemy weapons are turned off, so only the player's boats fire while frames run.
		foreach (ShipData enemy in BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true)) {
			enemy.GetComponent<BoatUnit>().getWeapon().enabled = false;
		}

		// The laser's first shot fragments.
		ProjectileLaser laser = null;
		// This waits at most 100 frames for the first laser projectile. If none appears, laser
		// stays null and the assertion below throws.
		for (int i = 0; i < 100 && laser == null; i++) {
			EngineLoop.Frame();
			laser = Object.FindObjectOfType<ProjectileLaser>();
		}
		Assert.True(laser.isTargeting);
		// An enemy sunk: the sniper reloads, under its wind buff.
		BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Last().GetComponent<BoatUnit>().combatComponent.health = 0f;
		EngineLoop.Frames(2);
		Assert.Contains(fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.sniper).activeBuffs, b => b is BuffWind);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheEnemyHasTheCampaignLevelsResearchLevel() {
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 0));
		fleet.Grid(("h0", 4));
		fleet.GoToCampaign(1);
		fleet.Still();
		// Research level 3: the enemy's deflect (100% at level 3) turns a hit into a dodge.
		CombatComponent enemy = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner);
		// Hit takes the target first and the attacker second. A 30 hit that lands leaves 70 of
		// 100, so 100 means it was deflected.
		fleet.Hit(enemy, fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero), 30f);
		Assert.Equal(100f, enemy.health);

		// Research level 0: no research, the hit lands.
		CombatCreatorManager.instance.campainLevels[0].researchLevel = 0;
		fleet.GoToCampaign(1);
		fleet.Still();
		enemy = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner);
		fleet.Hit(enemy, fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero), 30f);
		Assert.Equal(70f, enemy.health);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void InAPrebuildLevelThePlayersSideHasTheLevelsResearchLevel() {
		fleet.Level(1, "PREBUILD", Fleet.Enemy("e1", "gunner", 0, 0));
		fleet.Grid(("h0", 4), ("g1", 3));
		// Levels 1 to 9 are at the mode's first research level.
		fleet.GoToCampaign(1, () => ((PrebuildGameMode)BattleBoatsManager.instance.allModes.Find(m => m.mode == GameMode.MODE.PREBUILD)).playerResearchLevel[0] = 3);
		fleet.Still();
		// The player never learned deflect: at the level's research level 3 it turns a hit into a dodge.
		CombatComponent gunner = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.gunner);
		fleet.Hit(gunner, fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner), 30f);
		Assert.Equal(100f, gunner.health);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheRivalsBoatsHaveHisResearchLevels() {
		// Rival u2 has a name, an island with deflect at level 3, and a hero at position 4 and a
		// gunner at position 2.
		PlayerIO.SharedBigDB.Put("Users", "u2", new DatabaseObject().Set("userDisplayName", "rival"));
		PlayerIO.SharedBigDB.Put("Islands", "u2", new DatabaseObject().Set("researches", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "deflect").Set("researchLevel", 3))));
		PlayerIO.SharedBigDB.Put("Boats", "u2", new DatabaseObject().Set("ships", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "k2").Set("type", "hero").Set("level", 1).Set("position", 4))
			.Add(new DatabaseObject().Set("id", "r1").Set("type", "gunner").Set("level", 1).Set("position", 2))));
		CombatCreatorManager.instance.standardBadHero = fleet.boats[Ship.ShipType.hero];
		fleet.Grid(("h0", 4));
		// The frames after opening the opponent screen and after launch let each step finish
		// before the next one runs.
		GameManager.instance.goToSelectOpponent("u2");
		EngineLoop.Frames(6);
		Object.FindObjectOfType<SelectOpponentUI>().launch();
		EngineLoop.Frames(6);
		fleet.Still();
		// His deflect at level 3 turns a hit into a dodge.
		CombatComponent rival = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner);
		fleet.Hit(rival, fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero), 30f);
		Assert.Equal(100f, rival.health);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AKingWhoLearnedWhalebarsArmsHisOverpoweredShotAfterTwoCasts() {
		// The player learned whalebars.
		Player.instance.getResearch("whalebars").researchLevel = 1;
		// The default hero prefab is replaced by one carrying KingGun, which has an overpowered
		// prepare effect.
		BoatsManager.instance.gameBoats.Remove(fleet.boats[Ship.ShipType.hero]);
		GameObject kingGun = Fleet.Gun<WeaponHero>("KingGun", 20f, 1f, 45f, fleet.shell);
		kingGun.GetComponent<WeaponHero>().overPoweredPrepareEffect = EngineLoop.Prefab("Prepare");
		kingGun.GetComponent<WeaponHero>().overPoweredPrepareEffect.AddComponent<FollowCombatComponent>();
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.hero, kingGun, 300f));
		// The enemy stays out of the king's range: no shot spends the armed one.
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 400));
		fleet.Grid(("h0", 4));
		Player.instance.hero = new Hero(Player.instance.ships[0], "0,6", "1,1");
		// Both spells are set up in the callback, while the battle is being entered.
		fleet.GoToCampaign(1, () => {
			BattleCastTests.Spell(SpellManager.SpellName.berserk, 40f, 25f, EffectSpell.Side.OwnBoats, Fleet.Buff<BuffBerserk>("Berserk", 101, 8f));
			BattleCastTests.Spell(SpellManager.SpellName.doteffect, 30f, 15f, EffectSpell.Side.EnemiesInRange, Fleet.Buff<BuffDotEffect>("Dot", 104, 6f));
		});
		fleet.Still();
		WeaponHero gun = (WeaponHero)fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero).boatUnit.getWeapon();
		// With whalebars' spellCount of 2 from its row, the first cast leaves the shot unarmed and
		// the second arms it.
		BattleCastTests.Cast(SpellManager.SpellName.berserk);
		Assert.False(gun.nextShootIsOverpowered);
		BattleCastTests.Cast(SpellManager.SpellName.doteffect);
		Assert.True(gun.nextShootIsOverpowered);
		Assert.Empty(Debug.errors);
	}
}
