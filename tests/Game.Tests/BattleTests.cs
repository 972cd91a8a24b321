using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Battles as the game runs them: the game client started on a seeded player, boat prefabs built as
// the project's prefabs hold them (Fleet), a campaign level in BigDB, then GameManager.goToBattle.
public class BattleTests : Scene
{
	public BattleTests() {
		StartGame();
	}

	[Fact]
	public void ACampaignBattleIsFoughtUntilOneSideIsSunkAndItsOutcomeKept() {
		var fleet = new Fleet();
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 80), Fleet.Enemy("e2", "gunner", 30, 80));
		fleet.Grid(("h0", 4), ("g1", 3));
		var sunk = new List<Ship>();
		Events.instance.ShipSunk += s => sunk.Add(s);
		fleet.GoToCampaign(1);

		BattleBoatsManager battle = BattleBoatsManager.instance;
		Assert.Equal(4, battle.allInstantiateBoats.Count);
		Assert.True(battle.battleStarted);
		Assert.Equal(GameMode.MODE.ATTACK, battle.gameMode.mode);
		Assert.All(battle.allInstantiateBoats, b => Assert.NotNull(b.GetComponent<BoatUnit>().getWeapon()));

		EngineLoop.Seconds(60);
		Assert.True(battle.invokeGameOverDone);
		Assert.True(battle.gameIsWin);
		Assert.Equal(2, sunk.Count(s => s.type == Ship.ShipType.gunner && !s.alive));
		Assert.Empty(Debug.errors);
		Assert.True(BoatStatistic.isTeamDestroyed(TeamLayerManager.Hostility.Enemy));
		Assert.False(BoatStatistic.isTeamDestroyed(TeamLayerManager.Hostility.Friendly));
		Assert.Equal(TeamLayerManager.Hostility.Friendly, BoatStatistic.getHero(TeamLayerManager.Hostility.Friendly).team);
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text == "battle won");
	}
}

// The boats' HUD on the island: a sunk boat's countdown abandons the boat when it runs out.
public class BoatHudTests : Scene
{
	[Fact]
	public void ADeadBoatIsAbandonedWhenItsCountdownEnds() {
		StartGame();
		BuildTips();
		ShipHUD hud = Scenes.Panel<ShipHUD>("ShipHUD");
		hud.gameObject.AddComponent<HudSlave>();
		EngineLoop.Frame();
		hud.shipData = new GameObject("Boat").AddComponent<ShipData>();
		hud.shipData.ship = Player.instance.ships[0];
		var abandoned = new List<string>();
		Events.instance.ShipAbandonedEvent += id => abandoned.Add(id);
		hud.displayDeadInformation(true, 3.5);
		EngineLoop.Seconds(2.5f);
		Assert.Empty(abandoned);
		Assert.True(hud.deadInformations.activeSelf);
		EngineLoop.Seconds(1f);
		Assert.Equal(new[] { "h0" }, abandoned);
		Assert.Empty(Debug.errors);
	}
}

// A started campaign battle where nothing moves: the player's king and gunner, and one enemy
// gunner out of their reach.
public abstract class StillBattle : Scene
{
	protected readonly Fleet fleet;
	protected readonly CombatComponent king, gunner, enemy;

	protected StillBattle() {
		StartGame();
		fleet = new Fleet();
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 400));
		fleet.Grid(("h0", 4), ("g1", 3));
		fleet.GoToCampaign(1);
		fleet.Still();
		king = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero);
		gunner = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.gunner);
		enemy = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.gunner);
	}
}

// What a projectile's hit does to a boat, as CombatComponent resolves it.
public class BattleHitTests : StillBattle
{

