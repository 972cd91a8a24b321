using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Enemy-side caster. Each refresh period it walks the priority buckets 0 to 5 of the current
/// profile and casts at most one spell and one aura per tick.
/// </summary>
public class IASpellOpponent : MonoBehaviour {

	//All spells the opponent may use
	public List<IASpell> recordedSpells;

	//We classify selected spell by priority
	private List<IASpell>[] selectedArray;
	/// <summary>
	/// Indexed by the priority enums cast to int, so every offensivePriority and defensivePriority
	/// value must be 0 to 5, or StartCompute goes out of range.
	/// </summary>
	private List<IASpell>[] classifiedOffensiveIASpells = new List<IASpell>[6];
	private List<IASpell>[] classifiedDefensiveIASpells = new List<IASpell>[6];
    public ProfileSpell profile = ProfileSpell.Offensive;

    //idem for real Profile but avoid pb if BOTH (equal OFFENSIVE or DEFENSIVE)
    public ProfileSpell realProfile;

	//Time we check if an spell must be invoked
	public float refreshTimeBeginnerOffensive;
	public float refreshTimeExpertOffensive;
	public float refreshTimeBeginnerDefensive;
	public float refreshTimeExpertDefensive;
	private float refreshTimeOffensive;
	private float refreshTimeDefensive;
	public int levelExpert;

	public float percentValidProfile;

    public ConditionalTerms conditionGoToOffensive;
    public ConditionalTerms conditionGoToDefensive;

    //Have we started
    private bool started = false;
	private float timeStart;

	//Last aura used
	private int lastAuraProirity = -1;
	private SpellManager.SpellName auraName;

	//All entity we need to check condition
	private List<BoatUnit> allys;
	private List<BoatUnit> ennemies;
	CombatComponent king;

	//Candidate tab for spell
	List<int> candidateSpell;
	List<int> candidateAura;

	//Debug ?
	public bool debug;

    //Verify start of testing
    bool foundSpell = false;
    bool foundAura = false;

    int turnCountWithPriority = 0;

	//Start compute
	public void StartCompute() {
		//Init array and add each spell by priority offensive/defensive
		for (int i = 0; i < 6; i++) {
			classifiedOffensiveIASpells [i] = new List<IASpell> ();
			classifiedDefensiveIASpells [i] = new List<IASpell> ();
		}

		//Just prevent if player has not equipped spell
		foreach (IASpell spell in recordedSpells) {
			// Spells failing this check are never classified, so Update can never pick them.
			if( SpellManager.instance.haveSpell(TeamLayerManager.Hostility.Enemy, spell.name, spell.levelMini) ) {
				// Each spell is put in both arrays, under its own priority in each, so it can be
				// picked under either profile.
				classifiedOffensiveIASpells [(int)spell.offensivePriority].Add (spell);
				classifiedDefensiveIASpells [(int)spell.defensivePriority].Add (spell);
			}
		}

        // Update reads realProfile. profile only decides whether Update may switch between
        // offensive and defensive.
        realProfile = profile;
        //If both : realProfile start to OFFENSIVEv because we can switch to defensive
        if (profile == ProfileSpell.Both) {
            realProfile = ProfileSpell.Offensive;
        }

        //All boats
        allys = BattleBoatsManager.instance.findBoats (TeamLayerManager.Hostility.Enemy, true).Select (c => c.GetComponent<BoatUnit>()).ToList();
		ennemies = BattleBoatsManager.instance.findBoats (TeamLayerManager.Hostility.Friendly, true).Select (c => c.GetComponent<BoatUnit>()).ToList();

		//Find king, don't matter of his id
		king = allys.FirstOrDefault (c => c.GetComponent<ShipData> ().ship.type == Ship.ShipType.hero).combatComponent;

        //Lerp time to power up boss than boat
		int level = king.boatUnit.GetComponent<ShipData> ().ship.level;
		// Example: level 5, levelExpert 10, beginner 10s, expert 4s gives t = 0.5 and a 7s period.
		// Levels at or above levelExpert use the expert time.
		refreshTimeOffensive = Mathf.Lerp (refreshTimeBeginnerOffensive, refreshTimeExpertOffensive, Mathf.Clamp (((float)level / (float)levelExpert), 0f, 1f));
		refreshTimeDefensive = Mathf.Lerp (refreshTimeBeginnerDefensive, refreshTimeExpertDefensive, Mathf.Clamp (((float)level / (float)levelExpert), 0f, 1f));

        //We set Profile for King IA:
        if( king.boatUnit.agentManager.GetComponent<IABadKingBehavior>() != null ) {
            king.boatUnit.agentManager.GetComponent<IABadKingBehavior>().profileIA = realProfile;
        }

		//Candidate block
		candidateSpell = new List<int> ();
		candidateAura = new List<int> ();

		//Let's Go
		timeStart = Time.time;
		started = true;
	}

