/*
 * Base timed effect on a CombatComponent, tracked in its activeBuffs list. applyBuff stores the
 * target, strips the buffs listed in debuffIDs and registers this one. Update removes it after
 * buffLenght seconds. Subclasses extend applyBuff and removeBuff to add a StatsManager bonus and
 * later delete it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Buff : MonoBehaviour {
	
	public float buffLenght;
	public float chancePercent;
	public GameObject effectOnApply;
	public int buffID;
	public int[] debuffIDs;
	public bool cantBeReset;
	public bool cantBeStacked;
	[HideInInspector]
	public float buffStart;
	private bool buffRemoved;
	protected CombatComponent target;
	[HideInInspector]
	public int level;

	protected void Start()
	{
		buffStart = Time.time;
		buffRemoved = false;
	}

	protected void Update()
	{
		// A buffLenght of 0 or less never expires by time, and buffRemoved limits expiry to a
		// single pass.
		if(buffLenght > 0 && buffStart+buffLenght < Time.time && !buffRemoved) {
			if(target != null) {
				target.activeBuffs.Remove(this);
				removeBuff();
			}
			buffRemoved = true;
		}
	}

	public virtual void applyBuff(CombatComponent newTarget)
	{
		target = newTarget;

		//remove debuff incompatible
		foreach(int id in debuffIDs)
		{
			// Only the first active buff with each listed ID is removed.
			Buff b = target.activeBuffs.Where(c => c.buffID == id).FirstOrDefault();
			if(b != null) {
				b.removeBuff();
			}
		}

		target.activeBuffs.Add(this);
	}

	public virtual void removeBuff()
	{
		if(target != null) {
			// Removes every entry that has this buffID, not only this instance, then destroys the
			// object 0.02 seconds later.
			target.activeBuffs.RemoveAll(delegate(Buff c) { return c.buffID == buffID; });
		}	
		if(gameObject != null) {
			Destroy(gameObject, 0.02f);
		}
	}

	public void removeOldVersion(CombatComponent newTarget)
	{
		if(newTarget != null)
		{
			// Destroys every existing buff with the same ID on newTarget, then drops all of them
			// from its list.
			foreach(Buff b in newTarget.activeBuffs.Where(c => c.buffID == buffID)) {
				if(b.gameObject != null) {
					Destroy(b.gameObject, 0.02f);
				}
			}
			newTarget.activeBuffs.RemoveAll(delegate(Buff c) { return c.buffID == buffID; });
		}
	}
}
