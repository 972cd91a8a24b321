/*
 * Exposes one Image and two GameObject references for inspector assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsAdvResearch : MonoBehaviour {
    public Image icon;
    public GameObject grid;
    public GameObject BarObject;
}
