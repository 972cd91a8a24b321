/*
 * Each test starts from the constructor's battle, with the level put in BigDB and the spells and
 * buttons built inside GoToCampaign's callback, before the battle's Start. The boats are then
 * stopped and looked up by side and type, and casts go through BattleUI.invokeSpell with the
 * button found by name. The tests step EngineLoop and read the boats' health, mana and bonuses.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The kings' active spells cast in a campaign battle: what each cast gives and to whom, and its
// cooldown. The player's king and gunner; one enemy gunner within the spells' range, one beyond.
public class BattleCastTests : Scene
{
	readonly CombatComponent king, gunner, near, far;

	public BattleCastTests() {
		StartGame();
		var fleet = new Fleet();
		// The enemies stand at z 50 and z 400, so the split at z 200 below finds exactly one of
		// each.
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 50), Fleet.Enemy("e2", "gunner", 0, 400));
		fleet.Grid(("h0", 4), ("g1", 3));
		Player.instance.hero = new Hero(Player.instance.ships[0], "0,5,6,8", "1,1,1,1");
		fleet.GoToCampaign(1, () => {
			Spell(SpellManager.SpellName.berserk, 40f, 25f, EffectSpell.Side.OwnBoats, Fleet.Buff<BuffBerserk>("Berserk", 101, 8f, b => b.percentAtkSpeedUp = 30f));
			Spell(SpellManager.SpellName.doteffect, 30f, 15f, EffectSpell.Side.EnemiesInRange, Fleet.Buff<BuffDotEffect>("Dot", 104, 6f, b => b.dps = 60f));
			GameObject meteor = Fleet.Shot("DeathMeteor");
			(meteor.GetComponent<Projectile>().damage, meteor.GetComponent<Projectile>().dmgIsPercent) = (40f, true);
			Spell(SpellManager.SpellName.deathmeteor, 100f, 10000f, EffectSpell.Side.EnemiesInRange, meteor);
			Spell(SpellManager.SpellName.healthpack, 50f, 20f, EffectSpell.Side.OwnBoats, Fleet.Buff<BuffHeal>("Heal", 107, 3f, b => b.heal = 30f));
		});
		fleet.Still();
		king = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.hero);
		gunner = fleet.Boat(TeamLayerManager.Hostility.Friendly, Ship.ShipType.gunner);
		var enemies = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Select(s => s.GetComponent<BoatUnit>().combatComponent).ToList();
		// Single throws unless exactly one enemy lies on each side of z 200.
		near = enemies.Single(e => e.transform.position.z < 200f);
		far = enemies.Single(e => e.transform.position.z > 200f);
	}

	// An active spell's prefab and the player's button: its mana, cooldown, and what its cast gives to whom.
	internal static void Spell(SpellManager.SpellName name, float mana, float cooldown, EffectSpell.Side side, GameObject effect) {
		// Inside this class the simple name Spell means this method, so the type needs global::.
		EffectSpell spell = Fleet.Spell<EffectSpell>(name, global::Spell.SpellType.Active, mana);
		spell.cooldown = cooldown;
		spell.effects.Add(new EffectSpell.Effect { side = side, prefab = effect });
		SpellManager.instance.allSpells.Add(spell.gameObject);
		Fleet.Button(name);
	}

	internal static void Cast(SpellManager.SpellName name) {
		// The cast goes through the UI as a tap would, so mana, cooldown and error text are
		// applied.
		BattleUI.instance.invokeSpell(BattleUI.instance.getButton(name));
	}

	[Fact]
	public void TwoSpellsPutTheirBuffsOnTheirSideForTheirLength() {
		// Berserk: +30% attack speed on the king's boats for 8 s. Dot: 60 damage over 6 s on the
		// enemies within range.
		Cast(SpellManager.SpellName.berserk);
		Cast(SpellManager.SpellName.doteffect);
		// The asserts here and in the cooldown test put the king's mana at 150 before a cast: 150
		// - 40 - 30 = 80.
		Assert.Equal((30f, 30f, 0f, 80f), (king.bonusAtkSpeedPercent, gunner.bonusAtkSpeedPercent, near.bonusAtkSpeedPercent, king.mana));
		EngineLoop.Seconds(6.1f);
		float hurt = near.health;
		// 60 damage over 6 s takes a 100-health boat to about 40; the range allows for frame
		// edges.
		Assert.InRange(hurt, 39f, 41f);
		Assert.Equal((100f, 30f), (far.health, gunner.bonusAtkSpeedPercent));
		EngineLoop.Seconds(2f);
		// At 8.1 s berserk has ended, and near's health holds because the dot is gone.
		Assert.Equal((0f, 0f, hurt), (king.bonusAtkSpeedPercent, gunner.bonusAtkSpeedPercent, near.health));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ADamageSpellHitsTheEnemiesInRange() {
		// The meteor: 40% of each boat's health within range, once a battle.
		Cast(SpellManager.SpellName.deathmeteor);
		Assert.Equal((60f, 100f, 100f), (near.health, far.health, gunner.health));
		Assert.Contains(TestCombatLogger.instance.actions, a => a.text == "deals damage (40 %)");
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATapDuringTheCooldownIsRefusedWhileTheButtonCountsDown() {
		SpellButton button = BattleUI.instance.getButton(SpellManager.SpellName.healthpack);
		Cast(SpellManager.SpellName.healthpack);
		Cast(SpellManager.SpellName.healthpack);
		// The second tap is refused: one launch counted and mana charged once, 150 - 50 = 100.
		Assert.Equal((100f, 1), (king.mana, SpellManager.instance.spellLaunchedCounter[0]));
		Assert.Equal(GameLocalization.instance.Get("spellErrorCooldown"), BattleUI.instance.errorText.text);
		EngineLoop.Frame();
		Assert.Equal((true, "20"), (button.clockImage.gameObject.activeSelf, button.cooldown.text));
		EngineLoop.Seconds(5f);
		// 5 s after the cast the 20 s cooldown shows 15.
		Assert.Equal("15", button.cooldown.text);
		EngineLoop.Seconds(15f);
		Assert.False(button.clockImage.gameObject.activeSelf);
		Cast(SpellManager.SpellName.healthpack);
		Assert.Equal(2, SpellManager.instance.spellLaunchedCounter[0]);
		Assert.Empty(Debug.errors);
	}
}
