using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the campaign board: a level, its winners, its win ratio, its efficacity (the share of
/// the army kept in wins) and the account age of its winners.
/// </summary>
public class AnalyticsCampainLevel : MonoBehaviour {

	public Text levelText;
	public Text winnersText;
	public Text winRatioText;
	public Text efficacityText;
	public Text accountAgeText;

	// Ratios are 0..1 and shown as percents; the age is in seconds.
	public void init(int level, int winners, float winRatio, float efficacity, float accountAge) {
		levelText.text = level.ToString();
		winnersText.text = winners.ToString();
		winRatioText.text = (winRatio * 100f).ToString("0.00") + " %";
		efficacityText.text = (efficacity * 100f).ToString("0.00") + " %";
		accountAgeText.text = TimeFormatter.formatTime(accountAge);
	}
}
