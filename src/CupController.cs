/*
 * Sets a cup's medal sprite by type and toggles the first-place bands and star together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CupController : MonoBehaviour
{

    public Image cup;
    public Image rightband;
    public Image leftband;
    public Image star;

    public void activeMedal(string type)
    {
        // The sprite key is "iconcup_" followed by the type.
        cup.sprite = GUIContentManager.instance.getRewardSprite("iconcup_" + type);
    }

    public void activeFirst(bool active)
    {
        rightband.enabled = active;
        leftband.enabled = active;
        star.enabled = active;
    }
}