	[Fact]
	public void AHitIsCutByShieldCapPuppetAndAvoidAndSinksTheBoatAtNoHealth() {
		fleet.Hit(enemy, gunner, 10f);
		Assert.Equal(90f, enemy.health, 3);

		enemy.bonusShieldPercent = 20f;
		fleet.Hit(enemy, gunner, 10f);
		Assert.Equal(82f, enemy.health, 3);
		enemy.bonusShieldPercent = 0f;

		enemy.giveMaxDamageShield(10f);
		fleet.Hit(enemy, gunner, 50f);
		Assert.Equal(72f, enemy.health, 3);
		enemy.removeMaxDamageShield();

		// A puppet with 30 health takes the first 30 of a 50 hit, once, and breaks.
		GameObject puppet = new GameObject("Puppet");
		puppet.AddComponent<VoudouShield>().health = 30f;
		enemy.enableVoudouProtection(puppet);
		fleet.Hit(enemy, gunner, 50f);
		Assert.Equal(52f, enemy.health, 3);
		EngineLoop.Frame();
		Assert.True(puppet == null);

		enemy.giveAvoidShield(100f);
		fleet.Hit(enemy, gunner, 30f);
		Assert.Equal(52f, enemy.health, 3);
		enemy.removeAvoidShield();

		// A percent hit, then penetration: 10% of the health left, on top, ignoring the shield.
		fleet.Hit(enemy, gunner, 10f, p => p.dmgIsPercent = true);
		Assert.Equal(42f, enemy.health, 3);
		enemy.bonusShieldPercent = 50f;
		fleet.Hit(enemy, gunner, 10f, p => { p.isPenetration = true; p.percentPenetration = 10f; });
		Assert.Equal(42f - 5f - 3.7f, enemy.health, 3);

		var sunk = new List<Ship>();
		Events.instance.ShipSunk += s => sunk.Add(s);
		fleet.Hit(enemy, gunner, 1000f);
		EngineLoop.Frames(2);
		Assert.Single(sunk);
		Assert.True(BattleBoatsManager.instance.invokeGameOverDone && BattleBoatsManager.instance.gameIsWin);
		Assert.True(enemy == null);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void DodgesMissesReturnsAndOneShotsFollowTheirRules() {
		// A dodged shot hurts nobody; with return damage its launcher takes a share back.
		enemy.percentDodge = 100f;
		enemy.damagePercentReturn = 50f;
		fleet.Hit(enemy, gunner, 20f);
		Assert.Equal((100f, 90f), (enemy.health, gunner.health));
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text == "dodge attack");
		// A shot that cannot be dodged goes through.
		fleet.Hit(enemy, gunner, 20f, p => p.cantBeDodged = true);
		Assert.Equal(80f, enemy.health, 3);
		enemy.percentDodge = 0f;
		enemy.damagePercentReturn = 0f;

		// A missed shot is dodged by every boat it meets, and a boat is never hit by its own shot.
		fleet.Hit(enemy, gunner, 20f, p => p.isDeadProjectile = true);
		fleet.Hit(gunner, gunner, 20f);
		Assert.Equal((80f, 90f), (enemy.health, gunner.health));

		// A one-shot kills a boat, but only hurts a king, by the critical factor unless critical.
		fleet.Hit(king, enemy, 10f, p => { p.mustKill = true; p.criticalDamageFactor = 3f; });
		Assert.Equal(king.maxHealth - 30f, king.health, 3);
		fleet.Hit(gunner, enemy, 1f, p => p.mustKill = true);
		Assert.Equal(0f, gunner.health);

		// Splash: a second shot where the first hit, with the splash's damage.
		GameObject splash = Fleet.Shot("Splash");
		fleet.Hit(enemy, king, 10f, p => { p.splashDmg = true; p.splashProjectile = splash; p.splashDmgValue = 4f; p.piercing = true; });
		Projectile spawned = InstancesSingleton.instance.GetComponentsInChildren<Projectile>().Single(p => p.name == "Splash(Clone)");
		Assert.Equal((4f, (CombatComponent)enemy), (spawned.damage, spawned.hit));
	}

	[Fact]
	public void TheKingRegeneratesAndDeflectAndClemencyComeFromTheSidesResearches() {
		king.health = 100f;
		king.mana = 0f;
		EngineLoop.Seconds(1f);
		Assert.Equal(102f, king.health, 1);
		Assert.Equal(4f, king.mana, 1);
		// An enemy boat does not regenerate.
		enemy.health = 50f;
		EngineLoop.Seconds(1f);
		Assert.Equal(50f, enemy.health);

		// Deflect (the player's research) turns the next hit on the player's boat into a dodge;
		// clemency (the opponent's) spares a boat a lethal hit.
		fleet.Research(TeamLayerManager.Hostility.Friendly, "deflect", "chanceDeflect", 100f);
		fleet.Hit(gunner, enemy, 30f);
		Assert.Equal(100f, gunner.health);
		fleet.Research(TeamLayerManager.Hostility.Friendly, "clemency", "chanceClemency", 100f);
		fleet.Hit(enemy, gunner, 500f);
		Assert.Equal(50f, enemy.health);
		Assert.True(enemy.isClement());
	}
}

// The kings' spells: SpellManager's casting from the player's buttons, mana and stun, an aura.
public class BattleSpellTests : StillBattle
{
	[Fact]
	public void SpellsCostManaShowOnTheirButtonsAndAnAuraIsSwitchedOnAndOff() {
		EffectSpell healthpack = Fleet.Spell<EffectSpell>(SpellManager.SpellName.healthpack, Spell.SpellType.Active, 50f);
		healthpack.cooldown = 10f;
		AuraSpell mist = Fleet.Spell<AuraSpell>(SpellManager.SpellName.mist, Spell.SpellType.Aura, 40f);
		mist.aura = EngineLoop.Prefab("MistZone");
		mist.aura.AddComponent<Aura>().buff = Fleet.Buff<BuffDodge>("MistBuff", 30, 1f, b => b.dodgePercent = 25f);
		mist.aura.AddComponent<SphereCollider>().radius = 100f;
		SpellManager.instance.allSpells.AddRange(new[] { healthpack.gameObject, mist.gameObject });
		SpellButton button = Fleet.Button(SpellManager.SpellName.healthpack);
		SpellButton mistButton = Fleet.Button(SpellManager.SpellName.mist);
		Player.instance.hero = new Hero(Player.instance.ships[0], "8,11", "1,2");
		SpellManager.instance.initSpells(null);
		EngineLoop.Frame();

		king.mana = 100f;
		BattleUI.instance.invokeSpell(button);
		Assert.Equal((50f, 1), (king.mana, SpellManager.instance.spellLaunchedCounter[0]));
		// The king's spell speed shortens the cooldown: 10 s at +25% is 8 s.
		king.bonusIntelSpeedPercent = 25f;
		Assert.Equal(8f, ((AttackSpell)SpellManager.instance.getSpell(SpellManager.SpellName.healthpack, TeamLayerManager.Hostility.Friendly)).getCooldown(), 3);
		// With whereismymana the cast is one level up, for that cast only.
		fleet.Research(TeamLayerManager.Hostility.Friendly, "whereismymana", "chance", 100f);
		EngineLoop.Seconds(8f);
		king.mana = 50f;
		BattleUI.instance.invokeSpell(button);
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text == "casts healthpack level 2");
		Assert.Equal(1, SpellManager.instance.getSpell(SpellManager.SpellName.healthpack, TeamLayerManager.Hostility.Friendly).level);

