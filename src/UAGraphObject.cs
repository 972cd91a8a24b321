/*
 * Draws one time slot of a bar chart and an analog clock. init stores the slot's counts and raises
 * the shared maximum on UAManager when needed. refresh scales each bar against that maximum.
 * showGraph toggles a shared tooltip with the slot's figures, and ClockUA colors the clock face
 * for day or night and turns its hands.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ClockUA : MonoBehaviour {
    public int hourDay;
    public int hourNight;
    public Image clock;
    public Color dayColor;
    public Color nightColor;
    public RectTransform hourTick;
    public RectTransform minuteTick;

    public void processHour(DateTime dt) {
        // Night runs from hourNight up to midnight and from midnight up to hourDay; with 8 and 20,
        // hour 21 is night and hour 10 is day.
        if (dt.Hour >= hourNight || dt.Hour < hourDay) {
            clock.color = nightColor;
        } else if (dt.Hour >= hourDay && dt.Hour < hourNight) {
            clock.color = dayColor;
        }

        // Rotate adds to the current rotation, so the hands must start at twelve. Hour 15 gives
        // 3/12 of -360, a -90 degree clockwise turn.
        float hourValue = ((dt.Hour %12)/12f)*-360;
        hourTick.Rotate(Vector3.forward * hourValue);

        float minuteValue = (dt.Minute/60f)*-360;
        minuteTick.Rotate(Vector3.forward * minuteValue);
    }
}
public class UAGraphObject : MonoBehaviour {
    public DateTime dateGraph;
	public int idGraph;
	public Image imAcquired, imLost, imReturning, imUserLive, imPayingLive;
	public int acquired, lost, returning, userLive, payingLive;
    public GameObject toolBox;
    public ClockUA clock;

	Vector2 poolSize;

    public void init(int acquired, int lost, int returning, int userLive, int payingLive) {
        this.acquired=acquired;
        this.lost=lost;
        this.returning=returning;
        this.userLive=userLive;
        this.payingLive=payingLive;

        // Only the sum of the three stacked values counts toward the maximum; the userLive and
        // payingLive bars do not raise it.
        if ((acquired+lost+returning) >= UAManager.instance.currentMax) {
            UAManager.instance.changeCurrentMax((acquired+lost+returning));
        }
    }

    public void refresh() {
        poolSize.x = imLost.rectTransform.sizeDelta.x;
        poolSize.y = UAManager.instance.maxWidth * (lost/UAManager.instance.currentMax);
        imLost.rectTransform.sizeDelta = poolSize;

        poolSize.y = UAManager.instance.maxWidth * (returning/UAManager.instance.currentMax);
        imReturning.rectTransform.sizeDelta = poolSize;
        // The bars stack upward: returning sits on top of lost, and acquired sits on top of both.
        imReturning.rectTransform.anchoredPosition = Vector3.up*imLost.rectTransform.sizeDelta.y;

        poolSize.y = UAManager.instance.maxWidth * (acquired/UAManager.instance.currentMax);
        imAcquired.rectTransform.sizeDelta = poolSize;
        imAcquired.rectTransform.anchoredPosition = Vector3.up*(imLost.rectTransform.sizeDelta.y+imReturning.rectTransform.sizeDelta.y);

        poolSize.x = imUserLive.rectTransform.sizeDelta.x;
        poolSize.y = UAManager.instance.maxWidth * (userLive/UAManager.instance.currentMax);
        imUserLive.rectTransform.sizeDelta = poolSize;

        poolSize.x = imPayingLive.rectTransform.sizeDelta.x;
        poolSize.y = UAManager.instance.maxWidth * (payingLive/UAManager.instance.currentMax);
        imPayingLive.rectTransform.sizeDelta = poolSize;
    }

    public void showGraph() {
        // The tooltip is shared, and its name records which graph filled it, so a second click on
        // the same graph hides it while a click on another graph refills it.
        if (toolBox.activeInHierarchy && toolBox.name.Equals(idGraph.ToString())) {
            toolBox.SetActive(false);
        } else {
            toolBox.SetActive(true);
            toolBox.name = idGraph.ToString();
            toolBox.transform.FindChild("Text").GetComponent<Text>().text=   "At "+dateGraph.ToShortDateString()+" - "+dateGraph.ToShortTimeString()+
                " : \nAcquired : <color=#35DE77>" + acquired + "</color>\nReturning : <color=#52F7FF>" + returning + "</color>"+
                "\nPaying : <color=#D061E8>" + payingLive + "</color>";
        }
    }
}
