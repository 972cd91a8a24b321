using UnityEngine;

/// <summary>
/// The gunner's protective shell (CombatComponent.activeGunnerShield). The boat's shield value
/// absorbs damage; the shell grows back whole once regrowDelay seconds pass without a hit.
/// </summary>
public class ProtectiveShellController : MonoBehaviour
{
	// The boat the shell covers; the CombatComponent above the controller when not set.
	public CombatComponent combatComponent;
	// Shield value of a whole shell.
	public float maxShield;
	public float regrowDelay = 5f;
	// Shown while the shell holds.
	public GameObject shellVisual;

	private float lastHit;

	void Start()
	{
		if (combatComponent == null)
			combatComponent = GetComponentInParent<CombatComponent>();
		// The shell starts whole.
		combatComponent.shield = maxShield;
		refreshShield(maxShield);
	}

	void Update()
	{
		if (combatComponent != null && combatComponent.shield < maxShield && Time.time >= lastHit + regrowDelay)
		{
			combatComponent.shield = maxShield;
			display(maxShield);
		}
	}

	/// <summary>
	/// A hit on an empty shell: only the regrowth countdown starts again.
	/// </summary>
	public void refreshShieldTime()
	{
		lastHit = Time.time;
	}

	/// <summary>
	/// A hit on the shell, which now holds shield: shown, and the countdown starts again.
	/// </summary>
	public void refreshShield(float shield)
	{
		lastHit = Time.time;
		display(shield);
	}

	private void display(float shield)
	{
		if (shellVisual != null)
			shellVisual.SetActive(shield > 0f);

		ShipHUD hud = combatComponent.boatUnit.getLifebar();
		if (hud != null)
		{
			hud.displayShield(true);
			hud.shieldbar.value = maxShield > 0f ? shield / maxShield : 0f;
		}
	}
}
