using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The analytics tool's menu (AnalyticsBoardManager.panelMenu): hovering one of its buttons
/// (AnalyticsTooltipTrigger) shows the tooltip with the button's text, the tool's text named after
/// the button; leaving it hides the tooltip.
/// </summary>
public class AnalyticsPanelMenu : MonoBehaviour {

	public GameObject tooltip;
	public Text tooltipText;

	GameObject pointed;

	public void pointOnObject(GameObject button) {
		pointed = button;
		tooltipText.text = AnalytoolLocalization.instance.Get(button.name);
		tooltip.SetActive(true);
	}

	// A late exit from a button left earlier keeps the tooltip of the one pointed now.
	public void pointExit(GameObject button) {
		if (button == pointed) {
			pointed = null;
			tooltip.SetActive(false);
		}
	}
}
