/*
 * Holds references to a boat icon and a decoration controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignBoatLine : MonoBehaviour {
    public Image iconBoat;
    public DecorationController46 decoController;
}
