using UnityEngine;

/// <summary>
/// A spell of a king, one object per spell and team in a battle (SpellManager.initSpells): its
/// name, kind, mana cost and level, the king who casts it and, for the player, its button.
/// call() is the cast; SpellManager.invokeSpell checks and pays for it first.
/// </summary>
public class Spell : MonoBehaviour
{
	public enum SpellType { Active, Aura, Passive }
	public enum SpellCategory { Offensive, Defensive }

	public SpellManager.SpellName spellName;
	public SpellType type;
	public SpellCategory category;
	public Sprite icon;
	public float manaCost;
	// The king's level from which the spell can be learned.
	public int availableAt;

	[HideInInspector]
	public int level;
	[HideInInspector]
	public TeamLayerManager.Hostility team;
	[HideInInspector]
	public CombatComponent hero;
	[HideInInspector]
	public SpellManager manager;
	// The player's button for this spell; null for the enemy's spells.
	[HideInInspector]
	public SpellButton buttonAssociated;
	// Casts so far in this battle.
	[HideInInspector]
	public int castCount;

	private bool manaBlocked;

	protected void Start()
	{
		if (manager == null)
			manager = SpellManager.instance;
	}

	/// <summary>
	/// The player's button shows when the king lacks the mana for the spell.
	/// </summary>
	protected void Update()
	{
		if (buttonAssociated == null || hero == null)
			return;
		bool lacking = !manager.canBeLaunched(manaCost, team);
		if (lacking != manaBlocked) {
			manaBlocked = lacking;
			if (lacking)
				buttonAssociated.block(true);
			else
				buttonAssociated.unblock(true);
		}
	}

	/// <summary>
	/// The cast: counted and written in the battle's journal.
	/// </summary>
	public virtual void call()
	{
		castCount++;
		TestCombatLogger.instance.logAction(hero, null, hero, manaCost, "casts " + spellName + " level " + level);
	}

	/// <summary>
	/// Whether the spell was cast in this battle.
	/// </summary>
	public virtual bool isUsed()
	{
		return castCount > 0;
	}

	/// <summary>
	/// Tells the player why the spell cannot be cast now: still cooling down, or not enough mana.
	/// </summary>
	public void showError(bool cooldown, bool mana)
	{
		if (team != TeamLayerManager.Hostility.Friendly || BattleUI.instance == null)
			return;
		if (mana)
			BattleUI.instance.showError(GameLocalization.instance.Get("spellErrorMana"));
		else if (cooldown)
			BattleUI.instance.showError(GameLocalization.instance.Get("spellErrorCooldown"));
	}
}