		// No mana: the button shows it and a tap only tells why.
		EngineLoop.Frame();
		Assert.True(button.manaBlocked.activeSelf && button.blockImage.gameObject.activeSelf);
		BattleUI.instance.invokeSpell(button);
		Assert.True(king.mana < 1f);
		Assert.True(BattleUI.instance.errorPanel.activeSelf);
		king.mana = 150f;
		EngineLoop.Frame();
		Assert.False(button.manaBlocked.activeSelf || button.blockImage.gameObject.activeSelf);

		// A stunned king casts nothing.
		SpellManager.instance.stunHero(TeamLayerManager.Hostility.Friendly);
		Assert.True(button.blocked.activeSelf);
		BattleUI.instance.invokeSpell(button);
		Assert.Equal(150f, king.mana);
		SpellManager.instance.exitStunHero(TeamLayerManager.Hostility.Friendly);
		Assert.False(button.blocked.activeSelf);

		// The aura: switched on for its mana, it puts its buff on the side's boats within it; off,
		// it gives nothing back.
		BattleUI.instance.invokeSpell(mistButton);
		Assert.Equal((110f, true, "mist"), (king.mana, mistButton.activeAura.activeSelf, SpellManager.instance.getAuraActivated(TeamLayerManager.Hostility.Friendly)));
		EngineLoop.Seconds(0.6f);
		Assert.Equal((25f, 25f, 0f), (gunner.percentDodge, king.percentDodge, enemy.percentDodge));
		float mana = king.mana;
		BattleUI.instance.invokeSpell(mistButton);
		Assert.Equal((mana, false, ""), (king.mana, mistButton.activeAura.activeSelf, SpellManager.instance.getAuraActivated(TeamLayerManager.Hostility.Friendly)));
		EngineLoop.Seconds(1.5f);
		Assert.Equal(0f, gunner.percentDodge);
		Assert.Empty(Debug.errors);
	}
}

// The enemy's AI: the king's spells by profile and conditions (IASpellOpponent), the boats'
// targets (IATargetBehavior), the VIP to escort (IAVIPBehavior).
public class BattleAITests : Scene
{
	readonly Fleet fleet;

	public BattleAITests() {
		StartGame();
		fleet = new Fleet();
	}

	static IASpell Rule(SpellManager.SpellName name, ConditionalTerms.Condition condition, bool holds = true, float value = 0f) {
		var rule = new IASpell { name = name };
		rule.offensiveConditions.Add(new ConditionalTerms { condition = condition, superiorOrTrue = holds, valueCondition = value });
		rule.defensiveConditions.Add(new ConditionalTerms { condition = condition, superiorOrTrue = holds, valueCondition = value });
		return rule;
	}

	[Fact]
	public void TheEnemyKingCastsWhenItsConditionsHoldAndBoatsPickTheNearestEnemy() {
		GameObject badKing = fleet.Boat(Ship.ShipType.hero, Fleet.Gun<WeaponCanon>("BadKingGun", 20f, 1f, 45f, fleet.shell), 300f);
		IASpellOpponent ai = badKing.GetComponent<BoatUnit>().combatComponent.gameObject.AddComponent<IASpellOpponent>();
		ai.refreshTimeBeginnerOffensive = ai.refreshTimeExpertOffensive = 1f;
		ai.levelExpert = 10;
		ai.percentValidProfile = 60f;
		ai.recordedSpells.Add(Rule(SpellManager.SpellName.healthpack, ConditionalTerms.Condition.Always_True));
		ai.recordedSpells.Add(Rule(SpellManager.SpellName.berserk, ConditionalTerms.Condition.King_Life, false, 50f));
		CombatCreatorManager.instance.standardBadHero = badKing;
		fleet.Level(1, "ATTACK", "1,0,0,0,0,0,0,0,1", Fleet.Enemy("king", "hero", 0, 400));
		fleet.Grid(("h0", 4), ("g1", 3));
		EffectSpell healthpack = Fleet.Spell<EffectSpell>(SpellManager.SpellName.healthpack, Spell.SpellType.Active, 50f, Spell.SpellCategory.Defensive);
		healthpack.cooldown = 20f;
		fleet.GoToCampaign(1, () => SpellManager.instance.allSpells.AddRange(new[] {
			healthpack.gameObject, Fleet.Spell<EffectSpell>(SpellManager.SpellName.berserk, Spell.SpellType.Active, 0f).gameObject }));
		fleet.Still();
		CombatComponent enemyKing = fleet.Boat(TeamLayerManager.Hostility.Enemy, Ship.ShipType.hero);

		// Always_True: cast at a refresh, again only once its cooldown (20 s) is over; "king's life
		// not above 50%" only once it is.
		EngineLoop.Seconds(1.2f);
		Assert.Equal((1, 100f), (SpellManager.instance.spellLaunchedCounter[1], enemyKing.mana));
		Assert.DoesNotContain(TestCombatLogger.instance.actions, a => a.text.StartsWith("casts berserk"));
		enemyKing.health = 100f;
		EngineLoop.Seconds(4f);
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text.StartsWith("casts berserk"));
		EngineLoop.Seconds(14f);
		Assert.Single(TestCombatLogger.instance.actions, a => a.text.StartsWith("casts healthpack"));
		EngineLoop.Seconds(3.5f);
		Assert.Equal(2, TestCombatLogger.instance.actions.Count(a => a.text.StartsWith("casts healthpack")));

