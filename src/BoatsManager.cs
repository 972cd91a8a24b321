/*
 * Keeps a singleton that survives scene loads and answers questions about ships, team colors and
 * sail textures. Ship queries go through getGameboatByType, which scans gameBoats for the prefab
 * whose ShipData has the requested type, and the stat getters then read components off that
 * prefab. Champion stats read fixed ship types and, for health, damage and mana, add a research
 * percentage from researchEffect. Team colors depend on alliance, friend-visit and campaign-mode
 * state read from other singletons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BoatsManager : MonoBehaviour
{
	public Vector2 gridSize;
	public Vector2 cellSize;

	public Color NeutralColor;
	public Color FriendColor;
	public Color PiratesColor;

	public Color AllyLifeBarColor;
	public Color EnemyLifeBarColor;

	public List<Texture2D> boatFond;

	public List<SailObject> sails;
	public List<Texture2D> boatDefaultsails;
	public List<Texture2D> boatsails;
	/// <summary>
	/// Prefabs searched by ship type; the first entry with a matching type wins, and each entry
	/// needs a ShipData component for the search to run.
	/// </summary>
	public List<GameObject> gameBoats=new List<GameObject>();
	public ResearchesEffectManager researchEffect;
	public BattleBoatsManager battleBoatManager;

	private static BoatsManager mInst;

	public static BoatsManager instance {
		get {
			return mInst;
		}
	}

	/// <summary>
	/// Only the first instance becomes the singleton, but every instance is still marked to survive
	/// scene loads.
	/// </summary>
	void Awake(){
		if(mInst==null){
			mInst=this;
		}
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Returns null when no prefab has the type, so callers that chain component reads onto it need
	/// the type to be present.
	/// </summary>
	public GameObject getGameboatByType(Ship.ShipType type){
		return gameBoats.Find(delegate (GameObject b) {
			return type==b.GetComponent<ShipData>().ship.type;
		});
	}
	
	public Sprite getShipIconByType(Ship.ShipType type){
		return getGameboatByType(type).GetComponent<ShipData>().shipIcon;
	}
	
	/// <summary>
	/// Matches on the enum name, so id "sniper" finds the prefab whose type is ShipType.sniper; the
	/// id must name a type present in gameBoats.
	/// </summary>
	public ShipData getShipDataById(string id){
		return gameBoats.Find(delegate (GameObject b) {
			return id==b.GetComponent<ShipData>().ship.type.ToString();
		}).GetComponent<ShipData>();
	}
	
	/// <summary>
	/// Friendly uses the alliance color only when the player has an alliance id other than
	/// "newPlayersArchipel", the alliance is loaded with a color, and forceFaction is false; while
	/// visiting a friend with a known alliance, that friend's color is used instead. Enemies get
	/// PiratesColor, or black for colored elements, only in campaign mode; every other case gives
	/// NeutralColor.
	/// </summary>
	public Color getTeamColor(TeamLayerManager.Hostility team, bool forceFaction= false, bool coloredElement = false){
		if(team==TeamLayerManager.Hostility.Friendly){
			if(!string.IsNullOrEmpty(Player.instance.userData.allianceId) && !Player.instance.userData.allianceId.Equals("newPlayersArchipel") && AllianceManager.instance.alliance!=null && !string.IsNullOrEmpty(AllianceManager.instance.alliance.colorHexa) && !forceFaction){			
				if(SocialManager.instance.isVisitingFriend && SocialManager.instance.friendAlliance !=null){
					return AllianceManager.instance.getAvailableColorByHexCode(SocialManager.instance.friendAlliance.colorHexa);
				}else{
					return AllianceManager.instance.getAvailableColorByHexCode(AllianceManager.instance.alliance.colorHexa);
				}
			}else{
				// Both branches give NeutralColor, read from the singleton or from this instance.
				if(Player.instance.userData.factionId!=0){
					return BoatsManager.instance.NeutralColor;
				}else{
					return NeutralColor;
				}
				
			}
		}else{
			if(team==TeamLayerManager.Hostility.Enemy){
				if(GameManager.instance.campaignMode){	
					if(coloredElement){
						return Color.black;
					}else{
						return PiratesColor;
					}
				}else{
					return NeutralColor;
				}
			}else{
				return NeutralColor;
			}
		}
	}

	public Color getLifeBarColor(TeamLayerManager.Hostility team){
		if(team==TeamLayerManager.Hostility.Friendly){
			return AllyLifeBarColor;
		}else{
			if(team==TeamLayerManager.Hostility.Enemy){
				return EnemyLifeBarColor;
			}else{
				// Teams other than Friendly and Enemy get the neutral team color rather than a
				// life bar color.
				return NeutralColor;
			}
		}
	}

	/// <summary>
	/// Returns null when no sail has this id.
	/// </summary>
	public SailObject getSails(int id){
		return sails.Find(delegate (SailObject c) {		
			return c.id==id;		
		});   	 	
	}

	/// <summary>
	/// Negative ids index the default sails as -(id+1): -1 gives index 0, -3 gives index 2. Ids at
	/// or past the end of boatsails fall back to the first default sail.
	/// </summary>
	public Texture2D getBoatSails(int id){
		if(id<0){		
			return  boatDefaultsails[(-1*(id+1))];
		}else{
			if(id>=boatsails.Count){
				return boatDefaultsails[0];
			}
		}		
		return boatsails[id];
	}
	/* Ship Stats */
	/* Common stats */
	public float getShipHP(Ship.ShipType type){
		BoatUnit boatUnit = getGameboatByType(type).GetComponent<BoatUnit>();
		// Reads the prefab's base value, with no research bonus applied.
		float hp = boatUnit.combatComponent.maxHealth;
		return hp;
	}

	public float getShipDPS(Ship.ShipType type){
		BoatUnit boatUnit = getGameboatByType(type).GetComponent<BoatUnit>();
		float dps = boatUnit.getWeaponPrefab().dps;
		return dps;
	}
	
	public float getShipRange(Ship.ShipType type){
		BoatUnit boatUnit = getGameboatByType(type).GetComponent<BoatUnit>();
		// Range is the radius of the weapon prefab's sphere collider.
		float range = boatUnit.getWeaponPrefab().GetComponent<SphereCollider>().radius;
		return range;
	}
	
	public float getShipSpeed(Ship.ShipType type){
		BoatUnit boatUnit = getGameboatByType(type).GetComponent<BoatUnit>();
		float shipspeed = boatUnit.agentManager.agent.speed;
		return shipspeed;
	}

	public float getShipAtkSpeed(Ship.ShipType type){
		BoatUnit boatUnit = getGameboatByType(type).GetComponent<BoatUnit>();
		// The value returned is the weapon's cooldown, not a rate.
		float atkSpeed = boatUnit.getWeaponPrefab().cooldown;
		return atkSpeed;
	}

	/* Champion stats */
	public float getBestShipMaxHp(){
		// Champion health comes from the iceCube prefab; with 1000 base health and a research
		// value of 10, hp becomes 1000 + 1000*10/100 = 1100.
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.iceCube).GetComponent<BoatUnit>();
		float hp = boatUnit.combatComponent.maxHealth;
		hp = hp + hp*researchEffect.getVariable("braveheart", "healthPercent")/100;//10% Research Effect
		return hp;
	}
	
	public float getBestShipMaxBonusHp(){
		// A percentage of the research-boosted champion health: 1100 with a boost of 20 gives 220.
		return getBestShipMaxHp()*battleBoatManager.HPMaxShipsBoost/100;
	}
	
	public float getBestShipDps(){
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.sniper).GetComponent<BoatUnit>();
		float dps = boatUnit.getWeaponPrefab().dps;
		dps = dps + dps*researchEffect.getVariable("unitedwestand", "atkPercent")/100; //10% Research Effect
		return dps;
	}
	
	public float getBestShipRange(){
		// Range, speed and attack speed use fixed ship types and get no research bonus.
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.sniper).GetComponent<BoatUnit>();
		float range = boatUnit.getWeaponPrefab().GetComponent<SphereCollider>().radius;
		return range;
	}
	
	public float getBestShipSpeed(){
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.kamikaze).GetComponent<BoatUnit>();
		float shipspeed = boatUnit.agentManager.agent.speed;
		return shipspeed;
	}
	public float getBestShipAtkSpeed(){
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.sniper).GetComponent<BoatUnit>();
		float atkSpeed = boatUnit.getWeaponPrefab().cooldown;
		return atkSpeed;
	}
	
	public float getMaxMana(){
		BoatUnit boatUnit = getGameboatByType(Ship.ShipType.hero).GetComponent<BoatUnit>();
		float maxMana = boatUnit.combatComponent.maxMana;
		// Mana follows the same percentage formula as health, based on the hero prefab.
		maxMana = maxMana + maxMana*researchEffect.getVariable("whereismymana", "manaPercent")/100;//10% Research Effect
		return maxMana;
	}
}
/// <summary>
/// Serializable so sail lists can be edited in the inspector; getSails matches on id.
/// </summary>
[System.Serializable]
public class SailObject{
	public string idInspector;
	public int id;
	public Texture2D texture;
	public Vector2 offsetTexture;
}
