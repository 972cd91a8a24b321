/*
 * Spawns a short-lived decorative fleet above this object at random intervals, once the tutorial
 * is finished and the player is not visiting a friend. Each period of frequencePop seconds it
 * rolls chancePop percent. The roll only happens while no other fleet is out and this spawner's
 * index has not played yet; EnvironnementManager.boatIsMoving is shared by all spawners. The fleet
 * is either random or a copy of a friend's ships in their alliance colors, fetched through chained
 * asynchronous server loads of the user, their ships and their alliance. createVisitors builds it
 * from instanceABoat copies placed by getPositionByIndex, and destroyAndFree, invoked destroyTime
 * seconds later, removes it and releases the shared flag.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;
using System.Linq;
using System;

public class BoatSpawnIsland : MonoBehaviour {

	/// <summary>
	/// Template cloned as the fleet's parent; it is placed 3 units above this object and every boat
	/// is parented to it.
	/// </summary>
	public GameObject moveableElement;
	/// <summary>
	/// Prefab holding a TapToBreak component, cloned onto each boat's selection collider.
	/// </summary>
	public GameObject tapToBreakObj;

	/// <summary>
	/// Percent chance from 0 to 100, compared with Random.Range(0f,100f) once per period.
	/// </summary>
	public float chancePop;
	public float frequencePop;
	public float destroyTime;
	/// <summary>
	/// Slot checked in EnvironnementManager.alreadyPlayed and passed to setBoatMoverPlayed when the
	/// fleet is removed.
	/// </summary>
	public int index;

	/// <summary>
	/// Root of the current fleet; destroyAndFree destroys it.
	/// </summary>
	private GameObject moverParent;
	private float timeStart;

	void Start()
	{
		timeStart = Time.time;
		// Shifts this instance's period by up to half a second either way, so a value of 20
		// becomes something between 19.5 and 20.5.
		frequencePop = frequencePop + UnityEngine.Random.Range(-0.5f, 0.5f);
	}

	void Update () {
		if(!SocialManager.instance.isVisitingFriend)
		{
			if(Player.instance.userData.tutoStep >= TutorialManager.instance.tutorialMaxStep) {
				// The timer restarts on every elapsed period, whether or not the roll succeeds.
				if(Time.time > timeStart + frequencePop) {
					timeStart = Time.time;
					if(EnvironnementManager.instance.boatIsMoving == false && !EnvironnementManager.instance.alreadyPlayed[index] && UnityEngine.Random.Range(0f,100f) < chancePop) {
						// Claimed before the asynchronous loads start, so no other spawner begins
						// a fleet while the requests are pending.
						EnvironnementManager.instance.boatIsMoving = true;
						// The friend-fleet chance is 5 percent per friendship, clamped to 10..50:
						// 1 friend gives 10, 3 give 15, and 12 or more give 50.
						if(SocialManager.instance.friendships.Count > 0 && UnityEngine.Random.Range(0f,100f) < Mathf.Clamp(5f*(float)SocialManager.instance.friendships.Count, 10f, 50f)) {
							ServerManager.instance.loadUser(SocialManager.instance.friendships[UnityEngine.Random.Range(0,SocialManager.instance.friendships.Count)].friendId, delegate(User user) {
								ServerManager.instance.loadFriendShips(user.userId, delegate(List<Ship> ships) {
									// Users without an alliance, or in newPlayersArchipel, get the
									// neutral color and flag index -1 with no alliance lookup.
									if(!string.IsNullOrEmpty(user.allianceId) && !user.allianceId.Equals("newPlayersArchipel")) {
										ServerManager.instance.loadAlliance(user.allianceId, delegate(Alliance a) {
											// Unity's overloaded equality makes a destroyed
											// component compare equal to null, so a reply that
											// arrives after this spawner is gone is dropped.
											if(this == null)
											{
												return;
											}
											createVisitors(AllianceManager.instance.getAvailableColorByHexCode(a.colorHexa), a.pictoIndex, ships, user.userDisplayName);
											Invoke("destroyAndFree", destroyTime);
										}, delegate() { 
											//alliance pas trouver
											if(this == null)
											{
												return;
											}
											createVisitors(BoatsManager.instance.NeutralColor, -1, ships, user.userDisplayName);
											Invoke("destroyAndFree", destroyTime);
										});
									}else {
										if(this == null)
										{
											return;
										}
										createVisitors(BoatsManager.instance.NeutralColor, -1, ships, user.userDisplayName);
										Invoke("destroyAndFree", destroyTime);
									}
								});
							});
						}
						else {
							// Random fleet: -99 tells createVisitors to pick a random flag and
							// color and to generate random escorts.
							createVisitors(Color.white, -99, null);
							Invoke("destroyAndFree", destroyTime);
						}
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		// Stops the pending destroyAndFree call that Update scheduled.
		CancelInvoke("destroyAndFree");
	}

	/// <summary>
	/// pictoIndex -99 means a random fleet. Any other value, including -1 for a neutral friend,
	/// means a friend fleet whose ships list must contain a hero.
	/// </summary>
	public void createVisitors(Color allianceColor, int pictoIndex = -99, List<Ship> ships = null, string friendName = "")
	{
		moverParent = Instantiate(moveableElement, transform.position, transform.rotation) as GameObject;
		moverParent.transform.localScale = Vector3.one;
		moverParent.transform.SetParent(transform);
		moverParent.transform.localPosition = Vector3.zero + Vector3.up * 3f;
		moverParent.SetActive(true);
		// A random flag and color are drawn on every call but are kept only in the -99 case.
		int pictoIndexInject = UnityEngine.Random.Range(0, AllianceManager.instance.availableFlags.Length);
		Color colorinject = AllianceManager.instance.availableColors[UnityEngine.Random.Range(0, AllianceManager.instance.availableColors.Length)];
		if(pictoIndex != -99) {
			colorinject = allianceColor;
			pictoIndexInject = pictoIndex;
		}
		TapToBreak captainHud = instanceABoat(moverParent, Ship.ShipType.hero, pictoIndexInject, colorinject, 0);

		// The captain is labelled with the friend's name and the name of their hero ship; hero
		// entries are then removed so escorts come only from the other ships.
		if(pictoIndex != -99) {
			EnvironnementManager.instance.putLabel(captainHud.hudAnchor, friendName, ships.Find(delegate(Ship c) {
				return c.type == Ship.ShipType.hero;
			}).name);
			captainHud.isAFriend = true;
			ships.RemoveAll(delegate(Ship c) {
				return c.type == Ship.ShipType.hero;
			});
		}

		if(ships == null)
		{
			// Random fleet: each of the four escort slots is filled with a 50 percent chance,
			// using a type from 1 to 10, because the upper bound of the integer Random.Range is
			// excluded.
			for(int i = 1; i < 5; i++) {
				if(UnityEngine.Random.Range(0f,100f) < 50f) {
					TapToBreak tb = instanceABoat(moverParent, (Ship.ShipType)UnityEngine.Random.Range(1, 11), pictoIndexInject, colorinject, i, captainHud);
					captainHud.hudOthers.Add(tb.hudAnchor);
				}
			}
		}
		else {
			// Up to four escorts are drawn without repetition, because each pick is removed from
			// ships: 6 remaining ships give 4 distinct escorts, and 2 give 2.
			int escortCount = Mathf.Clamp(ships.Count, 0, 4);
			for(int i = 1; i < 1+escortCount; i++) {			
				int indexRand = UnityEngine.Random.Range(0, ships.Count);
				TapToBreak tb = instanceABoat(moverParent, ships[indexRand].type, pictoIndexInject, colorinject, i, captainHud);
				captainHud.hudOthers.Add(tb.hudAnchor);
				EnvironnementManager.instance.putLabel(tb.hudAnchor,"", ships[indexRand].name);
				ships.RemoveAt(indexRand);
			}
		}

	}

	/// <summary>
	/// Clones the agent of the prefab for type and switches off its navigation, AI, colliders,
	/// combat collider, weapon slot and selection, so it is only a visual, then attaches a
	/// TapToBreak. Returns null when BoatsManager has no boat for type.
	/// </summary>
	public TapToBreak instanceABoat(GameObject moverParent, Ship.ShipType type, int pictoIndex, Color sailColor, int indexPlacement, TapToBreak hudCaptain = null)
	{
		GameObject boat = BoatsManager.instance.getGameboatByType(type);
		if(boat != null)
		{
			GameObject agentManager =  Instantiate<GameObject>(boat.GetComponent<BoatUnit>().agentManager.gameObject);
			agentManager.GetComponent<NavMeshAgent>().enabled = false;
			agentManager.GetComponent<AgentManager>().enabled = false;
			agentManager.GetComponent<SinkableComponent>().boatUnit = null;
			agentManager.GetComponent<Collider>().enabled = false;
			agentManager.transform.GetChild(0).FindChild("CombatCollider").gameObject.SetActive(false);
			agentManager.transform.FindChild("WeaponSlot").gameObject.SetActive(false);
			GameObject selectCollider = agentManager.transform.FindChild("SelectionCollider").gameObject;
			selectCollider.GetComponent<SelectableBoat>().enabled = false;
			selectCollider.GetComponent<Collider>().enabled = false;

			GameObject hudAnchor = agentManager.transform.GetChild(0).FindChild("HudTarget").gameObject;

			WaveDisplaySlave wds = agentManager.GetComponent<WaveDisplaySlave>();
			if(wds != null) {
				// Registers the copy with the wave display as a moving transform.
				WaveDisplayMaster.instance.recordedAsMoving.Add(wds.transform);
			}

			GameObject tapInst = Instantiate(tapToBreakObj, selectCollider.transform.position, selectCollider.transform.rotation) as GameObject;
			tapInst.transform.SetParent(selectCollider.transform);
			tapInst.transform.localPosition = Vector3.zero;
			tapInst.transform.localScale = Vector3.one;

			TapToBreak tapTobreak = tapInst.GetComponent<TapToBreak>();
			// The hero gets 10 life; any other boat gets its type's integer value clamped to 3..7,
			// so type 2 gives 3 and type 9 gives 7.
			tapTobreak.life = (type == Ship.ShipType.hero) ? 10 : Mathf.Clamp((int)type, 3, 7);
			tapTobreak.type = type;
			tapTobreak.hudAnchor = hudAnchor;
			tapTobreak.pictoIndex = pictoIndex;
			tapTobreak.colorIndex = sailColor;
			tapTobreak.hudOthers = new List<GameObject>();
			tapTobreak.destroyingTime = destroyTime;
			// Each escort keeps the captain's HUD anchor, and createVisitors adds each escort's
			// anchor to the captain, so the fleet's HUDs are linked both ways.
			if(hudCaptain != null) {
				tapTobreak.hudOthers.Add(hudCaptain.hudAnchor);
			}

			agentManager.GetComponentInChildren<BoatModel>().setForceSails(sailColor, pictoIndex, true);

			agentManager.transform.SetParent(moverParent.transform);
			agentManager.transform.localRotation = Quaternion.identity;
			// Placement 0, the captain, sits at the parent's origin; placements 1 to 4 are offset
			// by getPositionByIndex.
			agentManager.transform.localPosition = Vector3.zero + getPositionByIndex(moverParent.transform, indexPlacement);
			agentManager.transform.localScale = Vector3.one;

			return tapTobreak;
		}
		return null;
	}

	/// <summary>
	/// Returns a random offset of 45 to 70 units along each of t's right and forward axes: 1 is
	/// front right, 2 front left, 3 back right and 4 back left; any other index gives zero.
	/// </summary>
	public Vector3 getPositionByIndex(Transform t, int indexPlacement)
	{
		switch(indexPlacement) {
			case 1:
				return t.right * UnityEngine.Random.Range(45f, 70f) + t.forward * UnityEngine.Random.Range(45f, 70f);
			case 2:
				return -t.right * UnityEngine.Random.Range(45f, 70f) + t.forward * UnityEngine.Random.Range(45f, 70f);
			case 3:
				return t.right * UnityEngine.Random.Range(45f, 70f) - t.forward * UnityEngine.Random.Range(45f, 70f);
			case 4:
				return -t.right * UnityEngine.Random.Range(45f, 70f) - t.forward * UnityEngine.Random.Range(45f, 70f);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Called by name through Invoke after destroyTime; it marks this spawner's index as played and
	/// frees the shared flag so another fleet can spawn.
	/// </summary>
	public void destroyAndFree()
	{
		Destroy(moverParent);
		EnvironnementManager.instance.setBoatMoverPlayed(index);
		EnvironnementManager.instance.boatIsMoving = false;
	}
}
