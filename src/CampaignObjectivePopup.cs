/*
 * Holds the text field that shows a campaign objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignObjectivePopup : MonoBehaviour {

    public Text textObjective;

}
