/*
 * Tracks a ship's health, mana and gunner shield in battle and resolves every projectile that
 * touches it. OnTriggerEnter decides between dodge and hit, then sends damage or healing through
 * damage, damagePercent or heal. Damage passes through applyShield and applyDamages (per-hit cap,
 * avoid roll, voudou puppet, bravery, clemency) before modifyHealth clamps health and refreshes
 * the lifebar. After each hit, passive researches fire through ResearchesEffectManager, while the
 * capacities methods toggle the private flags those steps read. Start must run first, because it
 * creates researchesTriggers and activeBuffs, and Update handles regeneration and sends sink once
 * health reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CombatComponent : MonoBehaviour {

	[HideInInspector]
	public TeamLayerManager.Hostility team;
	[HideInInspector]
	public Ship.ShipType type;
	public BoatUnit boatUnit;
	public float maxHealth = 100f;
	public float health;
	public float healthRegenPerSecond = 2f;
	public float maxMana = 150f;
	public float mana;
	public float manaRegenPerSecond = 4;
	/// <summary>
	/// Absorbs damage in applyShield only while the gunner shield is active, and it never goes
	/// below zero.
	/// </summary>
	public float shield;
	public bool isAllowedToRegen = false;
	public bool canRecover = true;
	public float accuracy = 100f;
	public float criticalHit = 1f;
	public float criticalDamage = 3f;
	/// <summary>
	/// Upper bound on the percent used by damagePercent and damagePercentCurrent when unPenetrable
	/// is set.
	/// </summary>
	public float maxPercentDamage = 10f;
	public bool isLeurre = false;
	public float bonusAtkPercent;
	public float bonusAtkSpeedPercent;
	/// <summary>
	/// Percent cut on incoming damage. With 25, a hit of 40 becomes 30. At 100 or more every hit
	/// drops to 0, brut ones included.
	/// </summary>
	public float bonusShieldPercent;
	public float bonusIntelPercent;
	public float bonusIntelSpeedPercent;
	public float percentDodge = 0f;
	/// <summary>
	/// On a dodge, this percent of the projectile's damage is dealt back to its launcher.
	/// </summary>
	public float damagePercentReturn = 0f;
	public float percentRangeAura = 0f;
	/// <summary>
	/// Set by a successful deflect roll and cleared only when a dodge is handled. It therefore
	/// stays set through a hit from a projectile that cannot be dodged.
	/// </summary>
	private bool forcedDodge = false;
	public bool unPenetrable = false;
	public bool cantBeHealed = false;
	[HideInInspector]
	public bool notInBoundaries;
	[HideInInspector]
	public bool definitlyInBoundaries;
	public float missPercent;
	[HideInInspector]
	public bool overpowered;
	/// <summary>
	/// Percent bonus on every heal: heal(20) with 50 restores 30.
	/// </summary>
	public float efficientHeals;
	
	[HideInInspector]
	public int spellCount;
	[HideInInspector] 
	public AgentManager agent;
	private bool isBrave;
	private bool isUnderBravery;
	private bool blockCapacities;
	private bool getShieldMaxDamage;
	/// <summary>
	/// Per-hit cap as a percent of maxHealth, used while the max-damage shield or unPenetrable is
	/// on. Start sets 10 for unPenetrable ships, and giveMaxDamageShield overwrites it.
	/// </summary>
	private float maxDamageAllowed;
	private bool canAvoidDamage;
	private float chanceAvoidDamage;
	private bool intoVoudou;
	private GameObject voudou;
	private bool useOneLastChance;
	private bool gunnerShieldActive;
	private ProtectiveShellController shellController;
	private Vector3 baseSizeShrink;
	public bool isUnaffectedByBuffs;
	private bool reduceFarDamages;
	private float minFarDamageReduction;
	private float maxFarDamageReduction;
	private float minDistanceReduction;
	private float maxDistanceReduction;
	/// <summary>
	/// Buff IDs treated as movement buffs that setCanDodgeMoveBuff lets this ship block.
	/// </summary>
	private int[] buffDeplacement;
	private bool canDodgeMoveBuff;
	private float chanceDodgeMoveBuff;
	/// <summary>
	/// Time.time of the last blocked movement buff.
	/// </summary>
	private float lastMoveImmune;
	private bool hasLaunchSpecialTraining;
	private bool isUnderClemency;
	/// <summary>
	/// Starting health when above zero; otherwise Start fills health to maxHealth.
	/// </summary>
	public float hpAtStart;
	public ReserchesTriggers researchesTriggers;
	/// <summary>
	/// Spread for impact effects: x and z are half-widths around the ship, and y is the height
	/// range above minimumHeightImpact.
	/// </summary>
	public Vector3 ZoneImpactProjectile;
	public float minimumHeightImpact = 0f;
	/// <summary>
	/// applyBuff looks up buffs here by buffID to decide whether to add, restart or ignore a buff.
	/// </summary>
	public List<Buff> activeBuffs;
	private Buff currentBuff;
	private bool isAlreadyBuffedWithThis = false;

	/// <summary>
	/// Reads team, ship type and agent from boatUnit, so boatUnit must be assigned.
	/// </summary>
	void Start () {
		team = boatUnit.GetComponent<TeamLayerManager>().team;
		type = boatUnit.GetComponent<ShipData>().ship.type;
		agent = boatUnit.agentManager;

		// The tutorial treats every ship as a lazer, whatever its ShipData says.
		if(BattleBoatsManager.instance.isTutorial)
			type = Ship.ShipType.lazer;

		researchesTriggers = new ReserchesTriggers();
		researchesTriggers.team = team;

		if (hpAtStart <= 0)
			health = maxHealth;
		else
			health = hpAtStart;

		mana = maxMana;

		// Only friendly heroes regenerate from the start; Update reads isAllowedToRegen.
		if( team == TeamLayerManager.Hostility.Friendly && type == Ship.ShipType.hero){
            isAllowedToRegen = true;
            applyManaCost(0);
        }

		if (boatUnit.getLifebar() != null) {
			boatUnit.getLifebar().updateLifebar(health / maxHealth, false);
		}

		if (unPenetrable)
		{
			maxDamageAllowed = 10f;
		}

		activeBuffs = new List<Buff>();

		gameObject.layer = LayerMask.NameToLayer(boatUnit.GetComponent<TeamLayerManager>().getCombatBoatLayer());

		saveBaseSizeShrink();

		// OnDestroy removes this handler, so the shared event stops calling a destroyed component.
		Events.instance.BattleStartEvent += onBattleStart;
	}

	void Update () {

        // Sends sink every frame while health stays at or below zero, not just once.
        if (health <= 0) 
			SendMessageUpwards("sink");

		if (isAllowedToRegen) {
			if (health < maxHealth) {
				// Regeneration goes through heal, so cantBeHealed stops it and efficientHeals
				// raises it.
				heal(healthRegenPerSecond * Time.deltaTime);
			}
            if (type == Ship.ShipType.hero && mana < maxMana && canRecover)
			{
                // A negative cost adds mana: 4 per second over a 0.02 s frame restores 0.08.
                applyManaCost(-manaRegenPerSecond * Time.deltaTime);
			}
		}
    }


	
	void OnDestroy()
	{
		Events.instance.BattleStartEvent -= onBattleStart;
	}
	
	private void onBattleStart()
	{
		// A ship still outside the drag area when the battle starts is taken out of play, unless
		// it is marked definitely inside or the battle is the tutorial.
		if(!DragRoot.instance.isInsideBoundaries(transform.position))
		{
			disableIfNotInsideBoudaries();
		}
	}

	


	#region Physic Calculation
	/// <summary>
	/// Handles one projectile contact in this order: dodge test, damage or heal, passive
	/// researches, impact effect, splash, bounce, destruction, then buffs.
	/// </summary>
	void OnTriggerEnter(Collider other) {

		Projectile proj = other.GetComponent<Projectile>();

		if (proj != null) {
			// Rolled before the dodge test, so a successful deflect turns this same hit into a
			// dodge.
			applyPassiveResearches();
			// Dead projectiles, a percentDodge roll (15 gives a 15% chance) or a forced dodge make
			// the hit miss, unless the projectile cannot be dodged.
			bool dodge = ((proj.isDeadProjectile)  || Random.Range(0f,100f) < percentDodge || forcedDodge) && !proj.cantBeDodged;
			// An ignoreTarget projectile passes through its own target, and a specialForTarget
			// projectile hits only its target.
			bool canBeHited = (!proj.ignoreTarget || (proj.ignoreTarget && proj.target != this )) && (!proj.specialForTarget || (proj.specialForTarget && proj.target == this ));
			if (proj.launcher != this && canBeHited && !dodge) 
			{
				// onlyOneShot projectiles take effect once; hasAlreadyShot is set further down.
				if(!proj.onlyOneShot || (proj.onlyOneShot && !proj.hasAlreadyShot))
				{
					// mustKill kills any non-hero outright. A hero instead takes damage multiplied
					// by criticalDamageFactor, unless the hit is already critical.
					if (proj.mustKill && type != Ship.ShipType.hero) {
						TestCombatLogger.instance.logAction(proj.launcher,proj,this,health,"killed by a One Shot");
						kill ();
					} else 
					{

						if(proj.mustKill && type == Ship.ShipType.hero && !proj.isCriticalHit)
							proj.damage *= proj.criticalDamageFactor;

						// Lowers proj.damage on the projectile object itself before the damage is
						// applied.
						if(reduceFarDamages) reduceFarDamage(ref proj);
	
						// Percent projectiles scale with maxHealth, so 5 on a 400 HP ship is 20.
						if(proj.dmgIsPercent) 
						{
							if (proj.isHeal) {
								TestCombatLogger.instance.logAction(proj.launcher,proj,this,Mathf.Clamp(proj.damage * maxHealth/100 - proj.damage * maxHealth/100 * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity),"heals (" + proj.damage + " %)");
								healPercent(proj.damage);
							} else {
								TestCombatLogger.instance.logAction(proj.launcher,proj,this,Mathf.Clamp(proj.damage * maxHealth/100 - proj.damage * maxHealth/100 * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity),"deals damage (" + proj.damage + " %)");
								damagePercent(proj.damage);
							}
						} 
						else 
						{
							if (proj.isHeal) {
								TestCombatLogger.instance.logAction(proj.launcher,proj,this,Mathf.Clamp(proj.damage - proj.damage * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity),"heals");
		                        heal(proj.damage);
		                    } else {
								TestCombatLogger.instance.logAction(proj.launcher,proj,this,Mathf.Clamp(proj.damage - proj.damage * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity),"deals damage");
		                        damage(proj.damage);
								// Penetration then takes a percent of the remaining health as brut
								// damage. With 200 HP left and 10, that is another 20.
								if(proj.isPenetration && !unPenetrable)
								{
									damagePercentCurrent(proj.percentPenetration,true);
								}
							}
						}

						if(proj.isCriticalHit)
							ActionFeedbackManager.instance.callFeedback(GameLocalization.instance.Get("Critical"),this);

					}

					// Runs only when ResearchesEffectManager exists. A lethal hit, or any hit
					// under bravery, fires onelastchance for heroes and isawanangel when a hero
					// launched the projectile.
					if(ResearchesEffectManager.instance != null)
					{


						//ONELASTCHANCE
						if(health <= 0 || isUnderBravery)
						{
							if(type == Ship.ShipType.hero)
							{
								ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.onelastchance,team,proj.gameObject);

							}
							// An active flamer projectile explodes on a ship it finished off, but
							// not on one kept alive by bravery.
							if(!isUnderBravery && proj.launcher != null && proj.launcher.type == Ship.ShipType.flamer ) //FLAMMER
							{
								ProjectileFlamer fpro = proj.GetComponent<ProjectileFlamer>();
								if(fpro != null)
								if(fpro.isActive)
								proj.GetComponent<ProjectileFlamer>().explode(this);
							}

							if(health <= 0 || isUnderBravery)
							{
								if(proj.launcher != null && proj.launcher.type ==  Ship.ShipType.hero)
								{
									ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.isawanangel,TeamLayerManager.getOpponentToThisTeam(team),null);
								}
							}
						}


						//SPECIALTRAINING
						if(health > 0)
						{
							// Surviving ships other than kamikazes and heroes fire specialtraining
							// until they are trained; fearorstrategy fires for every survivor.
							if(type != Ship.ShipType.kamikaze && type != Ship.ShipType.hero && !isSpecialTrained())
							{
								ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.specialtraining,team,this.gameObject);
							}
							ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.fearorstrategy,team,this.gameObject);
						}

					}

					if(proj.onlyOneShot && !proj.hasAlreadyShot)
						proj.hasAlreadyShot = true;

					if(proj.effectOnImpact != null)
					{
						Quaternion rotation = proj.effectOnImpact.transform.rotation;

						// Directional impacts face back along the projectile's path; others keep
						// the effect prefab's rotation.
						if(proj.directionalImpact)
						{
							rotation = proj.transform.localRotation;
							rotation.SetLookRotation(- proj.transform.forward);
						}

						Vector3 posOnImpact = proj.transform.position;
						if(!proj.impactOnSelf){
							// Picks a random point around this ship. With ZoneImpactProjectile
							// (2,1,3) and minimumHeightImpact 0.5, x falls in ±2, y between 0.5
							// and 1.5, and z in ±3.
							Vector3 posTarget = new Vector3(Random.Range(-ZoneImpactProjectile.x,ZoneImpactProjectile.x),Random.Range(minimumHeightImpact,minimumHeightImpact + ZoneImpactProjectile.y),Random.Range(-ZoneImpactProjectile.z,ZoneImpactProjectile.z));
							posOnImpact = transform.position + posTarget;
						}
												
						GameObject projectileImpac = Instantiate(proj.effectOnImpact,posOnImpact, rotation) as GameObject;
						projectileImpac.transform.SetParent(InstancesSingleton.instance.transform);
					}

					if(proj.splashDmg) {
						// The splash deals splashDmgValue unchanged, since coef stays 1. It keeps
						// the launcher and layer and records this ship as hit.
						float coef = 1;
						GameObject go = Instantiate(proj.splashProjectile,proj.transform.position,Quaternion.identity) as GameObject;
						go.transform.SetParent(InstancesSingleton.instance.transform);
						go.GetComponent<Projectile>().damage = proj.splashDmgValue * coef;
						go.GetComponent<Projectile>().launcher = proj.launcher;
						go.GetComponent<Projectile>().gameObject.layer = proj.gameObject.layer;
						go.GetComponent<Projectile>().hit = this;
					}
					if ( proj.isBouncing) {
						proj.GetComponent<Projectile>().rebounce();
					}
					// Non-piercing projectiles stop and are destroyed on the first ship they
					// affect.
					if (!proj.piercing) {
						if (other.GetComponent<Rigidbody>() != null)
							other.GetComponent<Rigidbody>().velocity =Vector3.zero;
						proj.destroyMe();
					}
					// Each buff goes through applyBuff, which may still refuse it.
					if (proj.buffs.Length> 0) {
						foreach(GameObject buffposs in proj.buffs)
						{
							applyBuff(buffposs);
						}
					}
				}
			}

			// Runs whenever dodge is true, including for projectiles that the checks above
			// filtered out.
			if(dodge)
			{
				TestCombatLogger.instance.logAction(proj.launcher,proj,this,-1f,"dodge attack");
				forcedDodge = false;
				if (proj.isDeadProjectile) 
				{ ActionFeedbackManager.instance.callFeedback(GameLocalization.instance.Get("Miss"),this); } else { ActionFeedbackManager.instance.callFeedback(GameLocalization.instance.Get("Dodged"),this); }

				// With capacity block on, every dodge fires the ricochet passive at the launcher.
				if(blockCapacities) PassiveSpellManager.instance.launchRicochetPassive(proj.launcher);

				// On a dodge, only returnable non-piercing projectiles are destroyed; the others
				// fly on.
				if (proj.canBeReturned && !proj.piercing) {
					if (other.GetComponent<Rigidbody>() != null)
						other.GetComponent<Rigidbody>().velocity = Vector3.zero;
					proj.destroyMe();
				}
				
				// Returned damage goes through the launcher's own damage methods and shields. 50
				// damage with 20 here deals 10, or 10% of the launcher's maxHealth for percent
				// projectiles.
				if(proj!=null && proj.launcher != null)
				{
					if (proj.dmgIsPercent) {
						proj.launcher.damagePercent(proj.damage * damagePercentReturn/ 100f);
					} else 
					{
						proj.launcher.damage(proj.damage  * damagePercentReturn/ 100f);
					}
				}
			}

		}
	}
	#endregion

	private void applyPassiveResearches()
	{
		if(researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.deflect))
		{
			forcedDodge = true;
		}

	}

	#region const
	/// <summary>
	/// Does nothing under bravery or when unaffected by buffs. A new buff, or an active one flagged
	/// cantBeReset but not cantBeStacked, is cloned onto this ship. An active resettable buff
	/// restarts, and one flagged both cantBeReset and cantBeStacked is ignored.
	/// </summary>
	public void applyBuff(GameObject buff, bool destroyOriginal = false) { 
		if (!isUnderBravery && ! isUnaffectedByBuffs)
		{
			currentBuff = buff.GetComponent<Buff>();
			isAlreadyBuffedWithThis = activeBuffs.Count(c => c.buffID == currentBuff.buffID) == 0?false:true;

			// Only new movement buffs can be blocked, and only after setCanDodgeMoveBuff has
			// enabled it.
			if(!isAlreadyBuffedWithThis && canDodgeMoveBuff && buffDeplacement.Contains(currentBuff.buffID))
			{
				// For one second after a block, every movement buff is rejected without a roll. A
				// block at 10.0 s rejects one at 10.6 s, while one at 11.2 s is rolled again.
				if(lastMoveImmune + 1 <= Time.time)
				{
					// The roll is an integer from 0 to 99, so chanceDodgeMoveBuff is a percent.
					if (Random.Range(0,100) < chanceDodgeMoveBuff)
					{
						ActionFeedbackManager.instance.callFeedback(GameLocalization.instance.Get("Block"),this);
						lastMoveImmune = Time.time;
						return;
					}
				}
				else
				{
					return;
				}
			}

			if (!isAlreadyBuffedWithThis || (currentBuff.cantBeReset && !currentBuff.cantBeStacked))  {

				float f = Random.Range(0f,1f);

				// chancePercent is compared with a 0 to 1 roll, so 0.3 applies 30% of the time and
				// 1 always applies.
				if(f <= currentBuff.chancePercent)
				{
					if(this != null)
					{
						GameObject buffIns = Instantiate(buff,transform.position,Quaternion.identity) as GameObject;
						
						// The source object is destroyed only after it has been cloned.
						if (destroyOriginal) {
							Destroy (buff);
						}

						buffIns.transform.SetParent(transform);
						buffIns.GetComponent<Buff>().applyBuff(this);
					}
				}

			} 
			else if(!currentBuff.cantBeReset)
			{
				// Restarts the timer of the first active buff with this ID.
				activeBuffs.First(c => c.buffID == currentBuff.buffID).buffStart = Time.time;
			}
		}
	}

	/// <summary>
	/// brut skips bonusShieldPercent only while it is below 100. Otherwise the cut applies, clamped
	/// at 0 so it never heals. Then the gunner shield absorbs what it can: 40 with a 25% cut and 10
	/// shield leaves 20 for applyDamages.
	/// </summary>
	public void damage(float damage, bool brut = false) {
		if (brut && bonusShieldPercent < 100f) { 
			damage = applyShield(damage);
			applyDamages(-damage);
		} else { 
			float finalDamage = Mathf.Clamp(damage - damage * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity);
			finalDamage = applyShield(finalDamage);
			applyDamages(-finalDamage);
		}
		        
	}

	/// <summary>
	/// 4% of a 500 HP ship is 20 before any reductions.
	/// </summary>
	public void damagePercent(float percent, bool brut = false) {

		if (unPenetrable) {
			percent = Mathf.Clamp(percent, 0f, maxPercentDamage);
		}

		float damage = (maxHealth * percent) / 100;
        if (brut && bonusShieldPercent < 100f) { 
			damage = applyShield(damage);
			applyDamages(-damage);
        } else { 
            float finalDamage = Mathf.Clamp(damage - damage * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity);
			finalDamage = applyShield(finalDamage);
			applyDamages(-finalDamage);
        }
    }


	/// <summary>
	/// Like damagePercent but based on current health, so repeated hits shrink: 10% of 300 HP is
	/// 30.
	/// </summary>
	public void damagePercentCurrent(float percent, bool brut = false) {
		
		if (unPenetrable) {
			percent = Mathf.Clamp(percent, 0f, maxPercentDamage);
		}
		
		float damage = (health * percent) / 100;
		if (brut && bonusShieldPercent < 100f) { 
			damage = applyShield(damage);
			applyDamages(-damage);
		} else { 
			float finalDamage = Mathf.Clamp(damage - damage * bonusShieldPercent/ 100f, 0f, float.PositiveInfinity);
			finalDamage = applyShield(finalDamage);
			applyDamages(-finalDamage);
		}
	}

	/// <summary>
	/// Goes straight to modifyHealth, so shields, voudou, bravery and clemency do not apply, and
	/// the clamp brings health to 0.
	/// </summary>
	public void kill () {
		modifyHealth(-maxHealth);
	}

    /// <summary>
    /// Takes damage as a negative number. The steps run in order: per-hit cap, avoid roll, voudou
    /// puppet, bravery and clemency, then the health change.
    /// </summary>
    public void applyDamages(float finalDamage)
    {
        if (getShieldMaxDamage || unPenetrable)
        {
            // With maxHealth 1000 and maxDamageAllowed 10, a hit of 250 becomes 100.
            if (-finalDamage/maxHealth >= maxDamageAllowed/100) {
                finalDamage = -(maxDamageAllowed * maxHealth / 100);
				TestCombatLogger.instance.logAction(null,null,this,(maxDamageAllowed * maxHealth / 100),"... but only take this because of MaxDamage Shield");
            }
        }
        
        
        // chanceAvoidDamage is a percent rolled from 0 to 100.
        if (canAvoidDamage && Random.Range(0f,100f) <= chanceAvoidDamage) {
            finalDamage = 0;
			TestCombatLogger.instance.logAction(null,null,this,(0),"... but avoid this attack");
        }
        
        if(intoVoudou && voudou != null) {
            // The puppet takes the hit and returns the part that reaches this ship.
            float throughVoudou = voudou.GetComponent<VoudouShield>().giveDamage(finalDamage);
			TestCombatLogger.instance.logAction(null,null,this,throughVoudou,"... but Voudou Puppet blocks");
            finalDamage =  throughVoudou;
        }

		// Bravery and clemency are checked only while PassiveSpellManager exists and this team
		// cannot resurrect.
		if(PassiveSpellManager.instance != null && !PassiveSpellManager.instance.canRez(team)) 
		{
			// A lethal hit on a brave ship is cancelled entirely: courage fires, lifebars are
			// hidden and health stays as it was. No method in this class clears isUnderBravery.
			if(isBrave && !isUnderBravery && health <= -finalDamage) 
			{
				PassiveSpellManager.instance.launchCouragePassive(this);
				
				isUnderBravery = true;
				boatUnit.targetLifeBar.SetActive(false);
				boatUnit.getLifebar().root.SetActive(false);
				return;            
			}
			
			// Clemency is read from the opposing team's researches. At its level, its
			// chanceClemency percent can cancel a lethal hit on an ordinary ship.
			if(health <= -finalDamage && !isUnderBravery && !isBrave && type != Ship.ShipType.hero && type != Ship.ShipType.kamikaze && !isUnaffectedByBuffs)
			{
				Research clemency = ResearchesEffectManager.instance.getResearch(ResearchesEffectManager.Researches.clemency,TeamLayerManager.getOpponentToThisTeam(team),true);
				
				if(clemency != null && clemency.researchLevel > 0)
				{
					if( ResearchesEffectManager.instance.getVariable(clemency.id,"chanceClemency",clemency.researchLevel) > UnityEngine.Random.Range(0f,100f))
					{
						if(this != null)
							ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.clemency,TeamLayerManager.getOpponentToThisTeam(team),gameObject);
						
						finalDamage =0;
					}
				}
			}
		}

		modifyHealth(finalDamage);
        
        // Raised once, the first time the friendly hero falls below half health.
        if (team == TeamLayerManager.Hostility.Friendly && type == Ship.ShipType.hero && BattleBoatsManager.instance != null && !BattleBoatsManager.instance.kingUnderMidLife && health < maxHealth / 2) {
            BattleBoatsManager.instance.kingUnderMidLife = true;
        }
        
    }

	/// <summary>
	/// Acts only with the gunner shield on, which requires shellController from activeGunnerShield.
	/// With 15 shield, a hit of 40 returns 25 and empties the shield, while a hit of 10 returns 0
	/// and leaves 5. An empty shield refreshes its timer and passes the full damage.
	/// </summary>
	public float applyShield(float damage)
	{
		if (gunnerShieldActive) {

			if(shield <= 0)
			{
				shellController.refreshShieldTime();
				return damage;
			}

			float shieldDamage = Mathf.Clamp(damage - shield, 0f, float.PositiveInfinity);
			shield = Mathf.Clamp(shield - damage, 0f, float.PositiveInfinity);
			shellController.refreshShield(shield);
			return shieldDamage;
		}
		return damage;
	}

	/// <summary>
	/// Maps the clamped distance to the launcher linearly onto a percent cut. With distances 10 to
	/// 30 and cuts 0 to 50, a launcher 20 away turns 80 into 60; beyond 30 the cut stays at 50%.
	/// </summary>
	public void reduceFarDamage(ref Projectile proj)
	{
		if(proj != null && proj.launcher != null)
		{
			float distance = Mathf.Clamp(Vector3.Distance(transform.position,proj.launcher.transform.position), minDistanceReduction, maxDistanceReduction);
			float percent = Mathf.Lerp(minFarDamageReduction,maxFarDamageReduction, (distance - minDistanceReduction) / (maxDistanceReduction - minDistanceReduction)) ;
			proj.damage = proj.damage * (1 - percent/100);
		}
	}

	/// <summary>
	/// cantBeHealed blocks regeneration, heal projectiles and healPercent alike.
	/// </summary>
	public void heal(float damage) {
		if (cantBeHealed) {
			return;
		}
		modifyHealth(damage + (damage) * (efficientHeals/100f));
	}

	public void healPercent(float percent) {
		float damage = (maxHealth * percent) / 100;
		heal (damage);
		
	}
	public void energyRecover(float damage) {
		applyManaCost(-damage);
	}

	public void energyPercentRecover(float percent) {
		// 20% of 150 mana restores 30.
		float val = (maxMana * percent) / 100;
        applyManaCost(-val);
    }

	/// <summary>
	/// Clamps health to 0 through maxHealth, so overheal and overkill are dropped, then updates the
	/// lifebar when one exists.
	/// </summary>
	public void modifyHealth(float val, bool hideHighDamageBar = false) {

        health = Mathf.Clamp(health + val,0, maxHealth);
		if( boatUnit.getLifebar() == null) {
            return ;
        }

		boatUnit.getLifebar().updateLifebar(health / maxHealth, hideHighDamageBar);
	}

	/// <summary>
	/// A positive cost spends mana and a negative one restores it; both are clamped to 0 through
	/// maxMana.
	/// </summary>
	public void applyManaCost(float cost) {
		mana = Mathf.Clamp(mana - cost,0, maxMana);
	}

	/// <summary>
	/// Runs the hit logic without a physics contact. The object needs a Collider, because
	/// OnTriggerEnter reads the Projectile through it.
	/// </summary>
	public void forceTrigger (GameObject proj) {
		OnTriggerEnter(proj.GetComponent<Collider>());
	}
	#endregion

	#region capacities


	public void activeBravery()
	{
		isBrave = true;
	}
	
	public void disableBravery()
	{
		isBrave = false;
	}

    public void enableCapacityBlock() {
        blockCapacities = true;
    }

    public void disableCapacityBlock() {
        blockCapacities = false;
    }

	/// <summary>
	/// Sets the blocked flag on researchesTriggers, which applyPassiveResearches rolls through.
	/// </summary>
	public void lockCapacities() {
		researchesTriggers.blocked = true;
	}
	
	public void unlockCapacities() {
		researchesTriggers.blocked = false;
	}
	
	
	/// <summary>
	/// removeMaxDamageShield keeps this value, so an unPenetrable ship goes on capping hits with
	/// it.
	/// </summary>
	public void giveMaxDamageShield(float percent)
	{
		maxDamageAllowed = percent;
		getShieldMaxDamage = true;
	}
	
	public void removeMaxDamageShield()
	{
		getShieldMaxDamage = false;
	}
	
	public void giveAvoidShield(float chance)
	{
		canAvoidDamage = true;
		chanceAvoidDamage = chance;
	}
	
	public void removeAvoidShield()
	{
		canAvoidDamage = false;
	}
	
	public void enableVoudouProtection(GameObject instanceVoudou)
	{
		intoVoudou = true;
		// disableVoudouProtection keeps this reference; only intoVoudou stops the puppet from
		// being used.
		voudou = instanceVoudou;
	}
	
	public void disableVoudouProtection()
	{
		intoVoudou = false;
	}

	public void launchSpecialTraining()
	{
		hasLaunchSpecialTraining = true;
	}

	public bool isSpecialTrained()
	{
		return hasLaunchSpecialTraining;
	}

	public void underClemency()
	{
		isUnderClemency = true;
	}

	public bool isClement()
	{
		return isUnderClemency;
	}

	public void oneLastChanceUsed()
	{
		useOneLastChance = true;
	}

	public bool hasUsedOneLastChance()
	{
		return useOneLastChance;
	}

	public void saveBaseSizeShrink()
	{
		// Records the model parent's scale, which getBaseSizeShrink returns.
		baseSizeShrink = boatUnit.model.transform.parent.localScale;
	}
	
	public Vector3 getBaseSizeShrink()
	{
		return baseSizeShrink;
	}

	public void setUnaffectedByBuff()
	{
		isUnaffectedByBuffs = true;
	}

	/// <summary>
	/// buffToDebuff must be non-null when can is true, because applyBuff checks it.
	/// </summary>
	public void setCanDodgeMoveBuff(bool can,int[] buffToDebuff, float chance)
	{
		canDodgeMoveBuff = can;
		buffDeplacement = buffToDebuff;
		chanceDodgeMoveBuff = chance;

	}

	public void setReduceFarDamages(float minDamage, float maxDamage, float minDistance, float maxDistance)
	{
		reduceFarDamages = true;
		minFarDamageReduction = minDamage;
		maxFarDamageReduction = maxDamage;
		minDistanceReduction = minDistance;
		maxDistanceReduction = maxDistance;
	}

	public void disableDistanceReduceDamages()
	{
		reduceFarDamages = false;
	}

	public void activeGunnerShield(ProtectiveShellController controller)
	{
		shellController = controller;
		gunnerShieldActive = true;
	}

	#endregion


	#region HideBoats
	/// <summary>
	/// Otherwise the ship is taken out of play, and the enemy list of the opposing side is
	/// refreshed.
	/// </summary>
	public void disableIfNotInsideBoudaries()
	{
		if(!BattleBoatsManager.instance.isTutorial)
		{
			if (!definitlyInBoundaries) 
			{
				activeBoatToBattle(false);
				BattleBoatsManager.instance.refreshEnemiesList(TeamLayerManager.getOpponentToThisTeam(team));
			}
		}
	}
	
	/// <summary>
	/// Toggles the hull, selection and weapon colliders together, or the weapon slot when no weapon
	/// is fitted.
	/// </summary>
	public void activeBoatToBattle(bool activated)
	{
		notInBoundaries = !activated;
		GetComponent<Collider>().enabled = activated;
		boatUnit.selectionCollider.GetComponent<Collider>().enabled = activated;

		Weapon w = boatUnit.getWeapon();

		if(w == null)
		{
			boatUnit.weaponSlot.enabled = activated;
		}
		else
		{
			w.GetComponent<Collider>().enabled = activated;
		}
	}
	
	public void setDefinitivlyInBoundaries()
	{
		definitlyInBoundaries = true;
	}
	#endregion

	

	/// <summary>
	/// Lifts the ship one unit for a frame, then sets localPosition to zero rather than the earlier
	/// value. The null check covers the component being destroyed during the wait.
	/// </summary>
	public IEnumerator shakeCollider()
	{
		transform.Translate(Vector3.up);
		yield return 0;
		
		if (this != null)
			transform.localPosition = Vector3.zero;
	}
}
