/*
 * Fills one UI row with a ship's data: its name, level, experience bar, a 3D model or a flat icon,
 * and combat stats adjusted by researches and by the grid power at the ship's harbour position.
 * Start calls initLineValues. That method first calls setMaxValues, because every stat slider
 * divides by those maxima. It then builds the model, computes the stats in a hero branch or a
 * branch for all other ships, and finally calls initDecoration. The other methods handle selection
 * and camera focus, a delete confirmation whose receiver is this object, abandoning the ship
 * through confirm, and cleaning up and sending a typed-in name through OnSubmit.
 */
using System;
using System.Linq;
using UnityEngine;
using FullInspector;

public class ShipLine : MonoBehaviour
{
	/// <summary>
	/// Source of every displayed value; initLineValues reads shipUnit.ship without a null check, so
	/// this must be set before Start runs.
	/// </summary>
	public ShipData shipUnit;
	public string shipId;
	/// <summary>
	/// Parent for the instantiated 3D model; when it is null, or no game boat exists for the ship
	/// type, the flat icon is shown instead.
	/// </summary>
	public GameObject ship3DRoot;
	public UILabel shipIndex;
	public UISprite shipIcon;
	public UITexture shipFond;
	public UILabel shipName;
	public UILabel shipLevel;
	public UISprite shipGrade;
	public UILabel shipHpMax;
	public UISlider shipHpSlider;
	public UILabel shipDpsText;
	public UILabel shipDps;
	public UISlider shipDpsSlider;
	public UILabel shipDpsSpeed;
	public UISlider shipDpsSpeedSlider;
	public UILabel shipRange;
	public UISlider shipRangeSlider;
	public UILabel shipSpeed;
	public UISlider shipSpeedSlider;
	public UILabel shipDefense;
	public UISlider shipDefenseSlider;
	public UILabel shipMana;
	public UISlider shipManaSlider;
	public UIGrid gridObject;
	public GameObject energyLine;
	/// <summary>
	/// Only tested for null: when set, the grid-power effect labels below are filled in.
	/// </summary>
	public GameObject markEffect;
	public GameObject otherStatEffect;
	public UITexture textureSlot;
	public UILabel noEffect;
	public UILabel goodEffect;
	public UILabel badEffect;
	public UILabel fightCount;
	public UILabel rezCounter;
	public UISlider shipXP;
	public UILabel shipXPValue;
	
	public GameObject decorationLevel;
	public UISprite decoKing;
	public DecorationController decorationCtrl;
	
	/// <summary>
	/// Receives the shipLineSelected message, and its ShipBoardUI destroys this row after an
	/// abandon.
	/// </summary>
	public GameObject parentUi;
	public UISprite border;
	public GameObject deleteBoatButton;
	/// <summary>
	/// Extra multiplier on the 3D root scale, applied together with the ship's sizeInUI.
	/// </summary>
	public float UIScaleBoats = 1;
	public bool zoomOnFocus = true;
	public ResearchesEffectManager researchEffect;
	public BattleBoatsManager battleBoatManager;
	// max levels
	public float maxHpMax = 0f;
	public float maxDps = 0f;
	public float maxRange = 0f;
	public float maxSpeed = 0f;
	public float maxAtkSpeed = 0f;
	public float minAtkSpeed = 0f;
	public float maxDefense = 0f;
	public float maxMana = 0f;
	
	
	private void Start()
	{
		initLineValues();
	}
	
