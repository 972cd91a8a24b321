/*
 * Shows the result panel for the current alliance challenge. init hides all five result objects,
 * reveals the one that matches Player.instance.currentChallengeResult, sets the button caption and
 * schedules close after waitingClose seconds. openMissions and openRanking open the alliance popup
 * on a given tab before closing this one. close is guarded by isClosing, so the timed call and a
 * button press cannot run two closing coroutines at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MissionRewardPopup : MonoBehaviour
{

    public GameObject worldRecord;
    public GameObject victory;
    public GameObject champion;
    public GameObject defeat;
    public GameObject banned;
    public Text rewardButton;
    public float waitingClose;
    public Animation animClose;
    /// <summary>
    /// Set by close and cleared only when closePopup finishes, so it blocks re-entry for the length
    /// of the close animation.
    /// </summary>
    private bool isClosing = false;

    public void init()
    {
        this.worldRecord.gameObject.SetActive(false);
        this.victory.gameObject.SetActive(false);
        this.champion.gameObject.SetActive(false);
        this.defeat.gameObject.SetActive(false);
        this.banned.gameObject.SetActive(false);
        // Winning results (world record, normal, champion) get the reward caption and losing ones
        // (banned, nothing) get the new-mission caption; a value with no case leaves every panel
        // hidden and the caption unchanged.
        switch (Player.instance.currentChallengeResult)
        {
            case AllianceRewardMission.RewardType.WORLDRECORD:
                this.rewardButton.text = GameLocalization.instance.Get("Popup_MissionReward_Reward");
                this.worldRecord.gameObject.SetActive(true);
                break;
            case AllianceRewardMission.RewardType.NORMAL:
                this.rewardButton.text = GameLocalization.instance.Get("Popup_MissionReward_Reward");
                this.victory.gameObject.SetActive(true);
                break;
            case AllianceRewardMission.RewardType.CHAMPION:
                this.rewardButton.text = GameLocalization.instance.Get("Popup_MissionReward_Reward");
                this.champion.gameObject.SetActive(true);
                break;
            case AllianceRewardMission.RewardType.BANNED:
                this.rewardButton.text = GameLocalization.instance.Get("Popup_MissionReward_NewMission");
                this.banned.gameObject.SetActive(true);
                break;
            case AllianceRewardMission.RewardType.NOTHING:
                this.rewardButton.text = GameLocalization.instance.Get("Popup_MissionReward_NewMission");
                this.defeat.gameObject.SetActive(true);
                break;
        }
        // Called by name through Unity's Invoke, so the automatic close still runs even if no
        // button is pressed; if a button closes first, the isClosing guard turns this call into a
        // no-op.
        Invoke("close", waitingClose);
    }

    public void openMissions()
    {
        GameObject allianceGUI = GUIManager.instance.displayUIElement("AlliancePopup", false, true);
        allianceGUI.GetComponent<AlliancePopup>().ongletsManager.changeOngletById("Mission");
        this.close();
    }

    public void openRanking()
    {
        GameObject allianceGUI = GUIManager.instance.displayUIElement("AlliancePopup", false, true);
        allianceGUI.GetComponent<AlliancePopup>().ongletsManager.changeOngletById("MissionRanking");
        this.close();
    }

    public void close()
    {
        if (this.isClosing)
            return;
        this.isClosing = true;
        StartCoroutine(this.closePopup());
    }

    private IEnumerator closePopup()
    {
        this.animClose.Play("ResultPanelClose");
        // Waits one frame at a time until the clip stops, so the object is deactivated only after
        // the close animation has been seen.
        while (this.animClose.isPlaying)
            yield return 0;
        this.animClose.gameObject.SetActive(false);
        this.isClosing = false;
    }
}
