/*
 * Lowers the target's shield by MalusDefPercent and shows an effect next to it until the buff is
 * removed.
 */
using UnityEngine;

public class BuffBrulure : Buff {

	private int indexMalusDef;
	private GameObject instantiateBrulure;

	public float MalusDefPercent;

	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}

	public override void applyBuff(CombatComponent newTarget)
	{
		//malus sur la stat
		indexMalusDef = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.ShieldPercent, -MalusDefPercent);
		instantiateBrulure = Instantiate(effectOnApply, newTarget.transform.position, newTarget.transform.rotation) as GameObject;
		// The effect is parented to the target's parent rather than to the target, and removeBuff
		// destroys it.
		instantiateBrulure.transform.SetParent(newTarget.transform.parent);
		//sur le gameobject

		base.applyBuff(newTarget);
	}

	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, indexMalusDef);	
		if(instantiateBrulure != null){
			Destroy(instantiateBrulure);
		}
		base.removeBuff();
	}
}
