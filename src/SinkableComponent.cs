/*
 * Handles a boat's death in battle. sink either hands the boat to resurrection or sends it down by
 * physics, by an animation or by direct destruction. It then notifies the selection,
 * passive-spell, research and event systems and strips the unit of colliders, weapon, agent and
 * lifebar. sinkEffect gathers the boat's materials, shadow and wave trail into fields that
 * turnMaterialColor fades toward waterColor through onColorChanged, and that retrieveSinkEffect
 * restores. sinkSimple runs only the physics and visual part. Once sunk is set, Update destroys
 * the object when it falls below destroyUnder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SinkableComponent : MonoBehaviour
{
	public BoatUnit boatUnit;
	public GameObject sinkSplash;
	public GameObject sinkExplosion;
	public GameObject sinkSwimmer;
	public GameObject sinkFlotteur;
	public GameObject[] koaluToSupressOnSink;
	/// <summary>
	/// Height below which a sunk object is destroyed; the animation and doNotSink paths rely on a
	/// timed Destroy instead.
	/// </summary>
	public float destroyUnder = -100f;
	public float sinkingDrag = 3f;
    public float timeMatTurn = 1f;
    public float delayMatTurn = 0.5f;
    public Color waterColor = new Color(0.05f,0.65f,0.74f,1f);
    /// <summary>
    /// Materials collected by sinkEffect: those whose name contains voiles only fade in alpha,
    /// while the others go to boatMat and are tinted toward waterColor.
    /// </summary>
    List<Material> voilesmats = new List<Material>();
    /// <summary>
    /// Only the last non-voiles material's color is kept, and both onColorChanged and
    /// retrieveSinkEffect apply it to every material in boatMat.
    /// </summary>
    Color baseColor;
    List<Material> boatMat = new List<Material>();
    /// <summary>
    /// Scratch color used to change a single channel, since a material or image color is a struct
    /// property and can't be edited in place.
    /// </summary>
    Color colorPool = new Color(0,0,0,0);
    Image shadow = null;
    float baseAlphaShadow;
    protected bool sunk = false;
    SkinnedMeshRenderer[] skinmesh;

	//resurection
	public bool isBeingResurected;

	//true si le bateau ne sombre pas/drag mais qu'il disparait direct
	public bool doNotSink;
	public bool animOnSunk;
	public AnimationManager animManagerSunk;
	public string animName;
	public float timeBeforeDestruction;
	public bool doesntCallMoral;
	public bool sinkOnAPress;

	// Use this for initialization
	void Start ()
	{
	}

	
	// Update is called once per frame
	void Update ()
	{
		if (sunk)
		{
			if (transform.position.y < destroyUnder)
			{
				Destroy(gameObject);
			}
		}
	}


	public virtual void sink()
	{
		// A boat already waiting for resurrection ignores further sink calls while this flag stays
		// set.
		if (isBeingResurected)
		{
			return;
		}

		if (boatUnit != null) {

			//Résurrection
			TeamLayerManager.Hostility teamRez = boatUnit.GetComponent<TeamLayerManager>().team;
			// Resurrection skips towers, kamikaze boats, boats removed from the fight and boats
			// for which isClement holds, and it needs the passive manager to allow it for the
			// team.
			if (boatUnit.combatComponent.type != Ship.ShipType.tower
				&& boatUnit.combatComponent.type != Ship.ShipType.kamikaze
				&& PassiveSpellManager.instance != null
				&& PassiveSpellManager.instance.canRez(teamRez)
				&& !boatUnit.GetComponent<ShipData>().isRemoveFromFight()
				&& !boatUnit.combatComponent.isClement()) {
				isBeingResurected = true;
				StartCoroutine(PassiveSpellManager.instance.resurectBoat(boatUnit));
				// The rez path only plays the visual fade and strips buffs, then returns before
				// any physics, bookkeeping or destruction, so the unit stays in play.
				sinkEffect();
				//On clean tous les buffs
				for (int i = boatUnit.combatComponent.activeBuffs.Count - 1; i >= 0; i--)
				{
					// Counting down keeps the indices valid if removeBuff takes the buff out of
					// activeBuffs.
					boatUnit.combatComponent.activeBuffs[i].removeBuff();
				}
				return;
            }
		}
		

        // Stopping every coroutine here also ends any fade or swimmer spawning left over from an
        // earlier sinkEffect before new ones start.
        StopAllCoroutines();
		iTween.Stop(gameObject);
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        if (!doNotSink)
		{
			if (!animOnSunk) {
				GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
				GetComponent<Rigidbody>().drag = sinkingDrag;
				GetComponent<Rigidbody>().angularDrag = 1f;
				GetComponent<Rigidbody>().useGravity = true;
				// A random spin of up to 0.6 on x and z makes each wreck roll differently as
				// gravity pulls it under at the sinking drag.
				Vector3 angVelo = new Vector3(Random.Range(-0.6f, 0.6f), 0, Random.Range(-0.6f, 0.6f));
				GetComponent<Rigidbody>().angularVelocity = angVelo;
			}
			else {
				StartCoroutine(sinkAnimRoutine());
			}
		}
		else
		{
			if (sinkExplosion != null)
			{
				GameObject newInst = Instantiate(sinkExplosion, transform.position, sinkExplosion.transform.rotation) as GameObject;
				// The doNotSink path spawns the explosion with emission off and removes the boat
				// after timeBeforeDestruction; sinkEffect below then returns at once for it.
				newInst.GetComponent<ParticleSystem>().enableEmission = false;
			}
			Destroy(gameObject, timeBeforeDestruction);
		}
        
		// Gold feedback is only given for an enemy boat whose isLeurre flag is off, outside the
		// IntroBattle level.
		sinkEffect(boatUnit != null
			&& !boatUnit.combatComponent.isLeurre
			&& boatUnit.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Enemy
			&& AssetBundleLoader.instance.loadedLevelName != "IntroBattle");

		if (boatUnit != null && sinkSwimmer != null)
		{
			TeamLayerManager.Hostility team = boatUnit.GetComponent<TeamLayerManager>().team;
			// Towers drop 3 swimmers, which always comes with the king flotteur. Other boats drop
			// 1, with a 33% chance of a flotteur instead.
			StartCoroutine(swimmerEffect(team, boatUnit.model.transform, boatUnit.combatComponent.type == Ship.ShipType.tower ? 3 : 1, Color.white, 33));
		}
		sunk = true;
		if (boatUnit != null)
		{
			TeamLayerManager.Hostility team = boatUnit.GetComponent<TeamLayerManager>().team;
			TestCombatLogger.instance.logAction(null, null, boatUnit.combatComponent, -1, "The receiver is dead");

			if (BattleBoatsManager.instance.selected == boatUnit || BattleBoatsManager.instance.hovered == boatUnit) {
				BattleBoatsManager.instance.freeLink ();
			}
			BattleBoatsManager.instance.notifyDeadBoat(boatUnit.GetComponent<ShipData>());
			// A fallen tower shuts all of its team's aura spells, and an enemy tower also stops
			// the opponent spell AI on its combat object.
			if (boatUnit.GetComponent<ShipData>().ship.type == Ship.ShipType.tower)
			{
				if (SpellManager.instance != null)
				{
					SpellManager.instance.disableAllAuraSpell(boatUnit.GetComponent<TeamLayerManager>().team);
				}
				if (team == TeamLayerManager.Hostility.Enemy)
				{
					boatUnit.combatComponent.GetComponent<IASpellOpponent>().enabled = false;
				}
			}
			//On clean tous les buffs
			if (boatUnit.combatComponent.activeBuffs.Count > 0) {
				// Buffs are removed here before the combat component's object is destroyed below,
				// since this loop reads its activeBuffs.
				for (int i = boatUnit.combatComponent.activeBuffs.Count - 1; i >= 0; i--) {
					Buff buff = boatUnit.combatComponent.activeBuffs [i];
					buff.removeBuff ();
				}
			}
			if (PassiveSpellManager.instance != null)
			{
				if (!doesntCallMoral) {
					// Morale goes to the opposing team unless doesntCallMoral is set; charisma
					// always goes to the boat's own team.
					PassiveSpellManager.instance.callPassive(SpellManager.SpellName.moral,boatUnit.GetComponent<TeamLayerManager>().getOpponentToTeam());
				}
				PassiveSpellManager.instance.callPassive(SpellManager.SpellName.charisma, team);
			}
			if (ResearchesEffectManager.instance != null)
			{
				ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.barbarianact, TeamLayerManager.getOpponentToThisTeam(team));
				ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.revenge, team);
				Events.instance.FireReloadSniperEvent(TeamLayerManager.getOpponentToThisTeam(team));
				// Towers also trigger allhailtheking for their own team and leadership for the
				// opponent.
				if (boatUnit.combatComponent != null && boatUnit.combatComponent.type == Ship.ShipType.tower) {
					ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.allhailtheking, team);
					ResearchesEffectManager.instance.callPassiveResearch(ResearchesEffectManager.Researches.leadership, TeamLayerManager.getOpponentToThisTeam(team));
				}
			}
			Collider[] allCols = GetComponentsInChildren<Collider>();
			foreach (Collider col in allCols)
			{
				// With gravity on and no colliders left, the hull falls freely until Update
				// destroys it below destroyUnder.
				col.enabled = false;
			}
			Destroy(boatUnit.selectionCollider.gameObject);
			if (boatUnit.getWeapon() != null) {
				boatUnit.getWeapon().enabled = false;
			}
			Destroy(boatUnit.combatComponent.gameObject);
			boatUnit.agentManager.enabled = false;
			boatUnit.agentManager.agent.enabled = false;
			Destroy(boatUnit.getLifebar().gameObject);
			// The event reads the ShipData on this object's parent, so the component must sit
			// directly under the ship's root.
			Events.instance.FireShipSunkEvent(transform.parent.GetComponent<ShipData>().ship);
		}
	}

	IEnumerator sinkAnimRoutine()
	{
		//On attend une frame pour que l'anim existe bien
		yield return 0;
		// Plays the sinking animation once, then removes the object timeBeforeDestruction seconds
		// later.
		animManagerSunk.playOnceEnforce(animName);
		Destroy(gameObject, timeBeforeDestruction);
	}

	public void sinkSimple(Ship.ShipType type, int pictoIndex, Color colorIndex)
	{
		// Same physics as sink, without resurrection, notifications or unit teardown. The shadow
		// and wave are looked up on this object rather than on boatUnit.
		if (animOnSunk || doNotSink)
		{
			return;
		}
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
		GetComponent<Rigidbody>().drag = sinkingDrag;
		GetComponent<Rigidbody>().angularDrag = 1f;
		GetComponent<Rigidbody>().useGravity = true;
		Vector3 angVelo = new Vector3(Random.Range(-0.6f, 0.6f), 0, Random.Range(-0.6f, 0.6f));
		GetComponent<Rigidbody>().angularVelocity = angVelo;
		ShadowDisplaySlave shadowSlave = GetComponentInChildren<ShadowDisplaySlave>();
		if (shadowSlave != null && shadowSlave.getShadowInst() != null) {
			shadow = shadowSlave.getShadowInst().transform.GetChild(0).GetComponent<Image>();
			shadow.transform.parent.GetComponent<FollowAsChild>().activeFollowing(false);
			baseAlphaShadow = shadow.color.a;
		}
		WaveDisplaySlave waveSlave = GetComponent<WaveDisplaySlave>();
		if (waveSlave != null && waveSlave.getWaveInst() != null) {
			waveSlave.getWaveInst().GetComponent<BoatTrail>().stopInst = true;
		}
		sinkEffect(false);
		// A chanceFlotteur of -1 fails both flotteur tests, so this path always spawns swimmers,
		// using pictoIndex and colorIndex instead of a team look.
		StartCoroutine(swimmerEffect(TeamLayerManager.Hostility.Friendly,transform,type == Ship.ShipType.tower?3:1,colorIndex,-1,pictoIndex));
		sunk = true;
	}

    public void sinkEffect(bool withGold = false)
    {
		if (animOnSunk || doNotSink)
		{
			return;
		}
        // Renderers come from the unit's model when there is a boatUnit and otherwise from this
        // object's children. A model with no skinned meshes falls back to its first MeshRenderer.
        if (boatUnit != null)
        {
            skinmesh = boatUnit.model.GetComponentsInChildren<SkinnedMeshRenderer>();
        }
        else
        {
            skinmesh = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        }

        foreach (SkinnedMeshRenderer skin in skinmesh)
        {
            if (skin.GetComponent<Renderer>().material.name.Contains("voiles"))
            {
                voilesmats.Add(skin.GetComponent<Renderer>().material);
            }else
            {
                boatMat.Add(skin.GetComponent<Renderer>().material);
                baseColor = skin.GetComponent<Renderer>().material.color;
            }
        }
        if (skinmesh.Length == 0)
        {
            MeshRenderer skin;
            if (boatUnit != null)
            {
                skin = boatUnit.model.GetComponentInChildren<MeshRenderer>();
            }else
            {
                skin = gameObject.GetComponentInChildren<MeshRenderer>();
            }
            if (skin != null) {
                boatMat.Add (skin.GetComponent<Renderer>().material);
                baseColor = skin.GetComponent<Renderer>().material.color;
            }
        }

        if (boatUnit != null)
        {
            ShadowDisplaySlave shadowSlave = boatUnit.GetComponentInChildren<ShadowDisplaySlave>();
            if (shadowSlave != null && shadowSlave.getShadowInst() != null)
            {
                shadow = shadowSlave.getShadowInst().transform.GetChild(0).GetComponent<Image>();
                shadow.transform.parent.GetComponent<FollowAsChild>().activeFollowing(false);
                baseAlphaShadow = shadow.color.a;
            }

            WaveDisplaySlave waveSlave = boatUnit.agentManager.GetComponent<WaveDisplaySlave>();
            if (waveSlave != null && waveSlave.getWaveInst() != null)
            {
                waveSlave.getWaveInst().GetComponent<BoatTrail>().stopInst = true;
            }
        }
        
		// The fade runs as a coroutine on this component, so StopAllCoroutines or destroying the
		// object cuts it short.
		StartCoroutine(turnMaterialColor());

        if (sinkSplash != null)
        {
            Instantiate(sinkSplash, transform.position, Quaternion.identity);
        }
        if (sinkExplosion != null)
        {
            GameObject newInst = Instantiate(sinkExplosion, transform.position, sinkExplosion.transform.rotation) as GameObject;
            // Without gold the explosion's emission is switched off; with gold the gold feedback
            // plays at the agent's position.
            if (!withGold)
            {
                newInst.GetComponent<ParticleSystem>().enableEmission = false;
            }
            else
            {
                if (boatUnit != null)
                {
                    ActionFeedbackManager.instance.callGoldFeedback(boatUnit.combatComponent.type, boatUnit.agentManager.transform);
                }
            }
        }
    }

    public IEnumerator swimmerEffect(TeamLayerManager.Hostility team,Transform instPoint,int numberSwimmer,Color colorIndex, float chanceFlotteur = 33,int pictoIndex = -1)
	{
		foreach(GameObject obj in koaluToSupressOnSink)
		{
			obj.SetActive(false);
		}
		bool isAlreadySunk = false;
		if (sinkFlotteur != null) {
			// With several swimmers and a non-negative chance the flotteur always appears;
			// otherwise a roll of 0 to 100 must not exceed chanceFlotteur. For one swimmer with
			// chance 33, a roll of 20 gives a normal flotteur and no swimmers, and a roll of 50
			// gives one swimmer.
			if ((numberSwimmer > 1 && chanceFlotteur >= 0) || Random.Range (0f, 100f) <= chanceFlotteur) {
				GameObject flotteurInst = Instantiate (sinkFlotteur, instPoint.position, sinkFlotteur.transform.rotation) as GameObject;
				flotteurInst.transform.Rotate (Vector3.up * (team == TeamLayerManager.Hostility.Friendly ? -90 : 90));
				if (CombatCreatorManager.instance != null) {
					CombatCreatorManager.instance.setInRootBoats (flotteurInst);
				}

				FlotteurEffect effect = flotteurInst.GetComponent<FlotteurEffect> ();
				if (numberSwimmer > 1) {
					effect.kingFlotteur.SetActive (true);
					effect.init (team, effect.kingFlotteur.GetComponent<BoatModel> ());
				} else {
					effect.normalFlotteur.SetActive (true);
					effect.init (team, effect.normalFlotteur.GetComponent<BoatModel> ());
					isAlreadySunk = true;
				}
			}
		}
		if (!isAlreadySunk && sinkSwimmer != null)
		{
			// Position and rotation are captured once, so every swimmer starts where instPoint was
			// when the effect began, even as the boat moves down.
			Vector3 basePosition = instPoint.position;
			Quaternion baseRotation = instPoint.rotation;
			for (int i = 0; i < numberSwimmer; i++)
			{
				GameObject swimInst = Instantiate(sinkSwimmer, sinkSwimmer.transform.position, sinkSwimmer.transform.rotation) as GameObject;
				swimInst.transform.position = basePosition;
				swimInst.transform.rotation = baseRotation;
				swimInst.transform.Rotate(swimInst.transform.up * Random.Range(0f, 360f));
				if (pictoIndex < 0)
				{
					swimInst.GetComponent<SwimmerEffect>().init(team);
				}
				else
				{
					swimInst.GetComponent<SwimmerEffect>().init(pictoIndex, colorIndex);
				}
				yield return new WaitForSeconds(0.3f);
			}
		}
	}

    IEnumerator turnMaterialColor() {
        yield return new WaitForSeconds(delayMatTurn);
        float timeSpent = 0f;

        // The value runs from near 1 down to 0 or slightly below over timeMatTurn: with a length
        // of 1, after 0.25 seconds it is 0.75.
        while (timeSpent < timeMatTurn)
        {
            timeSpent += Time.deltaTime;
            onColorChanged(1f - (timeSpent / timeMatTurn));
            yield return 0;
        }
        
    }

    public void onColorChanged(float value)
    {
        foreach (Material mat in boatMat)
        {
            // A value of 1 gives the base color and 0 gives waterColor; Color.Lerp clamps the
            // factor to that range.
            mat.color = Color.Lerp(waterColor,baseColor,value);
        }
        foreach(Material mat in voilesmats)
        {
            colorPool = mat.color;
            colorPool.a = value;
            mat.color = colorPool;
        }

        if (shadow != null)
        {
            colorPool = shadow.color;
            // The shadow fades in proportion to its own starting alpha: 0.6 at value 0.5 becomes
            // 0.3.
            colorPool.a = baseAlphaShadow * value;
            shadow.color = colorPool;
        } 
    }

    /// <summary>
    /// Undoes the fade and reattaches the shadow and wave trail, using what the last sinkEffect or
    /// sinkSimple stored. Sails return to alpha 1, not to their earlier alpha.
    /// </summary>
    public void retrieveSinkEffect()
    {
        foreach (Material mat in boatMat)
        {
            mat.color = baseColor;
        }
        foreach (Material mat in voilesmats)
        {
            colorPool = mat.color;
            colorPool.a = 1f;
            mat.color = colorPool;
        }
        if (shadow != null)
        {
            colorPool = shadow.color;
            colorPool.a = baseAlphaShadow;
            shadow.color = colorPool;
            shadow.transform.parent.GetComponent<FollowAsChild>().activeFollowing(true);
        }

        if (boatUnit != null)
        {
            WaveDisplaySlave waveSlave = boatUnit.agentManager.GetComponent<WaveDisplaySlave>();
            if (waveSlave != null && waveSlave.getWaveInst() != null)
            {
                waveSlave.getWaveInst().GetComponent<BoatTrail>().stopInst = false;
            }
        }
    }
}
