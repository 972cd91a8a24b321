using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One building level's panel of researches, with the overlay shown while that level is not reached.
/// </summary>
public class PanelResearch : MonoBehaviour
{
	public GameObject levelRequiredPanel;
	public Text levelReqiuredText;
}