	private void Update() {
		if (started) {
			// timeStart is only reset inside this block, so while invoking is not allowed the
			// check repeats every frame.
			if (Time.time > timeStart + (realProfile == ProfileSpell.Offensive ? refreshTimeOffensive : refreshTimeDefensive) && SpellManager.instance.isAllowedToInvoke (TeamLayerManager.Hostility.Enemy)) {
                foundSpell = false;
                foundAura = false;
				selectedArray = realProfile == ProfileSpell.Offensive ? classifiedOffensiveIASpells : classifiedDefensiveIASpells;
				// Priority 0 is tried first. Setting p to 100 ends the loop once both a spell and
				// an aura were found.
				for (int p = 0; p < 6; p++) {
					candidateSpell.Clear ();
					candidateAura.Clear ();

					//Find candidate in spell array
					for (int j = 0; j < selectedArray [p].Count; j++) {
						// The candidate lists hold indexes into selectedArray[p], not the spells
						// themselves.
						IASpell spell = selectedArray [p].ElementAt (j);
						if (SpellManager.instance.canSpellBeCalled (spell.name, TeamLayerManager.Hostility.Enemy, true)) {
							//We check if condition is valid
							//For each offensive boss ia with or without aura
							//We can set offensive profile but if defensive has a very big priority, use defensive
							List<ConditionalTerms> cond = null;
							// When set, the offensive conditions are used whatever the current
							// profile.
							if (spell.offensiveIsDefensive) {
								cond = spell.offensiveConditions;
							} else {
								cond = realProfile == ProfileSpell.Offensive ? spell.offensiveConditions : spell.defensiveConditions;
							}

							// isValid removes terms from the list it gets, so it is given a copy
							// to keep the spell's own conditions. A spell with no condition makes
							// First() throw.
							if (isValid (cond.ToList(), spell.name, spell.And)) {
								if( debug )
									Debug.Log (spell.name.ToString() + " is a candidate ! (" + Time.time + ")");

								//Aura or spell ?
								if (SpellManager.instance.getType(spell.name) == Spell.SpellType.Aura) {
									if (!foundAura) {
										candidateAura.Add (j);
									}
								} else {
									if (!foundSpell) {
										candidateSpell.Add (j);
									}
								}
							}	
						}
					}

					if (!foundSpell && candidateSpell.Count > 0) {
						while (candidateSpell.Count > 0 && !foundSpell) {
							//Pick a random from the candidate
							int index = candidateSpell.ElementAt (Mathf.Clamp(Random.Range (0, candidateSpell.Count), 0, candidateSpell.Count-1));
							IASpell spellSelected = selectedArray [p].ElementAt (index);
							if (debug) {
								Debug.Log ("selected : " + spellSelected.name);
							}

							//Invoke spell
							SpellManager.instance.invokeSpell (spellSelected.name, TeamLayerManager.Hostility.Enemy);
							// The first picked candidate is the only spell invoked this tick.
							foundSpell = true;

                            if (debug) {
                                Debug.Log (spellSelected.name.ToString () + " launched ! (" + Time.time + ")");
                            }

							//If cooldown or target are not valid, we clear and remove the element of the candidate
							if (!foundSpell) {
								
								candidateSpell.Remove (index);
							}
						}

						if (foundSpell && foundAura)
							p = 100;
					}

					if (!foundAura && candidateAura.Count > 0) {
						while (candidateAura.Count > 0 && !foundAura) {
							//Pick a random from the candidate
							int index = candidateAura.ElementAt (Mathf.Clamp(Random.Range (0, candidateAura.Count), 0, candidateAura.Count-1));
							IASpell spellSelected = selectedArray [p].ElementAt (index);

							if (debug) {
								Debug.Log ("selected : " + spellSelected.name);
							}

							//We don't invoke Aura if this is the same
							if (debug) {
								Debug.Log ("aura activated ? : " + SpellManager.instance.getAuraActivated (TeamLayerManager.Hostility.Enemy));
							}

							auraName = spellSelected.name;
							//Avoid to call more than once (will create a bug)
							string auraEnemy = SpellManager.instance.getAuraActivated (TeamLayerManager.Hostility.Enemy);
							// The aura is not cast again while the same aura, compared by enum
							// name, is already active.
							if (string.IsNullOrEmpty (auraEnemy) || !auraEnemy.Equals (System.Enum.GetName (typeof(SpellManager.SpellName), auraName))) {
								//Delay aura
								if (lastAuraProirity == p && turnCountWithPriority < 4 && !string.IsNullOrEmpty (auraEnemy)) {
									turnCountWithPriority++;
								} else {
									lastAuraProirity = p;
									turnCountWithPriority = 0;
									//Invoke spell
									SpellManager.instance.invokeSpell (spellSelected.name, TeamLayerManager.Hostility.Enemy);
								}

								if( debug )
									Debug.Log (spellSelected.name.ToString () + " launched ! (" + Time.time + ")");
							}
							// Set even when the aura was skipped or delayed, so no lower-priority
							// aura is tried this tick.
							foundAura = true;

							//If cooldown or target are not valid, we clear and remove the element of the candidate
							if (!foundAura) {
								candidateAura.Remove (index);
							}
						}

						if (foundSpell && foundAura)
							p = 100;
					}
				}

                //Test if the profile is valid for switch to defensive mode
                if (profile == ProfileSpell.Both) {
                    // Only Both may switch. The switch is checked after casting, so the new
                    // profile applies from the next tick. doteffect only feeds the range used by
                    // the Close_ conditions.
                    if(realProfile == ProfileSpell.Offensive && validCondition(conditionGoToDefensive, SpellManager.SpellName.doteffect)) {
                        realProfile = ProfileSpell.Defensive;
                    } else if (realProfile == ProfileSpell.Defensive && validCondition(conditionGoToOffensive, SpellManager.SpellName.doteffect)) {
                        realProfile = ProfileSpell.Offensive;
                    }
                }

				//Restart count
				timeStart = Time.time;
			}
		}
	}

