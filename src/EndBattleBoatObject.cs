using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One boat's row in the end of battle report (EndBattlePopup): its picture, level and decoration,
/// its XP bar (the popup counts it up from the XP it had to the XP it won), and the marks of what
/// happened to it: a level gained, sunk, revived, promoted by a trading pact; a hero's new level also
/// shows the medal it brings.
/// </summary>
public class EndBattleBoatObject : MonoBehaviour
{
	public BoatStatistic boatStatistics;
	// XP won in the fight, and the XP of the levels already gained while counting up.
	public int xpWon;
	public int xpDecount;

	public Image boatImage;
	public Text levelText;
	public DecorationController46 decoration;
	public Slider xpSlider;
	public GameObject levelUpEffect;
	public GameObject newMedal;
	public GameObject deadButton;
	public GameObject rezEffect;
	public GameObject tradingPact;

	/// <summary>
	/// The row of a boat of the fight, its bar at the XP it had.
	/// </summary>
	public void init(BoatStatistic stat, int xp)
	{
		boatStatistics = stat;
		xpWon = xp;
		boatImage.sprite = GUIContentManager.instance.getBoatSprite(stat.shipType.ToString());
		updateLevelText();
		updateDecoration();
		int step = Player.instance.getXpStepForLevel(stat.level);
		xpSlider.value = step > 0 ? (float)stat.startxp / step : 0f;
		refreshDeadButton();
	}

	public void showLevelUp()
	{
		levelUpEffect.SetActive(true);
	}

	public void showRez()
	{
		rezEffect.SetActive(true);
	}

	public void showTradingPact()
	{
		tradingPact.SetActive(true);
	}

	public void increaseLevel(bool isHero)
	{
		boatStatistics.level++;
		if (isHero) {
			newMedal.SetActive(true);
		}
	}

	public void updateLevelText()
	{
		levelText.text = GameLocalization.instance.Get("lvl") + " " + boatStatistics.level;
	}

	public void updateDecoration()
	{
		decoration.updateDecoration(boatStatistics.level);
	}

	/// <summary>
	/// The sunk mark shows while the boat is sunk and not revived.
	/// </summary>
	public void refreshDeadButton()
	{
		deadButton.SetActive(boatStatistics.isDead);
	}
}
