/*
 * Sets up the battle-mode menu according to player rank and tutorial state, and routes each action
 * to a GameManager scene change. Below rank 2, the world battle is locked: its images are
 * darkened, its button is disabled, and fightMulti shows a warning tip instead. Start also moves
 * the bottom bar's attack notification onto the campaign entry and asks the server to refresh
 * power.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FightPopup : MonoBehaviour
{
    public Text error;
    public Button worldBattleButton;

    public GameObject trainingObject;
    public List<Image> imageDarker;

    public GameObject campaignNotif;
    public GameObject pvpNotif;

    public void Start()
    {

        if (Player.instance.userData.playerRank < 2) //BLOCK AT THIS STATE
        {
            this.error.enabled = true;
            foreach (Image spriteDarker in imageDarker)
            {
                // A fixed 30% grey at full opacity marks the locked mode.
                spriteDarker.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            }

            worldBattleButton.interactable = false;
        }
        // Help tips only appear outside the tutorial. Below rank 2 they point to training;
        // otherwise, a player with no PVP combat yet gets the first-PVP hint and notification.
        if (!TutorialManager.instance.isInTutorial())
        {
            if (Player.instance.userData.playerRank < 2)
            {
                TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "TrainingMode", 1, true);
                trainingObject.SetActive(true);
            }
            else if (Player.instance.userData.pvpCombatCount <= 0)
            {
                TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "FirstPVP", 3, true);
                pvpNotif.SetActive(true);
            }
            TutorialManager.instance.closeArrowTuto();
        }
        ServerManager.instance.sendRefreshPowerForce();

        if (GameBottomUI.instance.notificationAttack.activeInHierarchy)
        {
            // The notification leaves the bottom bar and appears on the campaign button instead.
            GameBottomUI.instance.notificationAttack.SetActive(false);
            campaignNotif.SetActive(true);
        }
    }

    public void fightMulti()
    {
        // This repeats the rank check from Start, so the locked mode only ever shows the warning
        // tip.
        if (Player.instance.userData.playerRank < 2)
        {
            TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[] { "WorldBattleWarning" });
        }
        else
        {
            GameManager.instance.showLoading = true;
            GameManager.instance.goToSelectOpponent();
        }
    }

    public void fightCampaign()
    {
        GameManager.instance.showLoading = true;
        GameManager.instance.goToSelectMission();
        close();

    }

    public void fightTraining()
    {
        // Fills the loading screen's defender panel with the pirate flag, the trainer's name and
        // level 1, then starts a level-1 campaign-mode demo battle.
        GameManager.instance.animLoading.defenderFanion.sprite = AllianceManager.instance.pirateFlag;
        GameManager.instance.animLoading.defenderAlliance.text = string.Empty;
        GameManager.instance.animLoading.defenderFanion.color = Color.white;
        GameManager.instance.animLoading.defenderName.text = GameLocalization.instance.Get("HeroName_Level_Trainer");
        GameManager.instance.animLoading.defenderLevel.text = "1";
        GameManager.instance.levelAsked = 1;
        GameManager.instance.campaignMode = true;
        GameManager.instance.goToDemoBattle();
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name);
    }

}
