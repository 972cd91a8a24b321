/*
 * Builds the visual timeline for the master display: each session gets a bar cloned from a hidden
 * template, and actions along that bar become pins or connection spans placed by anchors.
 * Positions are fractions of the bar's width from 0 to 1, so the caller converts times into that
 * range before it calls setNewPins or setNewConnection.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsTimeLine : MonoBehaviour
{

    public AnalyticsDisplayTimeLine master;


    public RectTransform rectTrans;

    public GameObject sessionBar;

    public Text dateStart;
    public Text dateEnd;

    public AnalyticsTimeLineObject getNewTimelineObject()
    {

        GameObject neo = Instantiate(this.sessionBar, this.sessionBar.transform.position, this.sessionBar.transform.rotation) as GameObject;
        neo.transform.SetParent(this.sessionBar.transform.parent);
        neo.transform.localScale = Vector3.one;
        neo.transform.localPosition = Vector3.zero;
        neo.transform.SetAsLastSibling();
        neo.SetActive(true);
        return neo.GetComponent<AnalyticsTimeLineObject>();
    }


    public void setNewPins(AnalyticsTimeLineObject obj, ActionSession asses, float value)
    {
        AnalyticsTimeLinePins pin = null;
        ActionDisplay display = master.allActionAllowed.Find(c => c.action == asses.action);
        // Actions that have no entry in master.allActionAllowed get no pin at all.
        if (display == null) return;

        if (display.isDiamondAction)
        {
            pin = obj.getNewTimelinePinsDiamond();
        }
        else
        {
            pin = obj.getNewTimelinePins();
        }
        pin.gameObject.SetActive(display.displayed);

        // Both anchors share the same x, which pins the marker at that fraction of the bar. For
        // example, 0.25 sits a quarter of the way along, and 1.3 is clamped to the right end.
        pin.rectTrans.anchorMin = new Vector2(Mathf.Clamp(value, 0, 1), pin.rectTrans.anchorMin.y);
        pin.rectTrans.anchorMax = new Vector2(Mathf.Clamp(value, 0, 1), pin.rectTrans.anchorMax.y);
        pin.rectTrans.anchoredPosition = Vector2.zero;
        

        pin.init(asses, display.sprite);
    }

    public void setNewConnection(AnalyticsTimeLineObject obj, float value, float length)
    {
        RectTransform pin = obj.getNewConnectionPin();
        // Truncates to two decimals: 0.4567 becomes 45 and then 0.45. Negative values truncate
        // toward zero.
        value = ((int)(value * 100)) / 100.0f;

        // A minimum width of 0.02 keeps very short spans visible. The end is then clamped, so a
        // span that starts at 0.99 stops at 1.
        if (length < 0.02f) length = 0.02f;
        pin.anchorMin = new Vector2(Mathf.Clamp(value, 0, 1), 0);
        pin.anchorMax = new Vector2(Mathf.Clamp(value + length, 0, 1), 1);
        pin.anchoredPosition = Vector2.zero;
        pin.sizeDelta = new Vector2(0, 10);
    }
}
