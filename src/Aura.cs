using System.Linq;
using UnityEngine;

/// <summary>
/// An aura spell's zone (AuraSpell makes it, around its king): while on, every period seconds it
/// puts its buff, at the spell's level, on the boats of the targetEffect side inside its sphere.
/// </summary>
public class Aura : MonoBehaviour
{
	public GameObject buff;
	public float period = 0.5f;

	[HideInInspector]
	public TeamLayerManager.Hostility targetEffect;
	[HideInInspector]
	public CombatComponent hero;
	[HideInInspector]
	public int level;

	private bool on;
	private float lastApply;

	public void enable()
	{
		on = true;
		lastApply = float.NegativeInfinity;
	}

	public void disable()
	{
		on = false;
	}

	void Update()
	{
		if (!on || buff == null || Time.time - lastApply < period)
			return;
		lastApply = Time.time;

		SphereCollider zone = GetComponent<SphereCollider>();
		Vector3 scale = transform.lossyScale;
		float radius = zone.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
		int mask = 1 << LayerMask.NameToLayer(TeamLayerManager.getCombatBoatLayerOfTeam(targetEffect));
		buff.GetComponent<Buff>().level = level;
		foreach (CombatComponent boat in Physics.OverlapSphere(transform.position, radius, mask).Select(c => c.GetComponent<CombatComponent>()).Where(c => c != null && c.health > 0)) {
			boat.applyBuff(buff);
		}
	}
}
