using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Buffs on a battle's boats: CombatComponent.applyBuff, Buff's lifetime, the buffs' effects through
// StatsManager, and the level boosts.
public class BattleBuffTests : StillBattle
{
	[Fact]
	public void ABuffAppliesRefreshesStacksExpiresAndGivesItsStatBack() {
		GameObject courage = Fleet.Buff<BuffCourage>("Courage", 1, 2f, b => b.percentBonusAtk = 30f);
		gunner.applyBuff(courage);
		Assert.Equal(30f, gunner.bonusAtkPercent);
		EngineLoop.Seconds(1.5f);
		gunner.applyBuff(courage);
		Assert.Single(gunner.activeBuffs);
		EngineLoop.Seconds(1.5f);
		Assert.Equal(30f, gunner.bonusAtkPercent);
		EngineLoop.Seconds(1f);
		Assert.Equal(0f, gunner.bonusAtkPercent);
		Assert.Empty(gunner.activeBuffs);

		// Stacked (cannot be reset, can be stacked): two dodge bonuses. Neither: the second is refused.
		GameObject dodge = Fleet.Buff<BuffDodge>("Dodge", 2, 5f, b => { b.dodgePercent = 10f; b.cantBeReset = true; });
		gunner.applyBuff(dodge);
		gunner.applyBuff(dodge);
		Assert.Equal(20f, gunner.percentDodge);
		GameObject shield = Fleet.Buff<BuffRez>("Rez", 3, 5f, b => { b.bonusDefPercent = 15f; b.cantBeReset = true; b.cantBeStacked = true; });
		gunner.applyBuff(shield);
		gunner.applyBuff(shield);
		Assert.Equal(15f, gunner.bonusShieldPercent);

		// A move buff blocked by the boat's roll, then refused for a second; a buff with no chance.
		GameObject slow = Fleet.Buff<BuffHandling>("Slow", 4, 5f, b => b.handlingPercent = -50f);
		enemy.setCanDodgeMoveBuff(true, new[] { 4 }, 100f);
		enemy.applyBuff(slow);
		Assert.Empty(enemy.activeBuffs);
		enemy.setCanDodgeMoveBuff(true, new[] { 4 }, 0f);
		enemy.applyBuff(slow);
		Assert.Empty(enemy.activeBuffs);
		EngineLoop.Seconds(1.1f);
		enemy.applyBuff(slow);
		Assert.Single(enemy.activeBuffs);
		enemy.applyBuff(Fleet.Buff<BuffMoral>("Never", 5, 5f, b => b.chancePercent = 0f));
		Assert.Single(enemy.activeBuffs);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TimedBuffsDoTheirEffectEachFrameAndFreezeStopsBoatAndKing() {
		// A DOT spreads its total over its length; a heal gives back a percent of max health. Each ticks
		// from its Start until it is gone, a frame or two past its length.
		enemy.applyBuff(Fleet.Buff<BuffDotEffect>("Dot", 6, 2f, b => b.dps = 40f));
		EngineLoop.Seconds(2.1f);
		Assert.InRange(enemy.health, 58f, 60f);
		float hurt = enemy.health;
		enemy.applyBuff(Fleet.Buff<BuffHeal>("Heal", 7, 1f, b => b.heal = 20f));
		EngineLoop.Seconds(1.1f);
		Assert.InRange(enemy.health - hurt, 20f, 21.5f);
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text == "receive damage from buff Dot(Clone)" && Mathf.Abs(a.amount - 40f) < 1f);

		// Frozen in an ice cube: the king cannot move, fire or cast until it melts.
		GameObject cube = EngineLoop.Prefab("IceCube");
		king.applyBuff(Fleet.Buff<BuffIceCube>("Freeze", 8, 1f, b => b.effectOnApply = cube));
		Assert.False(king.boatUnit.agentManager.agent.updatePosition);
		Assert.False(king.boatUnit.getWeapon().enabled);
		Assert.False(SpellManager.instance.isAllowedToInvoke(TeamLayerManager.Hostility.Friendly));
		EngineLoop.Seconds(1.1f);
		Assert.True(king.boatUnit.agentManager.agent.updatePosition && king.boatUnit.getWeapon().enabled);
		Assert.True(SpellManager.instance.isAllowedToInvoke(TeamLayerManager.Hostility.Friendly));

		// Courage: a brave boat's lethal hit is taken by an invincible spell of courage, which sinks it at its end.
		PassiveSpellManager.instance.courageBuff = Fleet.Buff<BuffCourageInvincible>("Courage", 9, 1f, b => b.percentBonusAtk = 50f);
		gunner.activeBravery();
		fleet.Hit(gunner, enemy, 500f);
		Assert.Equal((100f, 10000f, 50f), (gunner.health, gunner.bonusShieldPercent, gunner.bonusAtkPercent));
		fleet.Hit(gunner, enemy, 500f);
		Assert.Equal(100f, gunner.health);
		EngineLoop.Seconds(1.1f);
		Assert.Equal(0f, gunner.health);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LevelBoostsRaiseTheKingsAndTheBoatsStatsByLevel() {
		BattleBoatsManager battle = BattleBoatsManager.instance;
		battle.HPMaxShipsBoost = 10f;
		battle.HPMaxBoost = 1.1f;
		battle.DPSBoost = 1.5f;
		enemy.boatUnit.GetComponent<ShipData>().ship.level = 3;
		enemy.GetComponent<StatsManager>().initializeLevelBoost(50f);
		Assert.Equal((130f, 65f), (enemy.maxHealth, enemy.health));

		king.boatUnit.GetComponent<ShipData>().ship.level = 3;
		king.GetComponent<StatsManager>().initializeLevelBoost(100f, true);
		Assert.Equal(300f * 1.21f, king.maxHealth, 2);
		Assert.Equal(20f * 1.5f * 1.5f * 1.5f, king.boatUnit.getWeapon().dps, 2);
		// Boosts only touch the side they are meant for.
		enemy.GetComponent<StatsManager>().initializeLevelBoost(100f, true);
		Assert.Equal(130f, enemy.maxHealth);
	}

	[Fact]
	public void InvisibilityLeavesADecoyThatTheEnemyMustAttackAndThatSinksWithItsBombWhenItEnds() {
		GameObject decoy = fleet.Boat(Ship.ShipType.gunner, Fleet.Gun<WeaponHero>("DecoyGun", 0f, 1f, 10f, fleet.shell), 100f);
		GameObject agent = decoy.GetComponent<BoatUnit>().agentManager.gameObject;
		Object.DestroyImmediate(agent.GetComponent<SinkableComponent>());
		SinkableComponentLeurre sink = agent.AddComponent<SinkableComponentLeurre>();
		sink.boatUnit = decoy.GetComponent<BoatUnit>();
		sink.bomb = EngineLoop.Prefab("Bomb");
		sink.bomb.AddComponent<ProjectileBomb>();
		sink.bomb.AddComponent<Rigidbody>();
		sink.velocity = 10f;
		sink.sinkSplash = EngineLoop.Prefab("Splash");
		GameObject effect = EngineLoop.Prefab("Smoke");
		GameObject invisibility = Fleet.Buff<BuffInvisibility>("Invisibility", 40, 2f, b => {
			b.leurre = decoy;
			b.effectOnInvoclvl1 = b.effectOnInvoclvl2 = b.effectAppear = b.effectOnOtherBoat = effect;
			b.damageLeurre = 200f;
			b.percentDamageLeurre = 25f;
			b.rangeBombLeurre = 500f;
			b.level = 3;
		});

		gunner.health = 60f;
		gunner.applyBuff(invisibility);
		EngineLoop.Frames(3);
		CombatComponent clone = Object.FindObjectsOfType<CombatComponent>().Single(c => c.isLeurre);
		Assert.Equal((60f, TeamLayerManager.Hostility.Friendly), (clone.health, clone.team));
		Assert.True(enemy.boatUnit.agentManager.isForcedToAttackClone);
		Assert.Contains(clone, enemy.boatUnit.agentManager.enemies);

		// At the buff's end the decoy sinks and its bomb, thrown up, hurts the enemy as it falls
		// (200 x 25%).
		EngineLoop.Seconds(6f);
		Assert.True(clone == null);
		Assert.False(enemy.boatUnit.agentManager.isForcedToAttackClone);
		Assert.Equal(50f, enemy.health);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ASunkBoatIsResurrectedWhileItsSideCanThenSinksAndLeavesSwimmersOrAFloat() {
		PassiveSpellManager.instance.rezLeft[0] = 1;
		PassiveSpellManager.instance.rezDelay = 1f;
		SinkableComponent sinkable = gunner.boatUnit.agentManager.GetComponent<SinkableComponent>();
		sinkable.sinkSwimmer = EngineLoop.Prefab("Swimmer");
		sinkable.sinkSwimmer.AddComponent<SwimmerEffect>();
		GameObject floatPrefab = EngineLoop.Prefab("Float");
		FlotteurEffect floatEffect = floatPrefab.AddComponent<FlotteurEffect>();
		floatEffect.kingFlotteur = Fleet.Child(floatPrefab, "KingFloat");
		floatEffect.kingFlotteur.AddComponent<BoatModel>();
		floatEffect.normalFlotteur = Fleet.Child(floatPrefab, "Float");
		floatEffect.normalFlotteur.AddComponent<BoatModel>();
		sinkable.sinkFlotteur = floatPrefab;

		fleet.Hit(gunner, enemy, 500f);
		EngineLoop.Frames(2);
		Assert.True(sinkable.isBeingResurected);
		EngineLoop.Seconds(1.1f);
		Assert.Equal((50f, false), (gunner.health, sinkable.isBeingResurected));

		var sunk = new List<Ship>();
		Events.instance.ShipSunk += s => sunk.Add(s);
		fleet.Hit(gunner, enemy, 500f);
		EngineLoop.Frames(2);
		Assert.Single(sunk);
		Assert.True(gunner == null);
		Assert.True(Object.FindObjectsOfType<SwimmerEffect>().Length + Object.FindObjectsOfType<FlotteurEffect>().Length > 0);
		Assert.True(BoatStatistic.getEveryboats(TeamLayerManager.Hostility.Friendly).Single(b => b.shipType == Ship.ShipType.gunner).isDead);
		Assert.Empty(Debug.errors);
	}
}
