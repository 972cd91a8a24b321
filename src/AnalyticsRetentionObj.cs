/*
 * Forwards pointer enter and exit on this UI element to the master display, which shows this
 * object's own panel while it is hovered and hides it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AnalyticsRetentionObj : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public AnalyticDisplayAFKAdv master;
    public Image image;
    public GameObject current;
    public GameObject panel;
    public Text panelText;



    public void OnPointerEnter(PointerEventData eventData)
    {
        master.showPanel(this.panel);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        master.hidePanel(this.panel);
    }

}
