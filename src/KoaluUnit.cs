using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One worker (koalu) of the island, made by KoaluManager from the player's Peasant. It works at the
/// building it is assigned to (affectation), standing at one of the building's entries, while it
/// has energy: each second of work spends 1 / depletionPeriod energy points, its bonus energy
/// first. With no energy left it sleeps and gives no work until the server sets its energy again.
/// Assignments go through the server: KoaluManager and Affectable fire the requests, and this
/// worker moves when the Granted event names it.
/// </summary>
public class KoaluUnit : MonoBehaviour
{
	public string id;
	// Energy points, 0 to KoaluManager.maxEnergy.
	public float energy;
	// Extra energy, as a fraction of KoaluManager.maxEnergy.
	public float bonusEnergy;
	// Work given to its building each second while awake (research energy, or gathered units).
	public float workPerSecond = 1f;

	public Affectable affectation;
	// The entries of its building it stands at.
	public List<Entry> currentEntries = new List<Entry>();
	// The entry it has picked and is walking to.
	public Entry entryFocused;

	// Skins; the one that fits the building's work is shown (changeSkinByResearchType).
	public GameObject defaultSkin;
	public GameObject builderSkin;
	public GameObject researcherSkin;
	public GameObject gathererSkin;
	// Its HUD over its head (energy), once shown.
	public KoaluHUD hud;

	void Awake() {
		Events.instance.AffectationGrantedEvent += onAffectationGranted;
		Events.instance.UnaffectationGrantedEvent += onUnaffectationGranted;
		Events.instance.SetKoaluEnergyGrantedEvent += onSetKoaluEnergyGranted;
	}

	void OnDestroy() {
		if (Events.instance != null) {
			Events.instance.AffectationGrantedEvent -= onAffectationGranted;
			Events.instance.UnaffectationGrantedEvent -= onUnaffectationGranted;
			Events.instance.SetKoaluEnergyGrantedEvent -= onSetKoaluEnergyGranted;
		}
		if (affectation != null) {
			affectation.unaffect(this);
		}
		if (KoaluManager.instance != null) {
			KoaluManager.instance.koalus.Remove(this);
		}
	}

	public void init(Peasant peasant) {
		id = peasant.id;
		energy = peasant.energy;
		bonusEnergy = peasant.energyBonus;
	}

	public float getCurrentEnergy() {
		return energy;
	}

	public float getBonusEnergy() {
		return bonusEnergy;
	}

	/// <summary>
	/// Work given to this building in one second (one energy tick): none for another building, and
	/// none while asleep.
	/// </summary>
	public float getWork(Affectable building) {
		if (building == null || building != affectation || energy <= 0) {
			return 0f;
		}
		return workPerSecond;
	}

	/// <summary>
	/// Spends the energy of this many seconds of work. Idle and sleeping workers spend none.
	/// </summary>
	public void consumeEnergy(float seconds) {
		if (affectation == null || energy <= 0) {
			return;
		}
		float maxEnergy = KoaluManager.instance.maxEnergy;
		float points = seconds / KoaluManager.instance.depletionPeriod;
		float fromBonus = Mathf.Min(points, bonusEnergy * maxEnergy);
		if (maxEnergy > 0) {
			bonusEnergy = Mathf.Max(0f, bonusEnergy - fromBonus / maxEnergy);
		}
		energy = Mathf.Max(0f, energy - (points - fromBonus));
		Events.instance.FireEnergyChangedEvent(this, energy);
	}

	/// <summary>
	/// Works at this building from now on (null: idle): leaves its old building and its entries,
	/// joins the new one, and takes the building's first free entry when there is one.
	/// </summary>
	public void setAffectation(Affectable building) {
		if (building == affectation) {
			return;
		}
		if (affectation != null) {
			leaveBuilding();
		}
		if (building == null) {
			return;
		}
		affectation = building;
		building.affect(this);
		building.cleanTrashEntries();
		Entry entry = building.getFirstAvailableEntry();
		if (entry != null) {
			entry.occupiedBy = this;
			currentEntries.Add(entry);
			transform.position = entry.transform.position;
		}
		changeSkinByResearchType(false);
		Events.instance.FireRefreshBuildingUIEvent(building);
	}

	void leaveBuilding() {
		Affectable old = affectation;
		affectation = null;
		foreach (Entry entry in currentEntries) {
			if (entry != null && entry.occupiedBy == this) {
				entry.occupiedBy = null;
			}
		}
		currentEntries.Clear();
		if (entryFocused != null) {
			if (entryFocused.focusedBy == this) {
				entryFocused.focusedBy = null;
			}
			entryFocused = null;
		}
		old.unaffect(this);
		changeSkinByResearchType(true);
		Events.instance.FireRefreshBuildingUIEvent(old);
	}

	/// <summary>
	/// Shows the skin of its building's work: a builder for a building level or a boat, a
	/// researcher for a research, a gatherer in a mine. backToDefault (or no building) shows the
	/// default skin.
	/// </summary>
	public void changeSkinByResearchType(bool backToDefault) {
		GameObject skin = defaultSkin;
		if (!backToDefault && affectation != null) {
			if (!affectation.isCurrentResearchEmpty()) {
				skin = affectation.currentResearch.type == Research.researchType.research.ToString() ? researcherSkin : builderSkin;
			} else if (affectation.currentTask == Affectable.taskType.GatherGold || affectation.currentTask == Affectable.taskType.GatherMana) {
				skin = gathererSkin;
			}
		}
		if (skin == null) {
			skin = defaultSkin;
		}
		GameObject[] skins = { defaultSkin, builderSkin, researcherSkin, gathererSkin };
		foreach (GameObject s in skins) {
			if (s != null) {
				s.SetActive(s == skin);
			}
		}
	}

	void onAffectationGranted(KoaluUnit koalu, Affectable building) {
		if (koalu == this) {
			setAffectation(building);
		}
	}

	void onUnaffectationGranted(KoaluUnit koalu) {
		if (koalu == this && affectation != null) {
			leaveBuilding();
		}
	}

	void onSetKoaluEnergyGranted(KoaluUnit koalu, int newEnergy) {
		if (koalu == this) {
			energy = newEnergy;
			Events.instance.FireEnergyChangedEvent(this, energy);
		}
	}
}
