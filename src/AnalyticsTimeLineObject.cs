/*
 * Represents one session bar on the timeline and acts as the factory for everything drawn on it.
 * Each getNew method clones a template object and places it under the template's parent with unit
 * scale and zero offset. It then moves the clone to the end of that parent so it draws on top.
 * Hover and click on the bar are passed to the master display, and a bar with no master ignores
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AnalyticsTimeLineObject : MonoBehaviour , IPointerEnterHandler,  IPointerExitHandler, IPointerClickHandler

{

    public AnalyticsDisplayTimeLine master;

    public Session session;

    public GameObject pinNormal;
    public GameObject pinDiamond;
    public GameObject pinConnection;

    public LayoutElement lineSize;
    public Image lineImage;



    public AnalyticsTimeLinePins getNewTimelinePins()
    {

        GameObject neo = Instantiate(this.pinNormal, this.pinNormal.transform.position, this.pinNormal.transform.rotation) as GameObject;
        neo.transform.SetParent(this.pinNormal.transform.parent);
        neo.transform.localScale = Vector3.one;
        neo.transform.localPosition = Vector3.zero;
        neo.transform.SetAsLastSibling();
        // Unlike connection pins, these clones keep the template's active state.
        // AnalyticsTimeLine.setNewPins then turns them on or off from the action's displayed flag.
        return neo.GetComponent<AnalyticsTimeLinePins>();
    }
     public AnalyticsTimeLinePins getNewTimelinePinsDiamond()
    {

        GameObject neo = Instantiate(this.pinDiamond, this.pinDiamond.transform.position, this.pinDiamond.transform.rotation) as GameObject;
        neo.transform.SetParent(this.pinDiamond.transform.parent);
        neo.transform.localScale = Vector3.one;
        neo.transform.localPosition = Vector3.zero;
        neo.transform.SetAsLastSibling();
        return neo.GetComponent<AnalyticsTimeLinePins>();     
    }
    public RectTransform getNewConnectionPin()
    {

        GameObject neo = Instantiate(this.pinConnection, this.pinConnection.transform.position, this.pinConnection.transform.rotation) as GameObject;
        neo.transform.SetParent(this.pinConnection.transform.parent);
        neo.transform.localScale = Vector3.one;
        neo.transform.localPosition = Vector3.zero;
        neo.transform.SetAsLastSibling();
        neo.SetActive(true);

        return neo.GetComponent<RectTransform>();
    }

    public void setSize(float baseAnalyticsSize, float value)
    {
        // The width is the base size scaled by the session's share. For example, 800 × 0.25 gives
        // a preferred width of 200.
        this.lineSize.preferredWidth = baseAnalyticsSize * value;
    }



    public void OnPointerEnter(PointerEventData eventDatas)
    {
        if (master != null)
        {
            master.showCurrentSession(session, this.lineImage);
        }
    }
    public void OnPointerExit(PointerEventData eventDatas)
    {
        if (master != null)
        {
            master.hideCurrentSession(session, this.lineImage);
        }
    }

    public void OnPointerClick(PointerEventData eventDatas)
    {
        if (master != null)
        {
            master.focus();
        }
    }
}
