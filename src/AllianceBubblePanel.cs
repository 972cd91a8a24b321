/*
 * A click clears the UI, opens the alliance popup on the Revenge or Mission tab chosen by
 * revengeBubble, and then hides the bubble.
 */
using UnityEngine;

public class AllianceBubblePanel : MonoBehaviour
{
  public bool revengeBubble;

  public void showAlliance()
  {
    GUIManager.instance.clearUI();
    GUIManager.instance.displayUIElement("AlliancePopup", false, true).GetComponent<AlliancePopup>().ongletsManager.changeOngletById(!this.revengeBubble ? "Mission" : "Revenge", true);
    this.gameObject.SetActive(false);
  }
}