	//Check if valid conditions with And or Or
	private bool isValid(List<ConditionalTerms> cond, SpellManager.SpellName nameSpell, bool and) {
        // The list is consumed from the front. And stops at the first false term, Or at the first
        // true one, and the last term decides otherwise.
        ConditionalTerms term = cond.First();
		cond.RemoveAt(0);
		if (cond.Count() == 0)
			return validCondition (term, nameSpell);

		if (and) {
			//We test only if previous are positiv
			bool validCurrent = validCondition (term, nameSpell);
			if (!validCurrent)
				return false;

			return isValid (cond, nameSpell, and) && validCurrent;
		}

		bool validCurrentOr = validCondition (term, nameSpell);
		if (validCurrentOr)
			return true;

		return isValid (cond, nameSpell, and);
	}

	//Check if the condition is valid
	private bool validCondition(ConditionalTerms cond, SpellManager.SpellName nameSpell) {
		//Condition to invoke

		switch (cond.condition) {
		case ConditionalTerms.Condition.Always_True:
			return yesOrNo (true, cond.superiorOrTrue);

		case ConditionalTerms.Condition.Between_X_and_Y_sec:
				// Both bounds are strict, counted from the battle start.
				return yesOrNo ((Time.time - BattleBoatsManager.instance.timeStart > cond.valueCondition && Time.time - BattleBoatsManager.instance.timeStart < cond.secondaryValueCondition), cond.superiorOrTrue);

		//Death meteor
		case ConditionalTerms.Condition.Get_DeathMeteor:
				return yesOrNo (SpellManager.instance.haveSpell (TeamLayerManager.Hostility.Enemy, SpellManager.SpellName.deathmeteor), cond.superiorOrTrue);
		case ConditionalTerms.Condition.Use_DeathMeteor:
				// True only within 4 seconds of the player's last deathmeteor.
				return yesOrNo (SpellManager.instance.isSpellUsed (SpellManager.SpellName.deathmeteor, TeamLayerManager.Hostility.Friendly) && (Time.time - SpellManager.instance.getTimeLastShot (SpellManager.SpellName.deathmeteor, TeamLayerManager.Hostility.Friendly)) < 4f, cond.superiorOrTrue);

		//Rate boats targeted
		case ConditionalTerms.Condition.Rate_Enemy_Targeted:
			int nbBoat = allys.Count;
			int nbBoatWithTarget = allys.Count (c => c.combatComponent != null && c.getWeapon().targets.Count > 0);
				// allys is filled once in StartCompute and still counts boats whose
				// combatComponent is null. Example: 3 of 4 boats with targets gives 75.
				return yesOrNo ((((float)nbBoatWithTarget / (float)nbBoat) * 100f > cond.valueCondition), cond.superiorOrTrue);

		//King
		case ConditionalTerms.Condition.King_Life:
			return yesOrNo ((((king.health / king.maxHealth) * 100f > cond.valueCondition)), cond.superiorOrTrue);
		//King
		case ConditionalTerms.Condition.King_Energy:
			return yesOrNo ((((king.mana / king.maxMana) * 100f > cond.valueCondition)), cond.superiorOrTrue);

		//Allies
		case ConditionalTerms.Condition.One_Ally_Life:
			// The king and boats with a null combatComponent are skipped. superiorOrTrue is
			// applied to each boat's test.
			return allys.Any (c => c.combatComponent != null && c.combatComponent != king && yesOrNo((((c.combatComponent.health / c.combatComponent.maxHealth) * 100f > cond.valueCondition)), cond.superiorOrTrue));
		case ConditionalTerms.Condition.All_Ally_Life_Upper_X:
			// True when no other live boat passes the below-threshold test, including when none
			// are left.
			return !allys.Any (c => c.combatComponent != null && c.combatComponent != king && yesOrNo((((c.combatComponent.health / c.combatComponent.maxHealth) * 100f < cond.valueCondition)), cond.superiorOrTrue));

		//Last ally
		case ConditionalTerms.Condition.Last_Ally_Life:
			bool conditionLastAlly = false;
			// allys never shrinks, so only boats whose combatComponent is not null are counted.
			if (allys.Count (c => c.combatComponent != null) == 2) {
				if (allys.FirstOrDefault (c => c.combatComponent != null && c.combatComponent != king && yesOrNo (((c.combatComponent.health / c.combatComponent.maxHealth) * 100f > cond.valueCondition), cond.superiorOrTrue))!=null) {
					conditionLastAlly = true;
				}
			}
			return conditionLastAlly;
		
		//Close ally
		case ConditionalTerms.Condition.Close_Ally:
			// The opponent's enemies are the king's own side, so this layer holds allied boats.
			int layerMaskAlly = 1 << LayerMask.NameToLayer(TeamLayerManager.getEnemiesCombatBoatLayerToThis(TeamLayerManager.getOpponentToThisTeam(king.team)));
			Collider[] alliesClose = Physics.OverlapSphere(transform.position, SpellManager.instance.getRangeOfAura(TeamLayerManager.Hostility.Enemy, nameSpell), layerMaskAlly );
			return yesOrNo((alliesClose.Length > 1), cond.superiorOrTrue);

		//Dead ally
		case ConditionalTerms.Condition.Dead_Ally:
			return yesOrNo(allys.Any (c => c.combatComponent == null), cond.superiorOrTrue);

		//Ennemies
		case ConditionalTerms.Condition.Close_Enemy:
			int layerMask = 1 << LayerMask.NameToLayer(TeamLayerManager.getEnemiesCombatBoatLayerToThis(king.team));
			Collider[] enemiesClose = Physics.OverlapSphere(transform.position, SpellManager.instance.getRangeOfAura(TeamLayerManager.Hostility.Enemy, nameSpell), layerMask );
			return yesOrNo((enemiesClose.Length > 0), cond.superiorOrTrue);

		//Solo king (all ally are destroyed, only king is left)
		case ConditionalTerms.Condition.Solo_King:
			return yesOrNo(!allys.Any (c => c.combatComponent != null && c.combatComponent != king), cond.superiorOrTrue);

		//Special condition
		//Stun
		case ConditionalTerms.Condition.Has_Ally_Stun:
				// A boat whose agent does not update its position counts as stunned.
				return yesOrNo(allys.Any (c => c.combatComponent != null && !c.agentManager.agent.updatePosition), cond.superiorOrTrue);

		//Ranged boats
		case ConditionalTerms.Condition.Has_Ranged_Boats:
			return yesOrNo(ennemies.Any (c => c.combatComponent != null && (c.combatComponent.type == Ship.ShipType.artillerie || c.combatComponent.type == Ship.ShipType.lazer || c.combatComponent.type == Ship.ShipType.rocketer || c.combatComponent.type == Ship.ShipType.sniper)), cond.superiorOrTrue);

		//Enemy targeted
		case ConditionalTerms.Condition.Enemy_Targeted:
			return yesOrNo(king.agent.isTargetingSomeone() && king.agent.getCombatFromTarget () != null && king.agent.getCombatFromTarget().team==TeamLayerManager.Hostility.Friendly, cond.superiorOrTrue);

		//Special condition
		//Ratio spell available
		case ConditionalTerms.Condition.Ratio_Spell_Available:
				return yesOrNo(SpellManager.instance.ratioSpellAvailable(TeamLayerManager.Hostility.Enemy) * 100f > cond.valueCondition , cond.superiorOrTrue);

		default:
			return false;
		}
	}

	//Return the true if value is same as superior
	private bool yesOrNo(bool cond, bool supOrTrue) {
		if (supOrTrue)
			return cond;

		return !cond;
	}

    //Change the profile of the BOSS
    public void changeProfile(List<Spell> spellList) {
        //Who has more bonus ??
        int offensive = spellList.Count(c => c.category == Spell.SpellCategory.Offensive);
        // Example with percentValidProfile 60: 3 of 4 offensive gives 75, so Offensive. 1 of 4
        // gives 25, and 75 left over means Defensive. 2 of 4 gives Both. An empty list gives NaN,
        // which fails both tests, so Both.
        float ratio = ((float)offensive / (float)spellList.Count) * 100f;
        if (ratio >= percentValidProfile) {
            profile = ProfileSpell.Offensive;
            realProfile = profile;
        } else if (100f - ratio >= percentValidProfile) {
            profile = ProfileSpell.Defensive;
            realProfile = profile;
        } else {
            profile = ProfileSpell.Both;
            // Both always starts offensive, as in StartCompute.
            realProfile = ProfileSpell.Offensive;
        }
    }

    public enum ProfileSpell {Offensive,Defensive,Both}
}
