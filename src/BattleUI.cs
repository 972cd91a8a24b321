using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's screen: the player's spell buttons (a tap casts through SpellManager), the aura
/// picker, error messages, the passive effects' notices, the king's mana channel bar, and the flag
/// that stops the battle's time while a tutorial dialog is open.
/// </summary>
public class BattleUI : MonoBehaviour
{
	public static BattleUI instance;

	public List<SpellButton> spellButtons = new List<SpellButton>();
	public GameObject auraGrid;
	public GameObject errorPanel;
	public Text errorText;
	public float errorTime = 2f;
	// A passive effect's notice: its icon, shown for the effect's length.
	public GameObject passiveFeedback;
	public Image passiveIcon;
	public GameObject canalisation;
	public Slider canalisationSlider;

	[HideInInspector]
	public bool timeStopped;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public SpellButton getButton(SpellManager.SpellName spellName)
	{
		return spellButtons.Find(b => b != null && b.spellName == spellName);
	}

	/// <summary>
	/// A spell button was tapped: the player's king casts that spell.
	/// </summary>
	public void invokeSpell(SpellButton button)
	{
		SpellManager.instance.invokeSpell(button.spellName, TeamLayerManager.Hostility.Friendly);
	}

	public void closeAuraGrid()
	{
		if (auraGrid != null)
			auraGrid.SetActive(false);
	}

	public void showError(string message)
	{
		if (errorText != null)
			errorText.text = message;
		if (errorPanel != null) {
			StopCoroutine("hideError");
			errorPanel.SetActive(true);
			StartCoroutine("hideError");
		}
	}

	IEnumerator hideError()
	{
		yield return new WaitForSeconds(errorTime);
		errorPanel.SetActive(false);
	}

	/// <summary>
	/// Shows a passive effect's icon (a sprite of GUIContentManager) for time seconds; negative for
	/// an effect that hinders the player (a stun).
	/// </summary>
	public void activePassiveFeedback(string icon, float time, bool negative)
	{
		if (passiveFeedback == null)
			return;
		if (passiveIcon != null && GUIContentManager.instance != null) {
			passiveIcon.sprite = GUIContentManager.instance.getSprite(icon);
			passiveIcon.color = negative ? Color.red : Color.white;
		}
		StopCoroutine("hidePassiveFeedback");
		passiveFeedback.SetActive(true);
		StartCoroutine("hidePassiveFeedback", time);
	}

	IEnumerator hidePassiveFeedback(float time)
	{
		yield return new WaitForSeconds(time);
		passiveFeedback.SetActive(false);
	}
}
