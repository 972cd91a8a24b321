/*
 * Shows the faction rankings and lets the player leave their faction for a diamond fee. Start
 * empties the shared faction list, subscribes to the load event and asks the server for data.
 * onFactionDataLoaded then builds one FactionRankingLine per faction. Leaving goes through
 * leaveFaction, which may open a confirmation popup whose acceptance reaches confirm on this
 * object.
 */
using System;
using UnityEngine;

public class FactionRankingPopup : MonoBehaviour
{
    public UITable rootTable;
    public GameObject factionRankingLine;
    public GameObject refreshObject;
    public GameObject titlesRoot;

    public UISprite yourFactionSprite;

    public UILabel leaveFactionCost;


    void Start()
    {
        titlesRoot.SetActive(false);
        yourFactionSprite.spriteName = FactionManager.instance.getFactionLogoName(Player.instance.userData.factionId);
        leaveFactionCost.text = Player.instance.leaveFactionDiamondCost.ToString();
        // Subscribing before the request means the loaded event is caught. OnDestroy removes the
        // handler so a destroyed popup is not called back.
        Events.instance.FactionDataLoadedEvent += onFactionDataLoaded;
        FactionManager.instance.factions.Clear();
        ServerManager.instance.loadFactionData(1);
    }

    void OnDestroy()
    {
        Events.instance.FactionDataLoadedEvent -= onFactionDataLoaded;
    }

    public void onFactionDataLoaded()
    {
        refreshObject.SetActive(false);
        titlesRoot.SetActive(true);
        for (int i = 0; i < FactionManager.instance.factions.Count; i++)
        {
            GameObject factionGo = GameObject.Instantiate(factionRankingLine) as GameObject;
            factionGo.transform.SetParent(rootTable.transform);
            factionGo.transform.localScale = Vector3.one;
            factionGo.transform.localPosition = Vector3.zero;
            // A two-digit zero-padded name keeps row names in list order; for example, index 3
            // gives "03Faction", which sorts before "10Faction".
            factionGo.name = i.ToString("00") + "Faction";
            FactionRankingLine line = factionGo.GetComponent<FactionRankingLine>();
            // The row reads this faction in its own Start, which runs after this assignment.
            line.faction = FactionManager.instance.factions[i];
        }

        rootTable.Reposition();
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name);
    }

    public void leaveFaction()
    {
        // A player in any alliance other than "newPlayersArchipel" cannot leave and only gets a
        // help tip. Everyone else is checked against the diamond cost.
        if (!String.IsNullOrEmpty(Player.instance.userData.allianceId) && !Player.instance.userData.allianceId.Equals("newPlayersArchipel"))
        {
            close();

            TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP
                                             , new string[] {"CantLeaveFaction"});

        }
        else
        {
            if (TipPopupReceiver.instance.isEnoughResources(0, 0, Player.instance.leaveFactionDiamondCost))
            {
                GameObject confirmPopupGo = GUIManager.instance.displayUIElement("ConfirmPopup", false, true);
                ConfirmMessagePopup confirmPopup = confirmPopupGo.GetComponentInChildren<ConfirmMessagePopup>();
                // Pointing the confirmation popup at this object is what lets acceptance reach
                // confirm, which sends the leave request.
                confirmPopup.reciever = this.gameObject;
                confirmPopup.confirmationTitle = GameLocalization.instance.Get("Warning");
                confirmPopup.confirmationMessage = GameLocalization.instance.Get("Confirm_leaveFaction_Msg");
                confirmPopup.confirmationQuestion = GameLocalization.instance.Get("Confirm_leaveFaction_Question");
            }
            else
            {
                // Without enough diamonds, the missing amount is shown instead of the
                // confirmation.
                TipPopupReceiver.instance.displayResourceMissing(0, 0, Player.instance.leaveFactionDiamondCost);
            }
        }
        
    }

    public void confirm()
    {
        ServerManager.instance.sendLeavePlayerFaction();
        close();
    }
}
