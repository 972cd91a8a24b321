/*
 * Reports pointer enter and exit on this object to the analytics board's panel menu, passing the
 * object itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnalyticsTooltipTrigger : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{

    public void OnPointerEnter(PointerEventData eventData)
    {
        AnalyticsBoardManager.instance.panelMenu.pointOnObject(this.gameObject);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        AnalyticsBoardManager.instance.panelMenu.pointExit(this.gameObject);
    }

}