		// The profile follows the share of offensive spells.
		Spell attack = Fleet.Spell<AttackSpell>(SpellManager.SpellName.wind, Spell.SpellType.Active, 0f);
		Spell guard = Fleet.Spell<AttackSpell>(SpellManager.SpellName.mist, Spell.SpellType.Active, 0f, Spell.SpellCategory.Defensive);
		ai.changeProfile(new List<Spell> { attack, attack, attack, guard });
		Assert.Equal(IASpellOpponent.ProfileSpell.Offensive, ai.profile);
		ai.changeProfile(new List<Spell> { attack, guard, guard, guard });
		Assert.Equal(IASpellOpponent.ProfileSpell.Defensive, ai.profile);
		ai.changeProfile(new List<Spell> { attack, guard });
		Assert.Equal((IASpellOpponent.ProfileSpell.Both, IASpellOpponent.ProfileSpell.Offensive), (ai.profile, ai.realProfile));

		// Each boat goes after the nearest enemy it can attack.
		CombatComponent gunner = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.gunner);
		Assert.Equal(enemyKing, gunner.boatUnit.agentManager.getCombatFromTarget());
		Assert.Equal(gunner, ((IABadKingBehavior)enemyKing.boatUnit.agentManager).getAutoBoatTarget());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheEscortedVipSailsItsWaypointsAndItsArrivalWinsTheBattle() {
		CombatCreatorManager.instance.standardVIP = fleet.Boat(Ship.ShipType.freighter, Fleet.Gun<WeaponCanon>("VipGun", 1f, 1f, 10f, fleet.shell), 200f, 20f, typeof(IAVIPBehavior));
		CombatCreatorManager.instance.standardVIP.GetComponent<BoatUnit>().agentManager.GetComponent<IAVIPBehavior>().minDistanceForValidation = 1f;
		fleet.Level(1, "VIP", Fleet.Enemy("vip", "freighter", 0, -60, 0, "VIP", "(0, 0, -20)", "(40, 0, -20)"), Fleet.Enemy("e1", "gunner", 0, 500));
		fleet.Grid(("h0", 4));
		fleet.GoToCampaign(1);
		ShipData vip = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Friendly, true).Single(s => s.ship.id == "avip");
		Assert.True(vip.GetComponent<BoatUnit>().selectionCollider.uncontrolable);
		Assert.Equal(200f, vip.GetComponent<BoatUnit>().combatComponent.maxHealth);

		EngineLoop.Seconds(2f);
		Assert.False(BattleBoatsManager.instance.invokeGameOverDone);
		Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, -20f), vip.GetComponent<BoatUnit>().agentManager.transform.position), 0f, 2f);
		EngineLoop.Seconds(2.5f);
		Assert.True(BattleBoatsManager.instance.invokeGameOverDone && BattleBoatsManager.instance.gameIsWin);
		Assert.Empty(Debug.errors);
	}
}

// How the fleets are spawned: a campaign level's waves, a rival's fleet, a sunk boat's clone, and
// the level's research and spell templates.
public class BattleSpawnTests : Scene
{
	readonly Fleet fleet;

	public BattleSpawnTests() {
		StartGame();
		fleet = new Fleet();
	}

	[Fact]
	public void ALevelsWavesComeInOneAfterTheOtherWithTheLevelsResearchAndTemplate() {
		fleet.Level(1, "ATTACK", "lvl01,2,lvl03", Fleet.Enemy("e1", "gunner", 0, 200), Fleet.Enemy("e2", "gunner", 0, 250, 1));
		fleet.Grid(("h0", 4));
		fleet.GoToCampaign(1);
		fleet.Still();
		BattleBoatsManager battle = BattleBoatsManager.instance;
		Assert.Equal(new[] { 1, 1 }, battle.allEnemyWaves.Select(w => w.Count));
		BoatUnit second = battle.allEnemyWaves[1][0].GetComponent<BoatUnit>();
		Assert.Equal(Vector3.one * 10000f, second.model.transform.localPosition);
		Assert.False(second.combatComponent.GetComponent<Collider>().enabled || second.agentManager.enabled);
		Assert.Null(second.getWeapon());
		CombatComponent king = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero);
		Assert.Equal(new[] { battle.allEnemyWaves[0][0].GetComponent<BoatUnit>().combatComponent }, king.boatUnit.agentManager.enemies);

		// The first wave sunk, the second comes into sight and into the fight.
		battle.allEnemyWaves[0][0].GetComponent<BoatUnit>().combatComponent.health = 0f;
		EngineLoop.Frames(3);
		Assert.Equal(Vector3.zero, second.model.transform.localPosition);
		Assert.True(second.combatComponent.GetComponent<Collider>().enabled && second.getWeapon() != null);
		Assert.False(battle.invokeGameOverDone);
		Assert.Equal(new[] { second.combatComponent }, king.boatUnit.agentManager.enemies);
		second.combatComponent.health = 0f;
		EngineLoop.Frames(3);
		Assert.True(battle.invokeGameOverDone && battle.gameIsWin);
		Assert.Equal(3, battle.boatStatistics.Count);

