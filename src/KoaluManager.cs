using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island's workers and their rules. Once the island is loaded it makes one KoaluUnit per
/// Peasant of the player (at the building the peasant is assigned to), then runs the energy
/// routine: each second it fires Events.PlayEnergyRoutine (the buildings turn their workers' work
/// into progress, gold or mana) and the working koalus spend that second's energy. It keeps the
/// work-to-gold and work-to-mana rates of the mines' current levels.
/// </summary>
public class KoaluManager : MonoBehaviour
{
	public static KoaluManager instance;

	public List<KoaluUnit> koalus = new List<KoaluUnit>();
	// Made for each worker; a bare KoaluUnit object when not set.
	public GameObject koaluPrefab;

	public float maxEnergy = 100f;
	// Seconds of work that spend one energy point.
	public float depletionPeriod = 36f;
	// Gold (mana) one unit of work gives: the mine's rate at its level, raised by the running city
	// consumable.
	public float goldTransformation;
	public float manaTransformation;

	// Time away (Events.PlayEnergyOnPause) still to be spent by the workers at the next tick.
	private float pauseSeconds;
	private bool routineRunning;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	void Start() {
		Events.instance.TransformationChangedEvent += refreshTransformations;
		Events.instance.IslandPropertiesReadyEvent += refreshTransformations;
		Events.instance.CreatePeasantEvent += onCreatePeasant;
		Events.instance.PlayEnergyOnPauseEvent += onEnergyOnPause;
		if (ServerManager.instance.islandReady) {
			onIslandReady();
		} else {
			Events.instance.IslandReadyEvent += onIslandReady;
		}
	}

	void OnDestroy() {
		if (Events.instance == null) {
			return;
		}
		Events.instance.TransformationChangedEvent -= refreshTransformations;
		Events.instance.IslandPropertiesReadyEvent -= refreshTransformations;
		Events.instance.CreatePeasantEvent -= onCreatePeasant;
		Events.instance.PlayEnergyOnPauseEvent -= onEnergyOnPause;
		Events.instance.IslandReadyEvent -= onIslandReady;
	}

	void onIslandReady() {
		Events.instance.IslandReadyEvent -= onIslandReady;
		refreshTransformations();
		StartCoroutine(createKoalusRoutine());
		if (!routineRunning) {
			routineRunning = true;
			StartCoroutine(energyRoutine());
		}
	}

	IEnumerator createKoalusRoutine() {
		// One frame later, so the buildings (which init on the same event) have their entries.
		yield return null;
		foreach (Peasant peasant in Player.instance.peasants) {
			addKoalu(peasant);
		}
		Events.instance.FireRefreshKoaluBoardEvent();
	}

	/// <summary>
	/// One tick a second: Affectable counts a pause's work as one tick's work per second away.
	/// The buildings take the work first, then the workers spend its energy.
	/// </summary>
	IEnumerator energyRoutine() {
		while (true) {
			yield return new WaitForSeconds(1f);
			Events.instance.FirePlayEnergyRoutineEvent();
			float seconds = 1f + pauseSeconds;
			pauseSeconds = 0;
			foreach (KoaluUnit koalu in koalus.ToArray()) {
				if (koalu != null) {
					koalu.consumeEnergy(seconds);
				}
			}
		}
	}

	void onEnergyOnPause() {
		// Same threshold as Affectable's pause work.
		if (GameManager.instance.lastPause >= 1) {
			pauseSeconds += GameManager.instance.lastPause;
		}
	}

	void onCreatePeasant(Peasant peasant) {
		addKoalu(peasant);
		Events.instance.FireRefreshKoaluBoardEvent();
	}

	/// <summary>
	/// The worker of this peasant, made once per peasant id and placed at the building the peasant
	/// is assigned to.
	/// </summary>
	public KoaluUnit addKoalu(Peasant peasant) {
		KoaluUnit koalu = koalus.Find(k => k != null && k.id == peasant.id);
		if (koalu != null) {
			return koalu;
		}
		GameObject go = koaluPrefab != null ? Instantiate(koaluPrefab) : new GameObject();
		go.name = "Koalu_" + peasant.id;
		go.transform.SetParent(transform, false);
		koalu = go.GetComponent<KoaluUnit>();
		if (koalu == null) {
			koalu = go.AddComponent<KoaluUnit>();
		}
		koalu.init(peasant);
		koalus.Add(koalu);
		if (!string.IsNullOrEmpty(peasant.affectation) && BuildingsManager.instance != null) {
			koalu.setAffectation(BuildingsManager.instance.getBuildingById(peasant.affectation));
		}
		return koalu;
	}

	/// <summary>
	/// Asks the server to put idle workers on this building, as many as it has free places; the
	/// ones with the most energy go first and sleeping ones stay idle.
	/// </summary>
	public void autoAffectKoalus(Affectable building) {
		int freePlaces = building.buildingInfos.maxAffectablePeasants - building.affected.Count;
		List<KoaluUnit> idle = koalus.FindAll(k => k != null && k.affectation == null && k.getCurrentEnergy() > 0);
		idle.Sort((a, b) => b.getCurrentEnergy().CompareTo(a.getCurrentEnergy()));
		for (int i = 0; i < freePlaces && i < idle.Count; i++) {
			Events.instance.FireAffectationRequestEvent(idle[i], building);
		}
	}

	public void refreshTransformations() {
		goldTransformation = getTransformation(Player.instance.goldTransformationArray, "goldMine", Consumable.ConsumableType.city_gold);
		manaTransformation = getTransformation(Player.instance.manaTransformationArray, "manaMine", Consumable.ConsumableType.city_mana);
	}

	// As AffectableFeedback: the rate at the mine's research level, raised by the consumable's
	// bonus (rate 2 with bonus 0.5 gives 3). A level past the table takes its last entry.
	float getTransformation(float[] rates, string mineId, Consumable.ConsumableType consumable) {
		if (rates == null || rates.Length == 0) {
			return 0f;
		}
		Research mine = Player.instance.getResearch(mineId);
		int level = mine != null ? mine.researchLevel : 0;
		float rate = rates[Mathf.Clamp(level, 0, rates.Length - 1)];
		return rate + rate * Player.instance.getConsumableValue(consumable, 0f);
	}
}
