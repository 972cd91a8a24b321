using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class managing all stats and bonuses for a unit
/// Some bonus are handle aumatically by changing values directly in BaseUnitData and re-Initializing it
/// It it a mix of this bug was fix in late dev and lack of time to re-manage properly the bonus handling and stats updates
/// </summary>
public class StatsManager : MonoBehaviour {
		
	/// <summary>
	/// Values must stay 0..11 in declaration order: (int) casts index maxIndex with them, and the
	/// enum count sets its size.
	/// </summary>
	public enum StatType {
		AtkPercent = 0,
		AtkSpeedPercent,
		Critical,
		CriticalDamage,
		ShieldPercent,
		SpeedPercent,
		Range,
		Dodge,
		ReturnDamage,
		RangeAuraPercent,
		Precision,
		Handling,
	}
	
	/// <summary>
	/// Slots per stat. Slot 0 holds the unit's base value from initializeBonus and addBonus fills
	/// the others. Any slot holding 0 counts as free.
	/// </summary>
	private int maxBonusStat = 20;
	private float[] bonusAtkPercent;
	private float[] bonusAtkSpeedPercent;
	private float[] criticalHit;
	private float[] criticalDamage;
	private float[] bonusShieldPercent;
	private float[] bonusSpeedPercent;
	private float[] bonusRange;
	private float[] bonusDodge;
	private float[] bonusPercentReturn;
	private float[] percentRangeAura;
	private float[] bonusPrecision;
	private float[] bonusHandling;
	
	/// <summary>
	/// Highest slot used per stat. sum reads slots 0 to maxIndex inclusive, and entries start at 0,
	/// so slot 0 is always summed.
	/// </summary>
	private int[] maxIndex;
	
	[HideInInspector]
	public float baseMaxHP;
	private float baseRange;
	private float baseSpeed;
	private float baseHandling;
	private Dictionary<StatType, float[]> stats;
	
	private bool initialized;
	
	public float bonusPercentBaseRange;
	public float bonusPercentBaseSpeed;
	private float currentPercentSpeed;
    
    [HideInInspector]
    public int indexDomainationBonus = -1;

    [HideInInspector]
    public int altIndexDomainationBonus = -1;

    [HideInInspector]
    public int indexFearorstrategyBonus = -1;


	/// <summary>
	/// The guard lets both Unity's Start and the call from initializeBonus run without allocating
	/// twice. A second allocation would drop every stored bonus.
	/// </summary>
	void Start () {
		if(!initialized) {
			bonusAtkPercent = new float[maxBonusStat];
			bonusAtkSpeedPercent = new float[maxBonusStat];
			criticalHit = new float[maxBonusStat];
			criticalDamage = new float[maxBonusStat];
			bonusShieldPercent = new float[maxBonusStat];
			bonusSpeedPercent = new float[maxBonusStat];
			bonusRange = new float[maxBonusStat];
			bonusDodge = new float[maxBonusStat];
			bonusPercentReturn = new float[maxBonusStat];
			percentRangeAura = new float[maxBonusStat];
			bonusPrecision = new float[maxBonusStat];
			bonusHandling = new float[maxBonusStat];
		
			maxIndex = new int[System.Enum.GetValues(typeof(StatType)).Length];
			
			stats = new Dictionary<StatType, float[]>();
			stats.Add(StatType.AtkPercent, bonusAtkPercent);
			stats.Add(StatType.AtkSpeedPercent, bonusAtkSpeedPercent);
			stats.Add(StatType.Critical, criticalHit);
			stats.Add(StatType.CriticalDamage, criticalDamage);
			stats.Add(StatType.Range, bonusRange);
			stats.Add(StatType.ShieldPercent, bonusShieldPercent); 
			stats.Add(StatType.SpeedPercent, bonusSpeedPercent);
			stats.Add(StatType.Dodge, bonusDodge);
			stats.Add(StatType.ReturnDamage, bonusPercentReturn);
			stats.Add(StatType.RangeAuraPercent, percentRangeAura);
			stats.Add(StatType.Precision, bonusPrecision);
			stats.Add(StatType.Handling, bonusHandling);
			
			initialized = true;
		}
	}
	