		// The level's research level and its enemy king's spells ("lvlNN": not learned).
		CombatCreatorManager creator = CombatCreatorManager.instance;
		Assert.Equal(3, creator.getResearchLevelForCurrentLevel());
		Assert.Equal("lvl01,2,lvl03", creator.giveTemplateForLevel());
		Assert.Equal(new[] { 0, 2, 0 }, SpellManager.templateLevels(creator.giveTemplateForLevel()));
		Assert.Equal(20, creator.fillEmptyTemplate().Split(',').Length);
		GameObject clone = creator.cloneDeadBoat(new Ship { id = "g9", type = Ship.ShipType.gunner, alive = false }, new Vector3(5f, 0f, 5f), TeamLayerManager.Hostility.Enemy);
		Assert.Equal((TeamLayerManager.Hostility.Enemy, true, new Vector3(5f, 0f, 5f)), (clone.GetComponent<TeamLayerManager>().team, clone.GetComponent<ShipData>().ship.alive, clone.transform.position));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ARivalsFleetIsSpawnedOnTheMirroredGridWithoutItsSunkAndParkedBoats() {
		var ships = new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "r1").Set("type", "gunner").Set("level", 2).Set("position", 2).Set("name", "Brave"))
			.Add(new DatabaseObject().Set("id", "r2").Set("type", "gunner").Set("level", 1).Set("position", 3).Set("alive", false))
			.Add(new DatabaseObject().Set("id", "r3").Set("type", "gunner").Set("level", 1).Set("position", 95));
		CombatCreatorManager.instance.bot = new Opponent { boats = new UserBoats(new DatabaseObject().Set("ships", ships)) };
		CombatCreatorManager.instance.isABot = true;
		fleet.Grid(("h0", 4));
		GameManager.instance.campaignMode = false;
		GameManager.instance.goToBattle(0);
		EngineLoop.Frames(6);

		ShipData rival = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Single();
		Assert.Equal(("Brave", 2, 2), (rival.ship.name, rival.ship.level, rival.realPosition));
		// The battle grid stands at z -100: its cell 2, mirrored, is at z 100.
		Assert.Equal(new Vector3(0f, 0f, 100f), rival.transform.position);
		Assert.Equal(GameMode.MODE.ATTACK, BattleBoatsManager.instance.gameMode.mode);
		Assert.True(BattleBoatsManager.instance.battleStarted);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheTrainingBattleIsTheIntroLevel() {
		var intro = new CampainLevel { levelNum = 0, mode = GameMode.MODE.ATTACK };
		intro.shipOnTerrain.Add(new CampaignShip { ship = new Ship { id = "t1", type = Ship.ShipType.gunner, level = 1 }, position = new Vector3(0f, 0f, 300f), type = CampainLevel.NPCType.HERO });
		CombatCreatorManager.instance.introLevel = intro;
		fleet.Grid(("h0", 4));
		GameManager.instance.goToDemoBattle();
		EngineLoop.Frames(6);
		Assert.Equal("IntroBattle", Application.loadedLevelName);
		ShipData trainee = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Single();
		// Named from the first act's names, by its type's number.
		string[] names = GameLocalization.instance.Get("BoatName_Act_1").Split(',');
		Assert.Equal(names[Mathf.Min(2, names.Length - 1)].Trim(), trainee.ship.name);
		Assert.True(BattleBoatsManager.instance.battleStarted);
		Assert.Empty(Debug.errors);
	}
}

