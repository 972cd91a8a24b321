/*
 * Keeps a singleton that survives scene loads, collects the Affectable buildings and their info
 * controllers found under it, and reacts to granted research. A completed building-level research
 * sets the matching building's level by message, sends a null selection, reports tutorial steps
 * and plays an upgrade effect. A plain research plays a research effect on the building named by
 * the research. It also handles selection, gather particles, iTween punch-scale animations,
 * highlight toggling and a display rank for building ids.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BuildingsManager : MonoBehaviour
{
	private static BuildingsManager mInst;

	public GameObject upgradeEffect;
	public GameObject researchEffect;
	public GameObject gatherGoldEffect;
	public GameObject gatherManaEffect;
	public int particleGatherMinimum;
	public int particleGatherMaximum;

	public List<Affectable> affectables=new List<Affectable>();
	public List<BuildingInfosController> controllers=new List<BuildingInfosController>();
	public List<AffectableFeedback> feedbacks=new List<AffectableFeedback>();

	public string[] apparitionOrder;

	public Affectable selectedAffectable;
	public float punchAnimationTime = 1.0f;
	public Vector3 punchAnimationAmount = Vector3.up*0.2f;

	public static BuildingsManager instance {
		get {
			return mInst;
		}
	}
	
	/// <summary>
	/// Only the first instance registers its child buildings and is kept across scenes; a later
	/// instance collects nothing.
	/// </summary>
	void Awake(){
		if(mInst==null){
			mInst=this;
			
			DontDestroyOnLoad(this);
			
			Affectable[] childAffectables=transform.GetComponentsInChildren<Affectable>();
			foreach(Affectable tmp in childAffectables){
				affectables.Add(tmp);
			}
			BuildingInfosController[] childControllers=transform.GetComponentsInChildren<BuildingInfosController>();
			foreach(BuildingInfosController tmp in childControllers){
				controllers.Add(tmp);
			}
		}
	}

	// Use this for initialization
	void Start () {		
		// Subscribed in Start and removed in OnDestroy so the handler is not left attached to the
		// event after this object is gone; Events.instance must exist by Start.
		Events.instance.CompleteResearchGrantedEvent += onCompleteResearchGranted;
	}
	
	void OnDestroy() {
		Events.instance.CompleteResearchGrantedEvent -= onCompleteResearchGranted;
	}

	/// <summary>
	/// The selection event is fired even for null, which is how deselection is announced; the menu
	/// and sound only run for a real building, and ids containing "market" play no sound.
	/// </summary>
	public void changeSelection(Affectable affectable)
	{
		selectedAffectable = affectable;
		Events.instance.FireBuildingSelectedEvent(affectable);
		if(affectable!=null){
			affectable.displayBuildingMenu();
			
			if(!affectable.buildingId.Contains("market")){
				ObjectSoundManager.instance.playSound(selectedAffectable);
			}
		}
	}

	public void validNotif(Affectable affectable){
		ValidResearchButton validButton = getValidButton(affectable);
		if(validButton!=null && validButton.setActivation) {
			validButton.valid();
		}
	}

	public ValidResearchButton getValidButton(Affectable affectable){
		BuildingInfosController buildingInfosController = affectable.GetComponentInChildren<BuildingInfosController>();
		// Null when the building has no info controller below it.
		return buildingInfosController!=null ? affectable.GetComponentInChildren<BuildingInfosController>().executant.validButton : null;
	}

	void onCompleteResearchGranted(Research res){
		// Research types are compared as enum names, so buildingLevel + "" yields "buildingLevel".
		if(res.type==Research.researchType.buildingLevel+""){
			Affectable concerned = affectables.Find(delegate (Affectable a) {		
				return a.buildingId == res.id;		
			});
			if(concerned!=null){
				//		Set the level of the building
				concerned.SendMessage("setBuildingLevel",res.researchLevel);
				
				//		Update the button				
				Events.instance.FireBuildingSelectedEvent(null);
				// Both tutorial checks run on every upgrade, each passing whether the building id
				// contains its keyword.
				TutorialManager.instance.validActionTuto(concerned.buildingId.Contains("goldMine"),TutoIslandRoutine.ValidStepAction.GOLDMINECOMPLETED);
				TutorialManager.instance.validActionTuto(concerned.buildingId.Contains("shipYard"),TutoIslandRoutine.ValidStepAction.SHIPYARDCOMPLETED);

				playAnimationUpgrade(concerned);
			}
		}else if(res.type==Research.researchType.research+""){
			Affectable concerned = affectables.Find(delegate (Affectable a) {		
				return a.buildingId == res.building;		
			});
			// Building lookup can yield null here; playAnimationResearch ignores a null building.
			playAnimationResearch(concerned);
		}
	}

	/// <summary>
	/// Mathf.Lerp clamps amount to 0..1, so 0 emits the minimum and 1 the maximum; with 10 and 30,
	/// amount 0.5 emits 20 particles. Emission rate is set to zero so only this one burst plays.
	/// </summary>
	public void playAnimationGather(Affectable concerned,bool isGold, float amount){
		if(concerned!=null && gatherGoldEffect!=null && gatherManaEffect!=null){
			GameObject effect = Instantiate(isGold ? gatherGoldEffect: gatherManaEffect) as GameObject;
			effect.transform.parent = concerned.rootFeedback.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;

			effect.GetComponent<ParticleSystem>().emissionRate = 0;
			effect.GetComponent<ParticleSystem>().Emit((int)Mathf.Lerp(particleGatherMinimum,particleGatherMaximum,amount));
		}
	}
	
	public void playAnimationUpgrade(Affectable concerned){
		if(concerned!=null && upgradeEffect!=null){
			GameObject effect = Instantiate(upgradeEffect) as GameObject;
			effect.transform.parent = concerned.rootFeedback.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void playAnimationResearch(Affectable concerned){
		if(concerned!=null && researchEffect!=null){
			GameObject effect = Instantiate(researchEffect) as GameObject;
			effect.transform.parent = concerned.rootFeedback.transform;
			effect.transform.localPosition = Vector3.zero;
			// World rotation is reset here, unlike the other effects, which reset local rotation.
			effect.transform.rotation = Quaternion.identity;
		}
	}

	public Affectable getBuildingById(string id){
		return affectables.Find(delegate (Affectable a) {
			return a.buildingId==id;
		});
	}
	
	/// <summary>
	/// Needs a current selection; with none, selectedAffectable is null.
	/// </summary>
	public void punchBuilding(){
		Hashtable ht = new Hashtable();
		ht.Add("time",punchAnimationTime);
		ht.Add("amount",punchAnimationAmount);
		iTween.PunchScale(selectedAffectable.getModel().gameObject,ht);
	}

	public void punchBuilding(string id){
		Hashtable ht = new Hashtable();
		ht.Add("time",punchAnimationTime);
		ht.Add("amount",punchAnimationAmount);
		// The id must name a registered building.
		iTween.PunchScale(getBuildingById(id).getModel().gameObject,ht);
	}

	public void activeSurbrillance(string id, bool active){
		ActiveSurbrillanceMaterial activeSurbrillanceMaterial = getBuildingById(id).GetComponentInChildren<ActiveSurbrillanceMaterial>();
		if(activeSurbrillanceMaterial!=null){
			activeSurbrillanceMaterial.activeSurbmaterial(active);
		}
	}	

	/// <summary>
	/// Returns the index of the first entry contained in the lower-cased id, so entries must be
	/// lower case to match; with entries "goldmine" and "shipyard", id "ShipYard_1" gives 1. Ids
	/// matching no entry get the array length and rank last.
	/// </summary>
	public int getApparitionOrder(string id){
		int pos=0;
		for(int i=0;i<apparitionOrder.Length;i++){
			if(id.ToLower().Contains(apparitionOrder[i])){
				return pos;
			}
			pos++;
		}
		return pos;
	}
}