	/// <summary>
	/// Computes and displays all values for shipUnit; every stat follows the order base prefab
	/// value, then research percentages, then grid-power bonus or malus.
	/// </summary>
	public void initLineValues()
	{
		// Must run before any slider is set, since each slider value is the stat divided by one of
		// these maxima.
		setMaxValues();
		
		// An empty custom name falls back to the localized research title for the ship type.
		shipName.text =  (string.IsNullOrEmpty(shipUnit.ship.name))?GameLocalization.instance.Get("Research_"+shipUnit.ship.type+"_Title"):shipUnit.ship.name;
		shipLevel.text = GameLocalization.instance.Get("level")+ " " +shipUnit.ship.level;
		
		if(BoatsManager.instance.getGameboatByType(shipUnit.ship.type) != null && ship3DRoot != null)
		{
			GameObject Ucube = (GameObject)Instantiate(BoatsManager.instance.getGameboatByType(shipUnit.ship.type).GetComponent<BoatUnit>().model.gameObject);
			if(SocialManager.instance.isVisitingFriend) {
				// Negative for any factionId of 0 or more (0 gives -1, 2 gives -3), which selects
				// the neutral sail colour unless a friend alliance replaces it.
				int factionIndex = (-1)*(Player.instance.userData.factionId+1);
				// Only a friend alliance with a name other than "newPlayersArchipel" supplies a
				// picto index and colour.
				if(SocialManager.instance.friendAlliance != null && !string.IsNullOrEmpty(SocialManager.instance.friendAlliance.name) && !SocialManager.instance.friendAlliance.name.Equals("newPlayersArchipel")) {
					factionIndex = SocialManager.instance.friendAlliance.pictoIndex;
				}
				Ucube.GetComponentInChildren<BoatModel>().setForceSails(factionIndex<0 ?BoatsManager.instance.NeutralColor :AllianceManager.instance.getAvailableColorByHexCode(SocialManager.instance.friendAlliance.colorHexa), factionIndex, true);
			} else {
				Ucube.GetComponentInChildren<BoatModel>().setSails(TeamLayerManager.Hostility.Friendly);
			}
			// The copy is re-parented and reset to the root's origin, then given the prefab
			// model's local scale.
			Ucube.transform.SetParent(ship3DRoot.transform);
			Ucube.transform.localPosition = Vector3.zero;
			Ucube.transform.localRotation = Quaternion.identity;
			Ucube.transform.localScale = BoatsManager.instance.getGameboatByType(shipUnit.ship.type).GetComponent<BoatUnit>().model.transform.localScale;
			// Moves every descendant to the "3DUI" layer and hides any child named Shadow, Light
			// or Wave.
			changeLayersRecursively(Ucube.transform, "3DUI");
			
			// Root scale is the prefab's resizable scale times sizeInUI times UIScaleBoats; for
			// example (1,1,1) times 2 times 0.5 gives (1,1,1).
			Vector3 s = BoatsManager.instance.getGameboatByType(shipUnit.ship.type).GetComponent<BoatUnit>().resizable.transform.localScale;
			ship3DRoot.transform.localScale = s*shipUnit.sizeInUI*UIScaleBoats;
			// These per-type tweaks act on the root's current transform (Rotate and -=), so each
			// call to initLineValues applies them again.
			if (shipUnit.ship.type == Ship.ShipType.flamer)
				ship3DRoot.transform.Rotate(Vector3.right*10,Space.Self);
			else if (shipUnit.ship.type == Ship.ShipType.sniper || shipUnit.ship.type == Ship.ShipType.lazer)
				ship3DRoot.transform.localPosition -= Vector3.right*10;
			else if (shipUnit.ship.type == Ship.ShipType.support)
				ship3DRoot.transform.localPosition -= Vector3.up*10;
			else if (shipUnit.ship.type == Ship.ShipType.artillerie || shipUnit.ship.type == Ship.ShipType.gunner)
				ship3DRoot.GetComponentInChildren<AnimationManager>().playLoop("move");
			
			shipIcon.enabled = false;
			shipFond.enabled = true;
			// Background texture is looked up by icon name plus "_fond"; Find returns null when no
			// texture matches.
			shipFond.mainTexture = BoatsManager.instance.boatFond.Find(c => c.name == shipUnit.shipIcon.name + "_fond");
		}
		else if (shipIcon != null)
		{
			shipIcon.spriteName = shipUnit.shipIcon.name;
			shipIcon.enabled = true;
			if (shipFond != null)
				shipFond.enabled = false;
		}

		// Fraction of the current level's XP step; for example xp 150 with a step of 600 gives
		// 0.25 and the label "25%". The int cast truncates, so 0.257 shows "25%".
		float levelxp = (float)shipUnit.ship.xp / (float)Player.instance.getXpStepForLevel(shipUnit.ship.level);
		shipXP.sliderValue = levelxp;
		shipXPValue.text = ((int)(levelxp*100))+"%";

		BoatUnit gBoat = BoatsManager.instance.getGameboatByType(shipUnit.ship.type).GetComponent<BoatUnit>();
		int hpmax = (int)gBoat.combatComponent.maxHealth;
		// Level-based health from decorations, used only by non-hero ships; for example hpmax
		// 1000, boost 2 and level 5 give 1000*2*5/100 = 100.
		int hpmaxdeco = (int)((hpmax*battleBoatManager.HPMaxShipsBoost*shipUnit.ship.level)/100);
		int mana = (int)gBoat.combatComponent.maxMana;
		int dps = (int)gBoat.getWeaponPrefab().dps;
		// Weapon cooldown in seconds, shown with an "s" suffix; a lower value means faster
		// attacks.
		float atkSpeed = gBoat.getWeaponPrefab().cooldown;
		int range = (int)gBoat.getWeaponPrefab().GetComponent<SphereCollider>().radius;
		int speed = (int)gBoat.agentManager.agent.speed;
		// Defence has no base value and is built only from research and grid-power percentages.
		int def = 0;
		
		int harbourLevel = Player.instance.researches.FirstOrDefault(c => c.id == "shipYard").researchLevel;
		// First grid power covering the ship's position whose availableLevel is no higher than the
		// shipYard research level; null when none qualifies.
		GridPower gridPower = Player.instance.gridPowers.Find(c => c.containsPosition(shipUnit.ship.position)  && c.availableLevel <= harbourLevel);
		Research tacticalFormation =  Player.instance.researches.FirstOrDefault(c => c.id == "tacticalformation");

		// ========================
		// procedural stat visibility.
		if (markEffect != null){
			if (gridPower == null)
			{
				// Positions at or above firstParkingPosition are parking spots and get their own
				// message when no grid power applies.
				if (shipUnit.ship.position >= Player.firstParkingPosition) {
					noEffect.enabled = true;
					goodEffect.enabled = false;
					badEffect.enabled = false;
					noEffect.text = GameLocalization.instance.Get("Spot_parkingSpot_Special");
				}
				else {
					noEffect.enabled = true;
					goodEffect.enabled = false;
					badEffect.enabled = false;
					noEffect.text = GameLocalization.instance.Get("BoatPanel_noEffect");
				}
			}
			else
			{
				noEffect.enabled = false;
				goodEffect.enabled = true;
				badEffect.enabled = true;
				// The "_BONUS" placeholder in the localized text is replaced with the grid power's
				// bonus value.
				goodEffect.text = GameLocalization.instance.Get("Spot_"+gridPower.id+"_Bonus").Replace("_BONUS", researchEffect.giveBonusValue(gridPower.id, true).ToString());
				float malus = researchEffect.giveBonusValue(gridPower.id, false);
				badEffect.text =  GameLocalization.instance.Get("Spot_"+gridPower.id+"_Malus").Replace("_MALUS", malus.ToString());
				// A malus of zero or less replaces the malus line with the no-malus text.
				if (malus<=0)
				{
					badEffect.text =  GameLocalization.instance.Get("Spot_NoMalus");
				}
			}
		}
		if(fightCount != null) {
			fightCount.text = shipUnit.ship.fights.ToString();
		}
		if(rezCounter != null) {
			rezCounter.text = shipUnit.ship.rezCounter.ToString();
		}

		// ========================
		if (shipUnit.ship.type == Ship.ShipType.hero)
		{
			//disable stuff on king stat display
			if (decorationLevel != null)
			{
				decorationLevel.SetActive(false);
				decoKing.enabled = true;
			}

			if (deleteBoatButton != null) {
				deleteBoatButton.SetActive(false);
			}
			if(rezCounter != null) {
				rezCounter.text = "-";
			}

			//exponential lvl boost
			hpmax = (int)(hpmax * Mathf.Pow(battleBoatManager.HPMaxBoost, Mathf.Clamp(shipUnit.ship.level-1, 0, 999)));

			{
				// hpmax has already been multiplied by HPMaxBoost raised to level-1, clamped at 0,
				// so level 1 leaves it unchanged; for example a boost of 1.1 at level 3 gives
				// ×1.21.
				Research magicCrown = Player.instance.researches.FirstOrDefault(c => c.id == "magiccrown");
				if (magicCrown.researchLevel > 0)
				{
					// Adds a percentage of the current value; for example 1210 with healthPercent
					// 20 becomes 1452.
					hpmax = (int)(hpmax + hpmax * researchEffect.getVariable("magiccrown", "healthPercent", magicCrown.researchLevel)/100);
				}
				// The lethalSpot malus is applied after the crown bonus, so it reduces the boosted
				// health.
				if (gridPower!=null &&gridPower.id == GridPower.GridPowerId.lethalSpot)
				{
					hpmax = (int)(hpmax - hpmax * researchEffect.giveBonusValue(GridPower.GridPowerId.lethalSpot, false)/100);
				}
			}

			// A hero's health label excludes hpmaxdeco, which only the non-hero branch adds.
			shipHpMax.text = hpmax+"";
			if (shipHpSlider != null)
				shipHpSlider.sliderValue = hpmax/maxHpMax;
			
			// Only the hero branch shows mana and applies a mana research.
			Research whereIsManamana = Player.instance.researches.FirstOrDefault(c => c.id == "whereismymana");
			if (whereIsManamana.researchLevel > 0)
			{
				mana = (int)(mana + mana * researchEffect.getVariable("whereismymana", "manaPercent", whereIsManamana.researchLevel)/100);
			}
			shipMana.text = mana+"";
			if (shipManaSlider != null)
				shipManaSlider.sliderValue = mana/maxMana;
			
			//exponential lvl boost
			dps = (int)(dps * Mathf.Pow(battleBoatManager.DPSBoost, shipUnit.ship.level));

			// Before this, dps was raised by DPSBoost to the full level, not level-1 as for
			// health. Research percentages are summed here as fractions and applied once.
			float bonusAtkPercent = 0;
			{
				Research giantcannon = Player.instance.researches.FirstOrDefault(c => c.id == "giantcannon");
				if (giantcannon.researchLevel > 0)
				{
					bonusAtkPercent += researchEffect.getVariable("giantcannon", "atkPercent", giantcannon.researchLevel)/100;
				}
				if (tacticalFormation.researchLevel >0)
				{
					// Tactical formation raises attack only at depth 1 or 2; range uses depth 0
					// and defence uses depth 3.
					if (GridCell.getDepthPosition(shipUnit.ship.position) == 1 || GridCell.getDepthPosition(shipUnit.ship.position) ==2)
						bonusAtkPercent += researchEffect.getVariable("tacticalformation", "atkBonus", tacticalFormation.researchLevel)/100;
				}
			
				// Summed fractions are applied together; for example dps 100 with 0.1 plus 0.05
				// becomes 115, and the grid power then scales that result.
				dps = (int)(dps + dps * bonusAtkPercent);
			
				// attackSpot raises dps by its bonus, while defenseSpot and happySpot lower it by
				// their malus.
				if (gridPower != null)
				{
					if (gridPower.id == GridPower.GridPowerId.attackSpot)
					{
						dps = (int)(dps + dps * researchEffect.giveBonusValue(GridPower.GridPowerId.attackSpot, true)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.defenseSpot)
					{
						dps = (int)(dps - dps * researchEffect.giveBonusValue(GridPower.GridPowerId.defenseSpot, false)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.happySpot)
					{
						dps = (int)(dps - dps * researchEffect.giveBonusValue(GridPower.GridPowerId.happySpot, false)/100);
					}
				}
			}
			if (shipDps != null)
			{
				shipDps.text = dps+"";
				if (shipDpsSlider != null)
					shipDpsSlider.sliderValue = dps/maxDps;
			}

			// Same pattern as dps: summed research fractions first, then sniperSpot raises range
			// or runnerSpot lowers it.
			float bonusRangePercent =0;
			{
				Research masterofballistic = Player.instance.researches.FirstOrDefault(c => c.id == "masterofbalistic");
				if (masterofballistic.researchLevel > 0)
				{
					bonusRangePercent += researchEffect.getVariable("masterofbalistic", "rangePercent", masterofballistic.researchLevel)/100;
				}
				if (tacticalFormation.researchLevel >0)
				{
					if (GridCell.getDepthPosition(shipUnit.ship.position) == 0)
						bonusRangePercent += researchEffect.getVariable("tacticalformation", "rangeBonus", tacticalFormation.researchLevel)/100;
				}
			
				range = (int)(range + range * bonusRangePercent);
				if (gridPower != null)
				{
					if (gridPower.id == GridPower.GridPowerId.sniperSpot)
					{
						range = (int)(range + range * researchEffect.giveBonusValue(GridPower.GridPowerId.sniperSpot, true)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.runnerSpot)
					{
						range = (int)(range - range * researchEffect.giveBonusValue(GridPower.GridPowerId.runnerSpot, false)/100);
					}
				}
			}
			if (shipRange != null)
			{
				shipRange.text = range+"";
				if (shipRangeSlider != null)
					shipRangeSlider.sliderValue = range/maxRange;
			}

			{
				// runnerSpot and sniperSpot act on speed in the reverse direction to range.
				Research hostThemainsail = Player.instance.researches.FirstOrDefault(c => c.id == "hostthemainsail");
				if (hostThemainsail.researchLevel > 0)
				{
					speed = (int)(speed + speed * researchEffect.getVariable("hostthemainsail", "speedPercent", hostThemainsail.researchLevel)/100);
				}
				if (gridPower != null)
				{
					if (gridPower.id == GridPower.GridPowerId.runnerSpot)
					{
						speed = (int)(speed + speed * researchEffect.giveBonusValue(GridPower.GridPowerId.runnerSpot, true)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.sniperSpot)
					{
						speed = (int)(speed - speed * researchEffect.giveBonusValue(GridPower.GridPowerId.sniperSpot, false)/100);
					}
				}
			}
			if (shipSpeed!= null){
				shipSpeed.text = speed+"";
				if (shipSpeedSlider != null)
					shipSpeedSlider.sliderValue = speed/maxSpeed;
			}

			{
				Research teamWorking = Player.instance.researches.FirstOrDefault(c => c.id == "teamworking");
				if (teamWorking.researchLevel > 0)
				{
					// Divides the cooldown rather than subtracting from it; for example 2.0s with
					// 25% becomes 2.0/1.25 = 1.6s.
					atkSpeed /= (1 + researchEffect.getVariable("teamworking", "atkSpeedPercent", teamWorking.researchLevel) /100);
				}
				if (gridPower != null)
				{
					// hammerSpot adds its bonus percentage to the cooldown value, and championSpot
					// subtracts its malus percentage.
					if (gridPower.id == GridPower.GridPowerId.hammerSpot)
					{
						atkSpeed = atkSpeed + atkSpeed * researchEffect.giveBonusValue(GridPower.GridPowerId.hammerSpot, true)/100;
					}
					else if (gridPower.id == GridPower.GridPowerId.championSpot)
					{
						atkSpeed = atkSpeed - atkSpeed * researchEffect.giveBonusValue(GridPower.GridPowerId.championSpot, false)/100;
					}
				}
			}
			if (shipDpsSpeed!= null)
			{
				shipDpsSpeed.text = atkSpeed.ToString("0.0")+"s";
				// t = (cooldown - min)/(max - min), and Lerp clamps t to 0..1 and maps it from 1
				// down to 0. For example min 0.3, max 2.3 and 1.3s give t = 0.5, so the slider
				// reads 0.5 and shorter cooldowns fill more.
				if (shipDpsSpeedSlider != null)
					shipDpsSpeedSlider.sliderValue = Mathf.Lerp(1f, 0, (atkSpeed - minAtkSpeed) / (maxAtkSpeed - minAtkSpeed));
			}


			{
				Research ironKing = Player.instance.researches.FirstOrDefault(c => c.id == "ironking");
				if (ironKing.researchLevel > 0)
				{
					// Adding 0.5 before the int cast rounds non-negative values to the nearest
					// whole point, so 7.6 becomes 8.
					def += (int)(researchEffect.getVariable("ironking", "defPercent", ironKing.researchLevel)+0.5f);
				}
				if (tacticalFormation.researchLevel >0)
				{
					if (GridCell.getDepthPosition(shipUnit.ship.position) ==3)
						def += (int)(researchEffect.getVariable("tacticalformation", "defBonus", tacticalFormation.researchLevel)+0.5f);
				}
				if (gridPower != null)
				{
					// Grid-power defence values are cast without rounding, so 7.6 becomes 7.
					if (gridPower.id == GridPower.GridPowerId.defenseSpot)
					{
						def += (int)researchEffect.giveBonusValue(GridPower.GridPowerId.defenseSpot, true);
					}
					else if (gridPower.id == GridPower.GridPowerId.attackSpot)
					{
						def -= (int)researchEffect.giveBonusValue(GridPower.GridPowerId.attackSpot, false);
					}
					else if (gridPower.id == GridPower.GridPowerId.happySpot)
					{
						def -= (int)researchEffect.giveBonusValue(GridPower.GridPowerId.happySpot, false);
					}
				}
			}
			if (shipDefense!=null)
			{
				// Defence is shown as a percentage; with maxDefense 50, a def of 25 fills the
				// slider halfway.
				shipDefense.text = def+"%";
				if (shipDefenseSlider != null)
					shipDefenseSlider.sliderValue = def/maxDefense;
			}
		}
		else
		{
			// Non-hero rows hide the energy line and reposition the grid to close the gap.
			if(energyLine != null) {
				energyLine.SetActive(false);
				gridObject.Reposition();

			}
			//Adding braveheart techno healthpoint bonus.
			Research braveHeart = Player.instance.researches.Find(c => c.id == "braveheart");
			if (braveHeart.researchLevel > 0)
			{
				// The same percentage is applied to both base and decoration health; for example
				// 1000 and 100 at 10% become 1100 and 110.
				hpmax = (int)(hpmax + hpmax * researchEffect.getVariable("braveheart", "healthPercent", braveHeart.researchLevel)/100);
				hpmaxdeco = (int)(hpmaxdeco + hpmaxdeco * researchEffect.getVariable("braveheart", "healthPercent", braveHeart.researchLevel)/100);
			}
			if (gridPower!=null &&gridPower.id == GridPower.GridPowerId.lethalSpot)
			{
				hpmax = (int)(hpmax - hpmax * researchEffect.giveBonusValue(GridPower.GridPowerId.lethalSpot, false)/100);
				hpmaxdeco = (int)(hpmaxdeco - hpmaxdeco * researchEffect.giveBonusValue(GridPower.GridPowerId.lethalSpot, false)/100);
			}
			if (shipHpMax != null) {
				// Non-hero health is shown as the sum of base and decoration health.
				shipHpMax.text = (hpmax+hpmaxdeco)+"";
				if (shipHpSlider != null)
				shipHpSlider.sliderValue = (hpmax+hpmaxdeco)/maxHpMax;
			}

			// Support ships take their percentage from the assist heal research and relabel the
			// stat as Heal; other types use unitedwestand plus tactical formation.
			float bonusDpsPercent = 0;
			if (shipUnit.ship.type == Ship.ShipType.support)
			{
				{
					Research assist = Player.instance.researches.Find(c => c.id == "assist");
					if (assist.researchLevel > 0)
					{
						bonusDpsPercent += researchEffect.getVariable("assist", "healPercent", assist.researchLevel)/100;
					}
				}
				shipDpsText.text = GameLocalization.instance.Get("Heal");
				shipDpsText.GetComponent<LocalizeText>().key = "Heal";
			}
			else 
			{
				{
					Research unitedwestand = Player.instance.researches.Find(c => c.id == "unitedwestand");
					if (unitedwestand.researchLevel > 0)
					{
						bonusDpsPercent += researchEffect.getVariable("unitedwestand", "atkPercent", unitedwestand.researchLevel)/100;
					}
				}
				{
					if (tacticalFormation.researchLevel >0)
					{
						if (GridCell.getDepthPosition(shipUnit.ship.position) == 1 || GridCell.getDepthPosition(shipUnit.ship.position) ==2)
						bonusDpsPercent += researchEffect.getVariable("tacticalformation", "atkBonus", tacticalFormation.researchLevel)/100;
					}
				}
			}
			
			dps = (int)(dps + dps * bonusDpsPercent);
			
			// Support ships skip the grid-power dps adjustments entirely.
			if (shipUnit.ship.type != Ship.ShipType.support)
			{
				if (gridPower != null)
				{
					if (gridPower.id == GridPower.GridPowerId.attackSpot)
					{
						dps = (int)(dps + dps * researchEffect.giveBonusValue(GridPower.GridPowerId.attackSpot, true)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.defenseSpot)
					{
						dps = (int)(dps - dps * researchEffect.giveBonusValue(GridPower.GridPowerId.defenseSpot, false)/100);
					}
					else if (gridPower.id == GridPower.GridPowerId.happySpot)
					{
						dps = (int)(dps - dps * researchEffect.giveBonusValue(GridPower.GridPowerId.happySpot, false)/100);
					}
				}
			}
			if (shipDps != null) 
			{
				shipDps.text = dps+"";
				if (shipDpsSlider != null)
					shipDpsSlider.sliderValue = dps/maxDps;
			}

			// Non-hero range has no ballistics research, only the tactical-formation bonus at
			// depth 0.
			float bonusRangePercent = 0;
			if (tacticalFormation.researchLevel >0)
			{
				if (GridCell.getDepthPosition(shipUnit.ship.position) == 0)
					bonusRangePercent += researchEffect.getVariable("tacticalformation", "rangeBonus", tacticalFormation.researchLevel)/100;
			}
			
			range = (int)(range + range * bonusRangePercent);
			if (gridPower != null)
			{
				if (gridPower.id == GridPower.GridPowerId.sniperSpot)
				{
					range = (int)(range + range * researchEffect.giveBonusValue(GridPower.GridPowerId.sniperSpot, true)/100);
				}
				else if (gridPower.id == GridPower.GridPowerId.runnerSpot)
				{
					range = (int)(range - range * researchEffect.giveBonusValue(GridPower.GridPowerId.runnerSpot, false)/100);
				}
			}
			if (shipRange != null)
			{
				shipRange.text = range+"";
				if (shipRangeSlider != null)
					shipRangeSlider.sliderValue = range/maxRange;
			}
			// Non-hero speed and cooldown get no research change, only grid-power effects.
			if (gridPower != null)
			{
				if (gridPower.id == GridPower.GridPowerId.runnerSpot)
				{
					speed = (int)(speed + speed * researchEffect.giveBonusValue(GridPower.GridPowerId.runnerSpot, true)/100);
				}
				else if (gridPower.id == GridPower.GridPowerId.sniperSpot)
				{
					speed = (int)(speed - speed * researchEffect.giveBonusValue(GridPower.GridPowerId.sniperSpot, false)/100);
				}
			}
			if (shipSpeed!= null){
				shipSpeed.text = speed+"";
				if (shipSpeedSlider != null)
					shipSpeedSlider.sliderValue = speed/maxSpeed;
			}
			if (gridPower != null)
			{
				if (gridPower.id == GridPower.GridPowerId.hammerSpot)
				{
					atkSpeed = atkSpeed + atkSpeed * researchEffect.giveBonusValue(GridPower.GridPowerId.hammerSpot, true)/100;
				}
				else if (gridPower.id == GridPower.GridPowerId.championSpot)
				{
					atkSpeed = atkSpeed - atkSpeed * researchEffect.giveBonusValue(GridPower.GridPowerId.championSpot, false)/100;
				}
			}
			if (shipDpsSpeed!= null){
				shipDpsSpeed.text = atkSpeed.ToString("0.0")+"s";
				if (shipDpsSpeedSlider != null)
					shipDpsSpeedSlider.sliderValue = Mathf.Lerp(1f, 0, (atkSpeed - minAtkSpeed) / (maxAtkSpeed - minAtkSpeed));
			}

			{
				Research spartiatlaw =  Player.instance.researches.Find(c => c.id == "spartiatlaw");
				if (spartiatlaw.researchLevel > 0)
				{
					// Cast without the +0.5 used in the hero branch, so 7.6 becomes 7 here.
					def += (int)(researchEffect.getVariable("spartiatlaw", "defPercent", spartiatlaw.researchLevel));
				}
			}
			if (tacticalFormation.researchLevel >0)
			{
				if (GridCell.getDepthPosition(shipUnit.ship.position) ==3)
					def += (int)(researchEffect.getVariable("tacticalformation", "defBonus", tacticalFormation.researchLevel));
			}
			if (gridPower != null)
			{
					if (gridPower.id == GridPower.GridPowerId.defenseSpot)
					{
						def += (int)researchEffect.giveBonusValue(GridPower.GridPowerId.defenseSpot, true);
					}
					else if (gridPower.id == GridPower.GridPowerId.attackSpot)
					{
						def -= (int)researchEffect.giveBonusValue(GridPower.GridPowerId.attackSpot, false);
					}
					else if (gridPower.id == GridPower.GridPowerId.happySpot)
					{
						def -= (int)researchEffect.giveBonusValue(GridPower.GridPowerId.happySpot, false);
					}
			}
			if (shipDefense!=null)
			{
				shipDefense.text = def+"%";
				if (shipDefenseSlider != null)
					shipDefenseSlider.sliderValue = def/maxDefense;
			}
		}
		// Runs after the stats so the decoration reflects the ship's level.
		initDecoration();
	}

	private void initDecoration()
	{
		if (decorationCtrl != null)
		{
			// Skipped when no DecorationController is assigned.
			decorationCtrl.updateDecoration(shipUnit.ship.level);
		}
	}

	/// <summary>
	/// Does nothing when zoomOnFocus is off or shipUnit is null. Otherwise it fires a camera focus
	/// event on the ship's world position and plays a sound named after the lower-cased ship type.
	/// </summary>
	public void focusShip()
	{
		if (zoomOnFocus && shipUnit != null)
		{
			Events.instance.FireFocusCameraOnPointEvent(shipUnit.transform.position, false, false, false);
			
			ObjectSoundManager.instance.playSound(shipUnit.ship.type.ToString().ToLower(), true);
		}
	}
	
	/// <summary>
	/// Heroes cannot be given up. For other ships a confirmation popup opens with this object as
	/// its receiver, and confirm below carries out the abandon.
	/// </summary>
	private void deleteBoat()
	{
		if(shipUnit.ship.type != Ship.ShipType.hero) {
			GameObject DeleteConfirmPopup = GUIManager.instance.displayUIElement("ConfirmPopup");
			DeleteConfirmPopup.GetComponent<ConfirmMessagePopup>().reciever = gameObject;
			DeleteConfirmPopup.GetComponent<ConfirmMessagePopup>().confirmationTitle = GameLocalization.instance.Get("Warning");
			DeleteConfirmPopup.GetComponent<ConfirmMessagePopup>().confirmationMessage = GameLocalization.instance.Get("Confirm_giveUpBoat_Msg");
			DeleteConfirmPopup.GetComponent<ConfirmMessagePopup>().confirmationQuestion = GameLocalization.instance.Get("Confirm_giveUpBoat_Question");
		}
	}
	
	/// <summary>
	/// Notifies the server first, then marks the ship dead with a lastFight ten years before server
	/// time, and refreshes the boat grid before this row is removed.
	/// </summary>
	public void confirm(){
		ServerManager.instance.sendAbandonShip(shipUnit.ship.id);
		shipUnit.ship.alive = false;
		shipUnit.ship.lastFight = Player.instance.getServerTime().AddYears(-10);
		BoatGridManager.instance.onRefreshBoatGrid(false);
		
		// A HUD instance is hidden by its object name; otherwise the parent board destroys the row
		// for this ship id.
		if(gameObject.name.Contains("HUD")){
			GUIManager.instance.hideUIElement(gameObject.name);
		} else {
			parentUi.GetComponent<ShipBoardUI>().destroyShip(shipUnit.ship.id);
		}
	}
	
	/// <summary>
	/// Cuts the typed name to 15 characters, then removes every non-alphanumeric character, and
	/// writes the result to the harbour copy and to the server.
	/// </summary>
	void OnSubmit()
	{
		// limit the number of chars
		if(shipName.text.Length >= 15) {
			shipName.text = shipName.text.Substring(0, 15);
		}
		if (!System.Text.RegularExpressions.Regex.Match(shipName.text, "^[a-zA-Z0-9]+$").Success)
		{   // remove forbidden chars
			for (int i = 0; i < shipName.text.Length; i++)
			{
				// Each bad character is replaced everywhere by '#', which keeps the string length
				// and loop indices stable. The '#' marks are then removed together, so "My Boat!"
				// becomes "MyBoat".
				if (!System.Text.RegularExpressions.Regex.Match(shipName.text[i].ToString(), "^[a-zA-Z0-9]+$").Success)
				{
					shipName.text = shipName.text.Replace(shipName.text[i], '#');
					
				}
			}
			shipName.text = shipName.text.Replace("#", "");
		}
		if (BoatGridManager.instance != null)
		{
			// Updates the name on the matching harbour ShipData and fires a name-changed event;
			// the server call below runs even when no match is found.
			ShipData ship = BoatGridManager.instance.getAllBoatsInHarbour(true).Find(c => c.ship.id == shipUnit.ship.id);
			if (ship != null)
			{
				ship.ship.name = shipName.text;
				Events.instance.FireBoatNameChangedEvent(ship.ship.id);
			}
		}
		
		ServerManager.instance.sendChangeShipName(shipUnit.ship.id, shipName.text);
	}
	
	public void notifySelected(){
		if(parentUi != null) {
			// DontRequireReceiver lets a parent without a shipLineSelected handler ignore the
			// message.
			parentUi.SendMessage("shipLineSelected", this, SendMessageOptions.DontRequireReceiver);
		}
		focusShip();
	}
	
	/// <summary>
	/// Slider maxima come from the best ship values in BoatsManager, while minimum cooldown and
	/// maximum defence are fixed at 0.3 and 50.
	/// </summary>
	public void setMaxValues()
	{
		maxHpMax = BoatsManager.instance.getBestShipMaxHp();
		maxDps = BoatsManager.instance.getBestShipDps();
		maxRange = BoatsManager.instance.getBestShipRange();
		maxSpeed = BoatsManager.instance.getBestShipSpeed();
		maxMana = BoatsManager.instance.getMaxMana();
		maxAtkSpeed = BoatsManager.instance.getBestShipAtkSpeed();
		minAtkSpeed = 0.3f;
		maxDefense = 50f;
	}
	
	/// <summary>
	/// Depth-first over all descendants, not t itself. Each child gets the layer before its own
	/// children, and Shadow, Light or Wave children are deactivated after their subtree is handled.
	/// </summary>
	private void changeLayersRecursively(Transform t, string layer) 
	{
		for(int i = 0; i < t.childCount; i++) {
			t.GetChild(i).gameObject.layer = LayerMask.NameToLayer(layer);
			if(t.GetChild(i).childCount > 0) {
				changeLayersRecursively(t.GetChild(i),layer);
			}
			if(t.GetChild(i).name.Equals("Shadow") || t.GetChild(i).name.Equals("Light") || t.GetChild(i).name.Equals("Wave")) {
				t.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
	
	public void close()
	{
		// Hides the UI element registered under this object's name.
		GUIManager.instance.hideUIElement(gameObject.name);
	}
}