// The boats' HUD (life, reload, the damage trail), the boats' records and lookups, the wake and
// the end-of-battle reel.
public class BattleHudTests : StillBattle
{
	[Fact]
	public void ABoatsHudShowsItsLifeWithADamageTrailAndItsRecordIsKept() {
		ShipHUD hud = gunner.boatUnit.getLifebar();
		Assert.Equal(GlobalHUDManager.instance.getManager("BattleHUD").HUDRoot, hud.transform.parent);
		Assert.True(hud.lifePanel.transform.Find("Ship").gameObject.activeSelf && !hud.lifePanel.transform.Find("King").gameObject.activeSelf);
		Assert.True(king.boatUnit.getLifebar().lifePanel.transform.Find("King").gameObject.activeSelf);
		// It stays over its boat, as the battle's camera sees it.
		Vector3 over = GlobalHUDManager.instance.getManager("BattleHUD").gameCamera.WorldToScreenPoint(gunner.boatUnit.GetComponent<HUDMaster46>().hudAnchor.position);
		Assert.Equal((over.x, over.y), (hud.transform.position.x, hud.transform.position.y));

		fleet.Hit(gunner, enemy, 50f);
		Assert.Equal((0.5f, 1f), (hud.shipLifebar.lifebar.value, hud.shipLifebar.damageBar.value));
		EngineLoop.Seconds(2f);
		Assert.Equal(0.5f, hud.shipLifebar.damageBar.value);

		// Records and lookups.
		Assert.Equal(Ship.ShipType.hero, BoatStatistic.getBoatByID("h0").shipType);
		Assert.Equal(2, BoatStatistic.getEveryboats(TeamLayerManager.Hostility.Friendly).Count);
		Assert.Equal(fleet.boats[Ship.ShipType.gunner], BoatsManager.instance.getGameboatByType(Ship.ShipType.gunner));
		Assert.Equal(100f, BoatsManager.instance.getShipHP(Ship.ShipType.gunner));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheBoatsHudScalesWithTheZoomThatTheWheelAndAPinchMove() {
		Transform hud = gunner.boatUnit.getLifebar().transform;
		Assert.Equal(Vector3.one, hud.localScale);
		// Four notches up ease the zoom from 10 to 6; fingers spread by 100 pixels bring it to 5.
		Input.Scroll(4f);
		EngineLoop.Seconds(2f);
		Assert.Equal(0.75f, hud.localScale.x, 3);
		Input.Touch(new Touch { position = new Vector2(0f, 0f) }, new Touch { position = new Vector2(300f, 0f), deltaPosition = new Vector2(100f, 0f) });
		EngineLoop.Frames(2);
		Assert.Equal(0.6875f, hud.localScale.x, 3);
	}

	[Fact]
	public void TheWakeDropsItsPiecesAndTheRouletteReelsStopOneAfterTheOther() {
		GameObject piece = EngineLoop.Prefab("Vague");
		piece.AddComponent<VagueMover>().texture = piece.AddComponent<MeshRenderer>();
		GameObject wake = EngineLoop.Prefab("Wake");
		wake.AddComponent<FollowAsChild>();
		BoatTrail trail = wake.AddComponent<BoatTrail>();
		trail.vagueToInst = piece;
		trail.timeVague = 0.2f;
		WaveDisplaySlave slave = gunner.boatUnit.agentManager.gameObject.AddComponent<WaveDisplaySlave>();
		slave.wavePrefab = wake;
		EngineLoop.Seconds(1f);
		BoatTrail dropped = slave.getWaveInst().GetComponent<BoatTrail>();
		Assert.InRange(dropped.poolObject.Count, 2, 4);
		Assert.All(dropped.poolObject, v => Assert.True(v.still));

		var roulette = new GameObject("Roulette").AddComponent<EndBattleRoulette>();
		roulette.turnsBeforeStop = 2;
		var reels = new[] { 1, 2 }.Select(id => {
			CallTurnEnd reel = new GameObject("Reel" + id).AddComponent<CallTurnEnd>();
			reel.ID = id;
			reel.currentSpeed = 2f;
			reel.endBattleRoulette = roulette;
			return reel;
		}).ToList();
		EngineLoop.Seconds(1.6f);
		Assert.Equal((true, false), (reels[0].stopped, reels[1].stopped));
		EngineLoop.Seconds(0.5f);
		Assert.True(reels[1].stopped);
		Assert.Equal(Vector2.zero, ((RectTransform)reels[1].transform).anchoredPosition);
		Assert.Empty(Debug.errors);
	}
}

// Boat, weapon, projectile and HUD prefabs as the project's prefabs hold them, put in BoatsManager;
// the player's grid; and campaign levels in BigDB.
public class Fleet
{
	public readonly GameObject hud;
	public readonly GameObject shell;
	public readonly Dictionary<Ship.ShipType, GameObject> boats = new Dictionary<Ship.ShipType, GameObject>();

	public Fleet() {
		hud = Hud();
		shell = Shot("Shell");
		boats[Ship.ShipType.hero] = Boat(Ship.ShipType.hero, Gun<WeaponCanon>("KingGun", 20f, 1f, 45f, shell), 300f);
		boats[Ship.ShipType.gunner] = Boat(Ship.ShipType.gunner, Gun<WeaponCanon>("GunnerGun", 10f, 1f, 40f, shell), 100f);
		foreach (GameObject boat in boats.Values) {
			BoatsManager.instance.gameBoats.Add(boat);
		}
		// The report that opens at the end of a battle (EndBattleTests fills one in).
		GUIManager.instance.uiElements.Add(EngineLoop.Prefab("EndBattlePopup"));
		// The sails' art.
		BoatsManager.instance.boatDefaultsails.Add(new Texture2D { name = "DefaultSail" });
		BoatsManager.instance.boatsails.Add(new Texture2D { name = "AllianceSail" });
	}

	public static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject Shot(string name, bool heal = false) {
		GameObject shot = EngineLoop.Prefab(name);
		shot.AddComponent<Projectile>().isHeal = heal;
		var zone = shot.AddComponent<SphereCollider>();
		zone.isTrigger = true;
		zone.radius = 1f;
		shot.AddComponent<Rigidbody>().useGravity = false;
		return shot;
	}

	public static GameObject Gun<T>(string name, float dps, float cooldown, float range, GameObject shot) where T : Weapon {
		GameObject gun = EngineLoop.Prefab(name);
		T weapon = gun.AddComponent<T>();
		weapon.dps = dps;
		weapon.cooldown = cooldown;
		weapon.projectile = shot;
		var zone = gun.AddComponent<SphereCollider>();
		zone.isTrigger = true;
		zone.radius = range;
		return gun;
	}