	/// <summary>
	/// Boost stats with the level (life, regen, dmg per sec, crit and dmg max)
	/// </summary>
	/// <param name="lifePercent">the life percent you wanna set in a second time (100 = full hp)</param>
	/// <param name="heroOnly">to boost only hero (player hero standing)</param>
    public void initializeLevelBoost(float lifePercent = 100f, bool heroOnly=false) {
		//level boost
		CombatComponent current = GetComponent<CombatComponent>();

		// Only a hero with heroOnly set, or a non-hero without it, is boosted. The other two
		// combinations do nothing.
		if (heroOnly && current.type == Ship.ShipType.hero){
			// Level is capped at 30 and the boosts below compound per level: with HPRegenBoost
			// 1.05 at level 10, regen is multiplied by 1.05^10, about 1.63.
			int levelBoostUsedForBoost = Mathf.Clamp(current.boatUnit.GetComponent<ShipData>().ship.level,0,30);


			current.healthRegenPerSecond = current.healthRegenPerSecond * Mathf.Pow(BattleBoatsManager.instance.HPRegenBoost, levelBoostUsedForBoost);
			// Mana regen grows linearly and stops counting levels past 10.
			current.manaRegenPerSecond = current.manaRegenPerSecond + BattleBoatsManager.instance.ManaRegenBoost * Mathf.Clamp(levelBoostUsedForBoost, 0, 10);
			current.boatUnit.GetComponent<BoatUnit>().getWeapon().dps = current.boatUnit.getWeapon().dps * Mathf.Pow(BattleBoatsManager.instance.DPSBoost, levelBoostUsedForBoost);
				
				
			current.criticalHit = current.criticalHit * Mathf.Pow(BattleBoatsManager.instance.CritChanceBoost, levelBoostUsedForBoost);
			// Uses level minus 1, so a level 1 hero gets no max HP boost.
			current.maxHealth = current.maxHealth*Mathf.Pow(BattleBoatsManager.instance.HPMaxBoost, Mathf.Clamp(levelBoostUsedForBoost-1,0,999));


			//resetting hp
			current.health = current.maxHealth;
			current.modifyHealth(0);

		}
		else if (!heroOnly && current.type != Ship.ShipType.hero){
			// Saved before the research call so the level can be restored at the end.
			int saveLevel = current.boatUnit.GetComponent<ShipData>().ship.level;

			ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.solucky,
			                                                     current.boatUnit.GetComponent<TeamLayerManager>().team,
			                                                     current.boatUnit.gameObject);

			// Read after the research call, so any level that call set is the one the boost uses.
			int levelBoostUsedForBoost = current.boatUnit.GetComponent<ShipData>().ship.level;
            // Recorded before the sabotage and level boosts are added.
            baseMaxHP = current.maxHealth;
            if (current.boatUnit.GetComponent<ShipData>().ship.id.Contains("a"))
            {
                // getBonus is used as a fraction here: 0.1 adds 10% max HP and 10 to the attack
                // percent.
                current.maxHealth = current.maxHealth + current.maxHealth * ServerResearchHandler.instance.getBonus("sabotage");
                addBonus(StatType.AtkPercent, ServerResearchHandler.instance.getBonus("sabotage") * 100);
            }
            
            // Linear, with HPMaxShipsBoost as percent per level, applied on top of sabotage: 1000
            // HP, boost 2, level 5 gives 1100.
            current.maxHealth += current.maxHealth * BattleBoatsManager.instance.HPMaxShipsBoost * levelBoostUsedForBoost / 100f;
                                 

		
			//resetting hp
			current.health = current.maxHealth;

		
			//life percent
			if (lifePercent < 100f){
				// A value of 100 or more leaves the ship at full health.
				current.health *= (lifePercent/100f);
			}
		

		
			//init hp
			current.modifyHealth(0);
			//restore temporary level (for the healthbar and stuff)
			current.boatUnit.GetComponent<ShipData>().ship.level = saveLevel;
		}
	}
	
	/// <summary>
	/// Initializes the bonus.
	/// </summary>
	public void initializeBonus() {
		CombatComponent current = GetComponent<CombatComponent>();
		
		//initialize temporary bonus
		Start();
		
		//inialize attack bonus
		stats[StatType.AtkPercent][0] = current.bonusAtkPercent;
		
		//initialize atk speed bonus
		stats[StatType.AtkSpeedPercent][0] = current.bonusAtkSpeedPercent;
		
		//initialize critical bonus
		if (current.type == Ship.ShipType.gunner) {
			// Gunners store crit minus 1 because applyBonus adds 1 back after dividing the sum by
			// 3.
			stats[StatType.Critical][0] = current.criticalHit-1;
			applyBonus(StatType.Critical);
		} else {
			stats[StatType.Critical][0] = current.criticalHit;
		}
		
		//initialize critical damage bonus
		stats[StatType.CriticalDamage][0] = current.criticalDamage;
		
		//initialize range bonus
		stats[StatType.Range][0] = 0f;
        // With no weapon instance, base range comes from the prefab and the range slot stays 0.
        if (current.boatUnit.weaponSlot == null || current.boatUnit.getWeapon() == null) {
            if (current.boatUnit.getWeaponPrefab() != null)
                baseRange = current.boatUnit.getWeaponPrefab().GetComponent<SphereCollider>().radius;
        }
		else if (current.type == Ship.ShipType.flamer) {
			// special case for flamethrower
			baseRange = current.boatUnit.getWeaponPrefab().GetComponent<SphereCollider>().radius;
			// Slot 0 holds how far the instance radius exceeds the prefab radius, in percent:
			// radius 6 over prefab 4 gives 50.
			stats[StatType.Range][0] = (current.boatUnit.getWeapon().GetComponent<SphereCollider>().radius / baseRange - 1) * 100;
			applyBonus(StatType.Range);
		} else {
			baseRange = current.boatUnit.getWeapon().GetComponent<SphereCollider>().radius;
		}
		
		//initialize shield bonus
		stats[StatType.ShieldPercent][0] = current.bonusShieldPercent;
		
		//initialize speed bonus
		stats[StatType.SpeedPercent][0] = 0f;
		
		//initialize dodge
		stats[StatType.Dodge][0] = current.percentDodge;
		
		//initialize return damage
		stats[StatType.ReturnDamage][0] = current.damagePercentReturn;
		
		//initialize vision radius bonus
		stats[StatType.RangeAuraPercent][0] = current.percentRangeAura;
		
		//initialize precision bouns
		stats[StatType.Precision][0] = current.missPercent;
		
		//initialize handling bonus
		stats[StatType.Handling][0] = 0f;
		
		// Speed and handling bonuses scale from these values, so initializeBonus must run before
		// any SpeedPercent or Handling bonus is applied. Until then both are 0 and applying either
		// sets the agent value to 0.
		baseSpeed = current.boatUnit.agentManager.agent.speed;
		baseHandling = current.boatUnit.agentManager.agent.angularSpeed;
	}
	
    /// <summary>
    /// Applies the bonus on the solo stat.
    /// </summary>
    /// <param name="type">Type Stat.</param>
	private void applyBonus(StatType type) {
		CombatComponent current = GetComponent<CombatComponent>();
		switch (type) {
			case StatType.AtkPercent:
				current.bonusAtkPercent = sum(StatType.AtkPercent);
				break;
			case StatType.AtkSpeedPercent:
				current.bonusAtkSpeedPercent = sum(StatType.AtkSpeedPercent);
				break;
			case StatType.Critical:
				if (current.type == Ship.ShipType.gunner) {
					// Gunner crit is 1 plus a third of the sum: a sum of 0.6 gives 1.2.
					current.criticalHit = 1f + sum(StatType.Critical)/3f;
				}
				else if (current.type == Ship.ShipType.artillerie || current.type == Ship.ShipType.support || current.type == Ship.ShipType.kamikaze)
				{
					//BATTLE SHIPS DO NOT APPLY CRIT BOOST ON MACHINES -> because boost is internal
					current.criticalHit = current.criticalHit;
				}
				else if (current.type == Ship.ShipType.sniper) {
					// Snipers get half the summed crit.
					current.criticalHit = sum(StatType.Critical)/2f;
				} else {
					current.criticalHit = sum(StatType.Critical);
				}
				break;
			case StatType.CriticalDamage:
				current.criticalDamage = sum(StatType.CriticalDamage);
				break;
			case StatType.ShieldPercent:
				current.bonusShieldPercent = sum(StatType.ShieldPercent);
				break;
			case StatType.SpeedPercent:
				currentPercentSpeed = sum(StatType.SpeedPercent)/100f;
				if (currentPercentSpeed >= 0) {
					// A positive bonus scales linearly: base 10 at +50% gives 15. Capped at 120.
					current.boatUnit.agentManager.agent.speed = Mathf.Clamp(baseSpeed + baseSpeed*currentPercentSpeed, 0f, 120f);
				} else {
					// A negative bonus divides instead, so speed never reaches 0: base 10 at -50%
					// gives 10/1.5, about 6.67, and at -100% gives 5.
					current.boatUnit.agentManager.agent.speed = Mathf.Clamp(baseSpeed/(1-currentPercentSpeed), 0f, 120f);
				}
				break;
			case StatType.Range:
				if (current.type == Ship.ShipType.flamer) {
					// Flamers get half the range effect: base 4 with a sum of 50 gives 5.
					current.boatUnit.getWeapon().GetComponent<SphereCollider>().radius = Mathf.Clamp(baseRange + baseRange * sum(StatType.Range)/200, 0f, Mathf.Infinity);
				}
				else if (current.type == Ship.ShipType.kamikaze)
				{          
                    // Kamikaze range ignores every range bonus.
                    current.boatUnit.getWeapon().GetComponent<SphereCollider>().radius = baseRange;
                } else {
					current.boatUnit.getWeapon().GetComponent<SphereCollider>().radius = Mathf.Clamp(baseRange + baseRange * sum(StatType.Range)/100, 0f, Mathf.Infinity);
				}
				break;
            case StatType.Dodge:
				current.percentDodge = sum(StatType.Dodge);
				break;
			case StatType.ReturnDamage:
				current.damagePercentReturn = sum(StatType.ReturnDamage);
            break;
            case StatType.RangeAuraPercent:
				current.percentRangeAura = sum(StatType.RangeAuraPercent);
				break;
			case StatType.Precision:
				current.missPercent = sum(StatType.Precision);
				break;
			case StatType.Handling:
				// Same linear scaling as range, with no upper cap.
				current.boatUnit.agentManager.GetComponent<NavMeshAgent>().angularSpeed =  Mathf.Clamp(baseHandling + baseHandling * sum(StatType.Handling)/100, 0f, Mathf.Infinity);
				break;
		}
	}
	
	/// <summary>
	/// Adds a bonus.
	/// </summary>
	/// <returns>The bonus.</returns>
	/// <param name="type">Type.</param>
	/// <param name="amount">Amount.</param>
	public int addBonus(StatType type, float amount) {
		int index = -1;
		// Zero is never stored because a zero slot reads as free. The method returns -1 then, and
		// also when all 20 slots are taken, though the sum is still reapplied in that case.
		if (amount != 0) {
			for (int i = 0; i < maxBonusStat; i++) {
				if (stats[type][i] == 0) {
					stats[type][i] = amount;
					index = i;
					break;
				}
			}
			
			// maxIndex only grows here. Callers must keep the returned index to delete the bonus
			// later.
			if (maxIndex[(int) type] < index) {
				maxIndex[(int) type] = index;
			}
		
			applyBonus(type);
		}
		return index;
	}
	
	/// <summary>
	/// Deletes the bonus.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="index">Index.</param>
	public void deleteBonus(StatType type, int index) {
		//set value to neutral to avoid errors in sum function.
		if (index != -1) {
			// Zeroing keeps the slot inside the summed range while adding nothing.
			stats[type][index] = 0;
		}
		
		//decrease maxIndex if max slot index used
		if (maxIndex[(int)type] == index) {
			// Drops by one only when the top slot is removed, so zeroed slots below it stay in
			// range. Deleting slot 0 while it is the top makes maxIndex -1, and sum then returns
			// 0.
			maxIndex[(int)type]--;
		}

		applyBonus(type);
	}
	
	/// <summary>
	/// Sum the specified type.
	/// </summary>
	/// <param name="type">Type.</param>
	public float sum(StatType type) {
		float sum = 0;
		for (int i = 0; i <= maxIndex[(int)type]; i++) {
				sum = sum + stats[type][i];
		}
		return sum;
	}
}
