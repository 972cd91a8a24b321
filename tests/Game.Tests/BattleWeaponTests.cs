/*
 * Runs whole battles in a test scene to check how each kind of weapon picks its targets, fires and
 * deals damage. Each test builds its weapon and projectile prefabs with the Fleet helpers and adds
 * the boats that carry them to BoatsManager's game boats. It then lays out a level and a friendly
 * grid and enters the campaign. EngineLoop moves time on by frames or seconds. The results are
 * read from boat health, from the projectiles still alive and from TestCombatLogger's actions.
 * Every test ends by checking that Debug logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerIO = PlayerIOClient.PlayerIO;
using UnityEngine;
using Xunit;

// The weapons' fire loops in a battle: mounting, targets from the range trigger, shots and their
// damage, the research rolls and the bosses' special fire.
public class BattleWeaponTests : Scene
{
	/// <summary>
	/// Set in the constructor. xUnit makes a new instance of the class for each test, so no fleet
	/// state carries over from one test to the next.
	/// </summary>
	readonly Fleet fleet;

	/// <summary>
	/// The game is started before the Fleet is built, so each test starts from a freshly started
	/// game.
	/// </summary>
	public BattleWeaponTests() {
		StartGame();
		fleet = new Fleet();
	}

	static T WeaponOf<T>(CombatComponent boat) where T : Weapon {
		// The cast throws if the boat carries a different weapon type, so a wrong ship type fails
		// the test at once.
		return (T)boat.boatUnit.getWeapon();
	}

	[Fact]
	public void AWeaponMountsOnItsTeamsLayersFiresAtBoatsInRangeAndObstaclesStopShots() {
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, -30));
		fleet.Grid(("h0", 4), ("g1", 3));
		fleet.GoToCampaign(1);
		fleet.Still();
		CombatComponent gunner = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.gunner);
		CombatComponent enemy = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner);
		WeaponCanon gun = WeaponOf<WeaponCanon>(gunner);
		Assert.Equal(("FriendlyWeaponRange", "FriendlyProjectile"), (LayerMask.LayerToName(gun.gameObject.layer), LayerMask.LayerToName(gun.projectileLayer)));
		Assert.Equal(new[] { enemy }, gun.targets);
		CombatComponent king = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero);
		// Regeneration is turned off so that the health totals checked below change only through
		// shots.
		king.isAllowedToRegen = false;
		Assert.Equal(king, WeaponOf<WeaponCanon>(enemy).getTarget(Weapon.TargetMode.King));
		Assert.Equal(gunner, WeaponOf<WeaponCanon>(enemy).getTarget(Weapon.TargetMode.Nearest));

		// One shot a second after the weapons are mounted, dps 10: 10 a shot; the king's 20; the enemy
		// fires back at the boat its AI picked.
		EngineLoop.Seconds(1.8f);
		// The enemy starts at 100: the gunner's shot takes 10 and the king's takes 20, which
		// leaves 70.
		Assert.Equal(100f - 10f - 20f, enemy.health, 1);
		// The two friendly boats start with 400 between them. Only one enemy shot of 10 has
		// landed, so they hold 390 whichever of the two it hit.
		Assert.Equal(400f - 10f, gunner.health + king.health, 1);

		// An ordered target comes first.
		enemy.boatUnit.agentManager.orderBoatTarget(king, true);
		Assert.Equal(king, WeaponOf<WeaponCanon>(enemy).getTarget(Weapon.TargetMode.Nearest));
		// The order is set back to the gunner so that the rest of the test runs against the usual
		// target.
		enemy.boatUnit.agentManager.orderBoatTarget(gunner, true);

		// A rock between the fleets stops the shots of both sides.
		GameObject rock = new GameObject("Rock");
		rock.transform.position = new Vector3(0f, 0f, -45f);
		var wall = rock.AddComponent<BoxCollider>();
		// The box is 300 wide and only 2 deep, a thin trigger wall across the line of fire.
		wall.size = new Vector3(300f, 20f, 2f);
		wall.isTrigger = true;
		rock.AddComponent<DestroyProjectiles>();
		// Half a second passes before the health is recorded, so any shot already past the wall
		// can land first.
		EngineLoop.Seconds(0.5f);
		float health = enemy.health;
		EngineLoop.Seconds(3f);
		// Neither side's health moves in the next 3 s, and the friendly total stays at the 390
		// measured before the rock.
		Assert.Equal((health, 390f), (enemy.health, gunner.health + king.health));

		// A shot's damage: dps x cooldown, raised by the attack bonus, shared by the shot's
		// projectiles; a critical roll multiplies it, a miss roll makes it a dead shot; attack speed
		// shortens the cooldown.
		Projectile shot = ((GameObject)Object.Instantiate(fleet.shell)).GetComponent<Projectile>();
		gunner.bonusAtkPercent = 50f;
		gunner.criticalHit = 100f;
		// Both rolls are set to 100 percent, so the critical and the miss come out the same every
		// run.
		gunner.missPercent = 100f;
		gun.applyDps(shot);
		gun.applyMissChance(shot);
		// Dps 10 over a one-second cooldown gives 10, and the 50% bonus makes it 15. The asserted
		// 45 is therefore three times that after the critical.
		Assert.Equal((45f, true, true), (shot.damage, shot.isCriticalHit, shot.isDeadProjectile));
		gunner.bonusAtkSpeedPercent = 25f;
		// The speed bonus divides the cooldown: 1 / 1.25 = 0.8, not 1 x 0.75 = 0.75.
		Assert.Equal(0.8f, gun.getCooldown(), 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ARocketSalvoSharesItsShotAndASniperReloadsWhenAnEnemySinks() {
		GameObject rocket = EngineLoop.Prefab("Rocket");
		rocket.AddComponent<ProjectileRocket>().startVelocity = 20f;
		rocket.AddComponent<SphereCollider>().isTrigger = true;
		rocket.AddComponent<Rigidbody>().useGravity = false;
		GameObject launcher = Fleet.Gun<WeaponRocket>("RocketLauncher", 60f, 1f, 60f, rocket);
		launcher.GetComponent<WeaponRocket>().projsPerShot = 3;
		// The random share of the cooldown is zeroed, so salvos come at a steady one-second pace.
		launcher.GetComponent<WeaponRocket>().percentCooldownRandom = 0f;
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.rocketer, launcher, 100f));

		GameObject sniperGun = Fleet.Gun<WeaponSniper>("SniperGun", 10f, 2f, 80f, fleet.shell);
		sniperGun.GetComponent<WeaponSniper>().percentCooldownRandom = 0f;
		sniperGun.GetComponent<WeaponSniper>().buffReload = Fleet.Buff<BuffWind>("Wind", 20, 1f, b => b.speedPercent = 50f);
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.sniper, sniperGun, 100f));
		// The reload chance is set to 100, so the roll after a sinking always succeeds.
		fleet.Research(TeamLayerManager.Hostility.Friendly, "reload", "chanceReload", 100f);
		// The bonus is added to the research just created, which is the last one in the list.
		ResearchesEffectManager.instance.researchEffects.Last().variables.Add(new ResearchesEffectManager.ResearchVariable { name = "AtkBonusPercent", values = new[] { 50f } });

		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, -10), Fleet.Enemy("e2", "gunner", 60, 0));
		fleet.Grid(("r1", 3, Ship.ShipType.rocketer), ("s1", 1, Ship.ShipType.sniper));
		fleet.GoToCampaign(1);
		fleet.Still();
		List<CombatComponent> enemies = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Select(s => s.GetComponent<BoatUnit>().combatComponent).ToList();
		foreach (CombatComponent enemy in enemies) {
			// The enemies' cannons are switched off, so only the friendly weapons fire and the
			// health figures stay predictable.
			WeaponOf<WeaponCanon>(enemy).enabled = false;
		}
		// e1 gets 1000 health so it outlives 4 s of salvos and keeps logging rocket hits.
		enemies[0].maxHealth = enemies[0].health = 1000f;

		// Three rockets a salvo, each a third of the shot (60 x 1 / 3).
		EngineLoop.Seconds(4f);
		List<TestCombatLogger.CombatAction> rockets = TestCombatLogger.instance.actions.Where(a => a.projectile == "Rocket(Clone)" && a.text == "deals damage").ToList();
		// At least one full salvo of three is expected within the 4 s.
		Assert.True(rockets.Count >= 3);
		// Each hit is 60 x 1 / 3 = 20.
		Assert.All(rockets, a => Assert.Equal(20f, a.amount, 2));

		// An enemy sunk: the sniper's reload roll readies its next shot (20), with 50% more damage,
		// under a wind buff.
		enemies[1].health = 0f;
		// Two frames let the sinking be processed and the reload roll apply its buff.
		EngineLoop.Frames(2);
		CombatComponent sniper = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.sniper);
		Assert.Contains(sniper.activeBuffs, b => b is BuffWind);
		EngineLoop.Seconds(2f);
		// The sniper's shot is 10 dps x 2 s = 20, and the 50% research bonus raises it to 30.
		Assert.Contains(TestCombatLogger.instance.actions, a => a.launcher == "sniper (Friendly)" && a.text == "deals damage" && Mathf.Abs(a.amount - 30f) < 0.01f);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AKamikazeBlastsThenReloadsAndALaserBouncesToTheNextBoat() {
		GameObject blast = EngineLoop.Prefab("Blast");
		blast.AddComponent<ProjectileKamikaze>().piercing = true;
		blast.AddComponent<SphereCollider>().isTrigger = true;
		GameObject bomb = Fleet.Gun<WeaponKamikaze>("Bomb", 40f, 1f, 25f, blast);
		WeaponKamikaze kamikaze = bomb.GetComponent<WeaponKamikaze>();
		kamikaze.range = 30f;
		kamikaze.timeBeforeExplosion = 0.2f;
		kamikaze.maxTimeReload = 2f;
		kamikaze.effectOnShoot = EngineLoop.Prefab("Boom");
		GameObject boat = fleet.Boat(Ship.ShipType.kamikaze, bomb, 100f);
		GameObject hull = boat.GetComponent<BoatUnit>().model.transform.GetChild(0).gameObject;
		// The hull is given the child objects Model/shipkamikaze_voiles and Light before the boat
		// is added to the game boats.
		Fleet.Child(Fleet.Child(hull, "Model"), "shipkamikaze_voiles");
		Fleet.Child(hull, "Light");
		BoatsManager.instance.gameBoats.Add(boat);

		GameObject beam = EngineLoop.Prefab("Laser");
		ProjectileLaser laser = beam.AddComponent<ProjectileLaser>();
		laser.isBouncing = laser.piercing = true;
		beam.AddComponent<SphereCollider>().isTrigger = true;
		beam.AddComponent<Rigidbody>().useGravity = false;
		GameObject laserGun = Fleet.Gun<WeaponLaser>("LaserGun", 50f, 1f, 60f, beam);
		// The laser may bounce to at most 2 targets.
		laserGun.GetComponent<WeaponLaser>().limitCibleBounced = 2;
		laserGun.GetComponent<WeaponLaser>().effectOnShoot = EngineLoop.Prefab("Flash");
		BoatsManager.instance.gameBoats.Add(fleet.Boat(Ship.ShipType.lazer, laserGun, 100f));

		// The kamikaze at x 0 and the laser at x 60 (z -60); e1 near both, e2 in the laser's range.
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 15, -45), Fleet.Enemy("e2", "gunner", 60, -30));
		fleet.Grid(("k1", 3, Ship.ShipType.kamikaze), ("l1", 5, Ship.ShipType.lazer));
		fleet.GoToCampaign(1);
		fleet.Still();
		List<CombatComponent> enemies = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Select(s => s.GetComponent<BoatUnit>().combatComponent).ToList();
		foreach (CombatComponent enemy in enemies) {
			WeaponOf<WeaponCanon>(enemy).enabled = false;
		}
		CombatComponent kamikazeBoat = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.kamikaze);
		AgentManagerIA kamikazeAgent = (AgentManagerIA)kamikazeBoat.boatUnit.agentManager;

		// The laser hits its nearest target, e2, for 50 and bounces on to e1; the kamikaze blows up
		// 0.2 s after e1 comes in range, its blast (40) growing over e1; then it reloads for 2 s.
		EngineLoop.Seconds(2f);
		// Health is rounded to hide float drift. e1 takes 50 from the laser bounce and 40 from the
		// blast, leaving 100 - 90 = 10. e2 takes only the laser's 50, leaving 50.
		Assert.Equal((10f, 50f), ((float)System.Math.Round(enemies[0].health), (float)System.Math.Round(enemies[1].health)));
		// The laser is switched off so that no later shot changes the health values above.
		WeaponOf<WeaponLaser>(fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.lazer)).enabled = false;
		Assert.True(kamikazeAgent.disableAutoOrder && kamikazeBoat.boatUnit.getLifebar().reloadPanel.activeSelf);
		// By now the 2 s reload is over, so the agent gives its own orders again.
		EngineLoop.Seconds(1.5f);
		Assert.False(kamikazeAgent.disableAutoOrder);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void DannyFiresABarrageOfTenShellsEachTimeAFifthOfItsHealthIsLost() {
		GameObject mortar = Fleet.Shot("Mortar");
		mortar.GetComponent<Rigidbody>().useGravity = true;
		GameObject angry = Fleet.Shot("Angry");
		angry.GetComponent<Rigidbody>().useGravity = true;
		GameObject gun = Fleet.Gun<WeaponDanny>("DannyMortar", 10f, 2f, 120f, mortar);
		gun.GetComponent<WeaponDanny>().projectileAngry = angry;
		GameObject warning = Fleet.Child(gun, "Warning");
		warning.SetActive(false);
		GameObject boss = fleet.Boat(Ship.ShipType.hero, gun, 1000f);
		boss.GetComponent<BoatUnit>().combatComponent.gameObject.AddComponent<IASpellOpponent>();
		// The boss is placed in BossContener's bossHeros before the level is built around it.
		BossContener.instance.bossHeros = new[] { boss };
		fleet.Level(1, "ATTACK", Fleet.Enemy("boss1", "hero", 0, 40));
		fleet.Grid(("h0", 4), ("g1", 3));
		fleet.GoToCampaign(1);
		fleet.Still();
		CombatComponent danny = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.hero);
		Transform dannyWarning = danny.boatUnit.getWeapon().transform.Find("Warning");

		// Danny has 1000 health, so a fifth is 200. Dropping to 750 loses 250 and crosses the
		// threshold at 800 once, which calls for one barrage.
		danny.health = 750f;
		// Frames are stepped until the Warning child turns on, for at most 150 frames. The assert
		// after the loop catches the case where it never turns on.
		for (int i = 0; i < 150 && !dannyWarning.gameObject.activeSelf; i++) {
			EngineLoop.Frame();
		}
		Assert.True(dannyWarning.gameObject.activeSelf);
		EngineLoop.Seconds(5.5f);
		// Ten Angry shells are still alive in the scene after 5.5 s, which is one barrage. The
		// Warning is off again by then.
		Assert.Equal(10, Object.FindObjectsOfType<Projectile>().Count(p => p.name == "Angry(Clone)"));
		Assert.False(dannyWarning.gameObject.activeSelf);
		Assert.Empty(Debug.errors);
	}

	static GameObject Lob(string name) {
		GameObject shot = Fleet.Shot(name);
		// Gravity gives the shot a lobbed path, as used by the ice cannon and the mortar below.
		shot.GetComponent<Rigidbody>().useGravity = true;
		return shot;
	}

	[Fact]
	public void TheStandardWeaponsEachFireTheirShotsAtTheEnemyOrHealTheirSide() {
		// Flamer: a flame (ProjectileFlamerIndex) whose child flame is carried 20 ahead.
		GameObject flame = EngineLoop.Prefab("Flame");
		flame.AddComponent<ProjectileFlamerIndex>().lifeTime = 0.5f;
		GameObject fire = Fleet.Child(flame, "Fire");
		fire.AddComponent<ProjectileFlamer>().piercing = true;
		fire.AddComponent<SphereCollider>().isTrigger = true;
		fire.GetComponent<SphereCollider>().radius = 6f;
		fire.AddComponent<TweenPosition>().to = new Vector3(0f, 0f, 20f);
		// Machine gun: bullets with a renderer (their texture slice), a muzzle flash and a rattle.
		GameObject bullet = Fleet.Shot("Bullet");
		bullet.AddComponent<MeshRenderer>();
		GameObject machinegun = Fleet.Gun<WeaponMachinegun>("Machinegun", 20f, 0.1f, 40f, bullet);
		machinegun.GetComponent<WeaponMachinegun>().effectOnShoot = EngineLoop.Prefab("Flash");
		machinegun.GetComponent<WeaponMachinegun>().soundTrig = machinegun.AddComponent<SoundTrigger>();
		// The heal cannon takes no main projectile; it shoots its heal shots instead.
		GameObject healer = Fleet.Gun<WeaponHeal>("HealCannon", 10f, 1f, 60f, null);
		healer.GetComponent<WeaponHeal>().healProjectile = Fleet.Shot("HealShot", true);
		var weapons = new Dictionary<Ship.ShipType, GameObject> {
			{ Ship.ShipType.flamer, Fleet.Gun<WeaponFlamer>("Flamer", 10f, 1f, 30f, flame) },
			{ Ship.ShipType.iceCube, Fleet.Gun<WeaponIceCube>("IceCannon", 10f, 1f, 60f, Lob("Ice")) },
			{ Ship.ShipType.artillerie, Fleet.Gun<WeaponHero>("Mortar", 10f, 1f, 60f, Lob("Ball")) },
			{ Ship.ShipType.light, machinegun },
			{ Ship.ShipType.support, healer },
		};
		foreach (KeyValuePair<Ship.ShipType, GameObject> weapon in weapons) {
			BoatsManager.instance.gameBoats.Add(fleet.Boat(weapon.Key, weapon.Value, 100f));
		}
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", -15, -35), Fleet.Enemy("e2", "gunner", 45, -35));
		fleet.Grid(("f1", 2, Ship.ShipType.flamer), ("i1", 3, Ship.ShipType.iceCube), ("a1", 4, Ship.ShipType.artillerie), ("m1", 5, Ship.ShipType.light), ("s1", 1, Ship.ShipType.support));
		fleet.GoToCampaign(1);
		fleet.Still();
		foreach (ShipData enemy in BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true)) {
			// The enemies get 10000 health so that none of them sinks during the 4 s, and their
			// weapons are switched off so that they don't fire back.
			enemy.GetComponent<BoatUnit>().combatComponent.maxHealth = enemy.GetComponent<BoatUnit>().combatComponent.health = 10000f;
			enemy.GetComponent<BoatUnit>().getWeapon().enabled = false;
		}
		CombatComponent flamer = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.flamer);
		// The flamer is hurt, which makes it the one friendly boat the heal cannon has a reason to
		// aim at.
		flamer.health = 50f;

		EngineLoop.Seconds(4f);
		// "Fire" has no "(Clone)" because it is a child of the instantiated Flame, and only the
		// root of an instantiated object gets that suffix.
		foreach (string shot in new[] { "Fire", "Ice(Clone)", "Ball(Clone)", "Bullet(Clone)" }) {
			Assert.Contains(TestCombatLogger.instance.actions, a => a.projectile == shot && a.text == "deals damage");
		}
		// The heal cannon aims at its side's hurt boats only: three heals of 10.
		Assert.All(TestCombatLogger.instance.actions.Where(a => a.projectile == "HealShot(Clone)"), a => Assert.Equal("flamer (Friendly)", a.target));
		// The flamer goes from 50 to 80, which is three heals of 10.
		Assert.Equal(80f, flamer.health, 0);
		// The machine gun fires no faster than every 0.2 s, each bullet carrying twice the damage.
		Assert.All(TestCombatLogger.instance.actions.Where(a => a.projectile == "Bullet(Clone)"), a => Assert.Equal(4f, a.amount, 2));
		Assert.Empty(Debug.errors);
	}

	// A boss's weapon with its special attacks' prefabs, its "Warning" child, on a king's boat
	// with four muzzles and its spell AI, for the captain's slot of BossContener.
	GameObject Boss(CampaignLevelBuilder.CaptainType captain) {
		GameObject rocket = EngineLoop.Prefab("Rocket");
		rocket.AddComponent<ProjectileRocket>();
		rocket.AddComponent<SphereCollider>().isTrigger = true;
		rocket.AddComponent<Rigidbody>().useGravity = false;
		GameObject mine = EngineLoop.Prefab("Mine");
		mine.AddComponent<ProjectileMine>().lifeTime = 100f;
		mine.AddComponent<SphereCollider>().isTrigger = true;
		GameObject gun;
		// Each captain gets its own boss weapon type. Any captain other than KWAK and CRABY gets
		// the Pacontan weapon.
		if (captain == CampaignLevelBuilder.CaptainType.KWAK) {
			gun = Fleet.Gun<WeaponKwak>("KwakGun", 10f, 1f, 80f, rocket);
			WeaponKwak kwak = gun.GetComponent<WeaponKwak>();
			kwak.cdSpecialAttack = 2f;
			kwak.dpsAttackSpe = 5f;
			kwak.speAttackZone = EngineLoop.Prefab("Zone");
			kwak.speAttackProjectile = EngineLoop.Prefab("Seagull");
			kwak.speAttackProjectile.AddComponent<ProjectileSeagul>().impactRadius = 200f;
			kwak.speAttackProjectile.AddComponent<SphereCollider>().isTrigger = true;
		} else if (captain == CampaignLevelBuilder.CaptainType.CRABY) {
			gun = Fleet.Gun<WeaponCraby>("CrabyGun", 10f, 1f, 80f, rocket);
			WeaponCraby craby = gun.GetComponent<WeaponCraby>();
			craby.coolDownMines = 2f;
			craby.mineNumber = 3;
			craby.rangeMines = new Vector2(1f, 3f);
			craby.minesCraby = mine;
			craby.zoneCraby = EngineLoop.Prefab("Zone");
			craby.soundCraby = EngineLoop.Prefab("CrabySound");
			craby.coolDownSpecialAttack = 3f;
			craby.projectileTorpedoSpecial = Fleet.Shot("Torpedo");
			craby.specialProjVelocity = 60f;
			craby.projsPerShot = 3;
		} else {
			gun = Fleet.Gun<WeaponPacontan>("PacontanGun", 10f, 1f, 80f, fleet.shell);
			WeaponPacontan pacontan = gun.GetComponent<WeaponPacontan>();
			pacontan.cooldownAngryAttack = 3f;
			pacontan.timeWaitBeforeAttack = 0.5f;
			pacontan.angryProjectile = Fleet.Shot("Angry");
			pacontan.velocityAngryProjectile = 60f;
			// The long dot and heal-mine cooldowns keep those attacks from firing within the 14 s
			// of the test.
			pacontan.cooldownDotEffect = 100f;
			pacontan.cooldownHealMine = 100f;
			pacontan.pacontanLaugh = EngineLoop.Prefab("Laugh");
			pacontan.minesHeal = pacontan.minesBonus = mine;
		}
		// Each boss weapon starts with an inactive "Warning" child.
		Fleet.Child(gun, "Warning").SetActive(false);
		GameObject boss = fleet.Boat(Ship.ShipType.hero, gun, 2000f);
		boss.GetComponent<BoatUnit>().combatComponent.gameObject.AddComponent<IASpellOpponent>();
		Fleet.Child(boss.GetComponent<BoatUnit>().shootPosition, "Back");
		Fleet.Child(boss.GetComponent<BoatUnit>().shootPosition, "Front");
		return boss;
	}

	[Theory]
	[InlineData(CampaignLevelBuilder.CaptainType.KWAK, "Seagull(Clone)")]
	[InlineData(CampaignLevelBuilder.CaptainType.CRABY, "Torpedo(Clone)")]
	[InlineData(CampaignLevelBuilder.CaptainType.PACONTAN, "Angry(Clone)")]
	public void ABossFightsWithItsSpecialAttackOnItsOwnTimer(CampaignLevelBuilder.CaptainType captain, string special) {
		GameObject boss = Boss(captain);
		// The bossHeros array gets five slots, all holding this one boss.
		BossContener.instance.bossHeros = Enumerable.Repeat(boss, 5).ToArray();
		// Pacontan is fought at level 45 and the other captains at level 1.
		int level = captain == CampaignLevelBuilder.CaptainType.PACONTAN ? 45 : 1;
		fleet.Level(level, "ATTACK", Fleet.Enemy("boss" + (int)captain, "hero", 0, -20));
		fleet.Grid(("h0", 4), ("g1", 3));
		fleet.GoToCampaign(level);
		fleet.Still();
		foreach (ShipData mine in BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Friendly, true)) {
			// Friendly boats get 10000 health so that none of them sinks during the 14 s the boss
			// fires.
			mine.GetComponent<BoatUnit>().combatComponent.maxHealth = mine.GetComponent<BoatUnit>().combatComponent.health = 10000f;
		}

		// Craby's first special attack waits 5 s plus its cooldown, then winds up for 2 s.
		EngineLoop.Seconds(14f);
		// The boss's normal fire is logged: rockets from the Kwak and Craby guns, shells from
		// Pacontan's.
		Assert.Contains(TestCombatLogger.instance.actions, a => a.launcher == "hero (Enemy)" && a.projectile == "Rocket(Clone)" || a.projectile == "Shell(Clone)" && a.launcher == "hero (Enemy)");
		// The captain's own special projectile hits at least one friendly boat.
		Assert.Contains(TestCombatLogger.instance.actions, a => a.projectile == special && a.target.EndsWith("(Friendly)"));
		if (captain == CampaignLevelBuilder.CaptainType.CRABY) {
			Assert.Contains(TestCombatLogger.instance.actions, a => a.projectile == "Mine(Clone)");
			// The boat its volley of three aims at sinks after the first rocket: the volley ends, and
			// the next one fires its three rockets alone at the king.
			ProjectileRocket[] Rockets() => Object.FindObjectsOfType<ProjectileRocket>();
			ProjectileRocket[] before = Rockets();
			while (Rockets().Length <= before.Length) EngineLoop.Frame();
			// The target's boat object is destroyed right after the first rocket of a volley
			// leaves.
			Object.Destroy(Rockets().Except(before).Single().target.boatUnit.gameObject);
			var fired = new HashSet<ProjectileRocket>();
			for (int frame = 0; frame < 80; frame++) {
				EngineLoop.Frame();
				// Every new rocket seen during the next 80 frames is gathered.
				fired.UnionWith(Rockets().Except(before));
			}
			// A destroyed Unity object compares equal to null, so the first rocket now shows a
			// null target. The next volley sends all three of its rockets at the hero.
			Assert.Equal((1, 3), (fired.Count(r => r.target == null), fired.Count(r => r.target != null && r.target.type == Ship.ShipType.hero)));
		}
		Assert.Empty(Debug.errors);
	}
}