	// Root: BoatUnit, ShipData, TeamLayerManager, HUDMaster46; agent child: AgentManagerIA,
	// NavMeshAgent, Rigidbody, SinkableComponent; agent/Holder: the model's scale node and the
	// CombatCollider (CombatComponent, StatsManager, trigger) with its HUD anchor; agent/WeaponSlot,
	// agent/SelectionCollider, agent/ShootPosition (two muzzles), agent/TargetLifeBar.
	public GameObject Boat(Ship.ShipType type, GameObject gun, float health, float speed = 10f, System.Type agentType = null) {
		GameObject root = EngineLoop.Prefab("Boat_" + type);
		BoatUnit unit = root.AddComponent<BoatUnit>();
		root.AddComponent<ShipData>().ship = new Ship { id = type.ToString(), type = type, level = 1 };
		root.AddComponent<TeamLayerManager>();
		HUDMaster46 master = root.AddComponent<HUDMaster46>();
		master.HUDPrefab = hud;
		master.managerName = "BattleHUD";
		unit.hudMaster = master;

		GameObject agent = Child(root, "Agent");
		agentType = agentType ?? (type == Ship.ShipType.hero ? typeof(IABadKingBehavior) : typeof(IATargetBehavior));
		AgentManagerIA ia = (AgentManagerIA)agent.AddComponent(agentType);
		ia.agent = agent.AddComponent<NavMeshAgent>();
		ia.agent.speed = speed;
		agent.AddComponent<Rigidbody>().useGravity = false;
		agent.AddComponent<SinkableComponent>().boatUnit = unit;
		unit.agentManager = ia;

		GameObject holder = Child(agent, "Holder");
		GameObject resizable = Child(holder, "Resizable");
		unit.resizable = resizable;
		unit.model = Child(resizable, "Model");
		Child(unit.model, "Hull").AddComponent<BoatModel>();
		GameObject collider = Child(holder, "CombatCollider");
		CombatComponent combat = collider.AddComponent<CombatComponent>();
		combat.boatUnit = unit;
		combat.maxHealth = health;
		// No critical hits unless a test asks for them.
		combat.criticalHit = 0f;
		collider.AddComponent<StatsManager>();
		var hit = collider.AddComponent<SphereCollider>();
		hit.isTrigger = true;
		hit.radius = 8f;
		unit.combatComponent = combat;
		master.hudAnchor = Child(holder, "HudTarget").transform;

		GameObject slot = Child(agent, "WeaponSlot");
		WeaponSlot weaponSlot = slot.AddComponent<WeaponSlot>();
		weaponSlot.boatUnit = unit;
		weaponSlot.boatWeapon = gun;
		unit.weaponSlot = weaponSlot;
		GameObject selection = Child(agent, "SelectionCollider");
		unit.selectionCollider = selection.AddComponent<SelectableBoat>();
		selection.AddComponent<SphereCollider>().radius = 10f;
		unit.shootPosition = Child(agent, "ShootPosition");
		unit.shootPosition.transform.localPosition = new Vector3(0f, 2f, 4f);
		Child(unit.shootPosition, "Left");
		Child(unit.shootPosition, "Right");
		unit.targetLifeBar = Child(agent, "TargetLifeBar");
		return root;
	}

	// ShipHUD with its panels, texts, two lifebars and the shield and reload bars.
	public static GameObject Hud() {
		ShipHUD hud = Scenes.Panel<ShipHUD>("ShipHUD", true);
		GameObject go = hud.gameObject;
		go.AddComponent<HudSlave>();
		go.AddComponent<CanvasGroup>();
		go.AddComponent<FollowObject46>();
		RescaleWithZoom rescale = go.AddComponent<RescaleWithZoom>();
		(rescale.maxZoom, rescale.minZoom, rescale.maxScale, rescale.minScale) = (10f, 2f, 1f, 0.5f);
		foreach (GameObject panel in new[] { hud.informations, hud.lifePanel }) {
			Child(panel, "King");
			Child(panel, "Ship");
		}
		hud.decoController = Child(go, "Deco").AddComponent<DecorationController46>();
		hud.shipLifebar = Lifebar(go, "ShipLifebar");
		hud.kingLifebar = Lifebar(go, "KingLifebar");
		hud.shieldbar = Child(go, "Shieldbar").AddComponent<Slider>();
		hud.reloadbar = Child(go, "Reloadbar").AddComponent<Slider>();
		hud.shipGridPower = Child(Child(go, "ShipMark"), "Image").AddComponent<Image>();
		hud.kingGridPower = Child(Child(go, "KingMark"), "Image").AddComponent<Image>();
		return go;
	}

	static LifebarController Lifebar(GameObject parent, string name) {
		LifebarController bar = Child(parent, name).AddComponent<LifebarController>();
		bar.lifebar = Child(bar.gameObject, "Life").AddComponent<Slider>();
		bar.lifebar.fillRect = (RectTransform)Child(bar.lifebar.gameObject, "Fill").transform;
		bar.lifebar.fillRect.gameObject.AddComponent<Image>();
		bar.damageBar = Child(bar.gameObject, "Damage").AddComponent<Slider>();
		bar.minDamageForDamageBar = 0.1f;
		bar.timeBetweenDecrease = 0.5f;
		bar.speedDecrease = 0.5f;
		return bar;
	}

	public static DatabaseObject Enemy(string id, string type, float x, float z, int wave = 0, string role = "HERO", params string[] waypoints) {
		var points = new DatabaseArray();
		foreach (string point in waypoints) {
			points.Add(point);
		}
		return new DatabaseObject().Set("ship", new DatabaseObject().Set("id", id).Set("type", type).Set("level", 1).Set("xp", 200))
			.Set("position", "(" + x + ", 0, " + z + ")").Set("type", role).Set("wave", wave).Set("waypoints", points);
	}

	// A campaign level of the backend (References/CampaignLevels), with its enemy hero's spell levels.
	public void Level(int number, string mode, params DatabaseObject[] ships) {
		Level(number, mode, "", ships);
	}

