/*
 * Replaces the whole sink sequence with one that has no resurrection, no physics sinking, no
 * passive triggers and no swimmers. It frees the selection link when needed, stops an enemy
 * tower's spell AI, strips buffs and colliders, and releases opponents from isForcedToAttackClone.
 * It then spawns a splash and optionally a bomb, fires the sunk event and destroys the unit and
 * its lifebar.
 */
using UnityEngine;
using System.Collections;

public class SinkableComponentLeurre : SinkableComponent {

    public bool bombActive;
    public GameObject bomb;
    public float range;
    public float velocity;
    public float damage;
    public float percent;

    public override void sink()
    {

		StopAllCoroutines();
		iTween.Stop(gameObject);
        // The link is also freed when the unit has a child named A or B, not only when it is
        // selected.
        if(BattleBoatsManager.instance.selected == transform.parent.GetComponent<BoatUnit>() ||
            transform.parent.GetComponent<BoatUnit>().transform.FindChild("A") != null ||
            transform.parent.GetComponent<BoatUnit>().transform.FindChild("B") != null)
        {
            BattleBoatsManager.instance.freeLink();
        }
        if (boatUnit.GetComponent<ShipData>().ship.type == Ship.ShipType.tower)
        {
            if (boatUnit.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Enemy)
            {
                boatUnit.GetComponent<BoatUnit>().combatComponent.GetComponent<IASpellOpponent>().enabled = false;
            }
        }
        //On clean tous les buffs
        for (int i = boatUnit.combatComponent.activeBuffs.Count - 1; i >= 0; i--)
        {
            Buff buff = boatUnit.combatComponent.activeBuffs[i];
            buff.removeBuff();
        }
        Collider[] allCols = GetComponentsInChildren<Collider>();
        foreach (Collider col in allCols)
        {
            col.enabled = false;
        }
        // Every boat returned for the opposing team has isForcedToAttackClone cleared, skipping
        // those with no agentManager.
        System.Collections.Generic.IEnumerable<ShipData> allEnemyLeurre = BattleBoatsManager.instance.findBoats(TeamLayerManager.getOpponentToThisTeam(boatUnit.GetComponent<TeamLayerManager>().team), true);
        foreach (ShipData data in allEnemyLeurre)
        {
            if (data.GetComponent<BoatUnit>().agentManager != null)
            {
                data.GetComponent<BoatUnit>().agentManager.isForcedToAttackClone = false;
            }
        }

        if (!bombActive)
        {
            // sinkSplash is instantiated here without a null check, so it must be assigned.
            Instantiate(sinkSplash, transform.position, Quaternion.identity);
        }
        else
        {
            Instantiate(sinkSplash, transform.position, Quaternion.identity);
            GameObject bombInst = Instantiate(bomb, transform.position + Vector3.up * 3, Quaternion.identity) as GameObject;
            // Bomb damage is a percent of damage: 200 with percent 25 gives 50. The layer mask
            // holds only the enemy combat boat layer.
            bombInst.GetComponent<ProjectileBomb>().damage = (damage * percent) / 100f;
            bombInst.GetComponent<ProjectileBomb>().range = range;
            bombInst.GetComponent<ProjectileBomb>().layerMask = (1 << LayerMask.NameToLayer(boatUnit.GetComponent<TeamLayerManager>().getEnemiesCombatBoatLayer()));
            bombInst.GetComponent<Rigidbody>().velocity = Vector3.up * velocity;
        }
		sunk = true;
        Events.instance.FireShipSunkEvent(transform.parent.GetComponent<ShipData>().ship);
        Destroy(boatUnit.gameObject);
		// Destroy is deferred to the end of the frame, so getLifebar still answers after the
		// unit's object is queued for destruction.
		Destroy(boatUnit.getLifebar().gameObject);
    }
}