	public void Level(int number, string mode, string heroTemplate, params DatabaseObject[] ships) {
		var array = new DatabaseArray();
		foreach (DatabaseObject ship in ships) {
			array.Add(ship);
		}
		var level = new DatabaseObject().Set("levelNum", number).Set("mode", mode).Set("shipOnTerrain", array)
			.Set("heroTemplate", heroTemplate).Set("researchLevel", 3);
		PlayerIO.SharedBigDB.Put("References", "CampaignLevels", new DatabaseObject().Set("levels", new DatabaseArray().Add(level)));
	}

	// The player's boats placed on the battle grid (they stay across the level load with their
	// manager): a ship of the player's fleet, or a new one of that id, on a cell of that index.
	public void Grid(params (string id, int cell)[] placed) {
		Grid(placed.Select(p => (p.id, p.cell, Ship.ShipType.gunner)).ToArray());
	}

	public void Grid(params (string id, int cell, Ship.ShipType type)[] placed) {
		BoatGridManager grid = BoatGridManager.instance;
		foreach ((string id, int cell, Ship.ShipType type) in placed) {
			Ship ship = Player.instance.ships.Find(s => s.id == id) ?? new Ship { id = id, type = type, level = 1 };
			GameObject cellObject = Child(grid.gameObject, "Cell" + cell);
			cellObject.transform.position = new Vector3((cell - 3) * 30f, 0f, -60f);
			GridCell gridCell = cellObject.AddComponent<GridCell>();
			gridCell.index = cell;
			MoveableGridElement element = Child(grid.gameObject, "Element" + id).AddComponent<MoveableGridElement>();
			element.currentCell = gridCell;
			element.shipData = element.gameObject.AddComponent<ShipData>();
			element.shipData.ship = ship;
			grid.currentElements.Add(element);
		}
	}

	// A buff prefab: its id and length, then its own values.
	public static GameObject Buff<T>(string name, int id, float length, System.Action<T> set = null) where T : Buff {
		GameObject go = EngineLoop.Prefab(name);
		T buff = go.AddComponent<T>();
		buff.buffID = id;
		buff.buffLenght = length;
		buff.chancePercent = 1f;
		if (set != null) {
			set(buff);
		}
		return go;
	}

	// A spell prefab of that kind and name, costing mana.
	public static T Spell<T>(SpellManager.SpellName name, Spell.SpellType type, float mana, Spell.SpellCategory category = global::Spell.SpellCategory.Offensive) where T : Spell {
		T spell = EngineLoop.Prefab(name.ToString()).AddComponent<T>();
		spell.spellName = name;
		spell.type = type;
		spell.manaCost = mana;
		spell.category = category;
		return spell;
	}

	// The player's button of a spell on the battle's screen, its overlays off.
	public static SpellButton Button(SpellManager.SpellName name) {
		SpellButton button = Scenes.Panel<SpellButton>(name + "Button");
		button.spellName = name;
		button.manager = BattleUI.instance;
		button.button = button.gameObject.AddComponent<Button>();
		foreach (GameObject overlay in new[] { button.activeAura, button.blocked, button.manaBlocked, button.blockImage.gameObject, button.clockImage.gameObject }) {
			overlay.SetActive(false);
		}
		BattleUI.instance.spellButtons.Add(button);
		return button;
	}

	// A boat of the battle.
	public CombatComponent Boat(TeamLayerManager.Hostility team, Ship.ShipType type) {
		return BattleBoatsManager.instance.findBoats(team, true).First(s => s.ship.type == type).GetComponent<BoatUnit>().combatComponent;
	}

	// Every boat stops where it is: no moves, so the tests' hits are the only ones.
	public void Still() {
		foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>()) {
			agent.speed = 0f;
		}
	}

	// A shot of launcher, with that damage, meets the boat.
	public Projectile Hit(CombatComponent boat, CombatComponent launcher, float damage, System.Action<Projectile> set = null) {
		GameObject shot = (GameObject)Object.Instantiate(shell, boat.transform.position, Quaternion.identity);
		shot.transform.SetParent(InstancesSingleton.instance.transform);
		Projectile projectile = shot.GetComponent<Projectile>();
		projectile.launcher = launcher;
		projectile.damage = damage;
		if (set != null) {
			set(projectile);
		}
		boat.forceTrigger(shot);
		// Met by hand, not by the physics step.
		shot.GetComponent<Collider>().enabled = false;
		return projectile;
	}

	// A research learned by a side at level 1, with one variable.
	public void Research(TeamLayerManager.Hostility team, string id, string variable, float value) {
		ResearchesEffectManager effects = ResearchesEffectManager.instance;
		var effect = new ResearchesEffectManager.ResearchEffect { id = id };
		effect.variables.Add(new ResearchesEffectManager.ResearchVariable { name = variable, values = new[] { value } });
		effects.researchEffects.Add(effect);
		var research = new Research(id, 1, "research", 0);
		if (team == TeamLayerManager.Hostility.Friendly) {
			Player.instance.researches.Add(research);
		} else {
			effects.enemyResearches.Add(research);
		}
	}

	// The campaign level's battle, as the campaign map starts it, run until the fight starts.
	// beforeStart runs once the battle's level is loaded, before its Start.
	public void GoToCampaign(int level, System.Action beforeStart = null) {
		GameManager.instance.campaignMode = true;
		GameManager.instance.levelAsked = level;
		GameManager.instance.goToBattle(0);
		EngineLoop.Frame();
		if (beforeStart != null) {
			beforeStart();
		}
		for (int i = 0; i < 20 && (BattleBoatsManager.instance == null || !BattleBoatsManager.instance.battleStarted); i++) {
			EngineLoop.Frame();
		}
	}
}
