/*
 * Detailed combat report popup that loads its combat from the server. Start shows the loading
 * panel, subscribes onCombatReceive to the combat loaded event and requests the combat by
 * combatID, so combatID must be set before Start runs. onCombatReceive swaps the loading panel for
 * the filled main panel and then unsubscribes. close and OnDestroy also unsubscribe, and removing
 * a handler that is already gone does nothing.
 */
using UnityEngine;
using System;

public class CombatResumePopup : MonoBehaviour
{
    public string combatID;
    public GameObject loadingPanel;
    public GameObject mainPanel;
    public GameObject victoryPanel;
    public GameObject defeatPanel;
    public UILabel namePlayer;
    public UILabel gold;
    public UILabel mana;
    public UILabel heroLevel;
    public GameObject armyObject;
    public UIGrid armyGrid;
    public BoatCombatResumeObject specialAllyArmyObject;

    // Use this for initialization
    void Start()
    {
        loadingPanel.SetActive(true);
        mainPanel.SetActive(false);

        Events.instance.CombatLoadedEvent += onCombatReceive;

        ServerManager.instance.loadSpecificCombat(combatID);
    }

    void OnDestroy()
    {
        Events.instance.CombatLoadedEvent -= onCombatReceive;
    }

    public void close()
    {
        Events.instance.CombatLoadedEvent -= onCombatReceive;
        GUIManager.instance.hideUIElement(gameObject.name,false);
    }

    public void onCombatReceive(Combat combat)
    {
        loadingPanel.SetActive(false);

        // victory is the result of the player who opened the report, attacker or defender.
        if (!combat.victory)
        {
            defeatPanel.SetActive (true);
            victoryPanel.SetActive (false);
        } 
        else
        {
            victoryPanel.SetActive (true);
            defeatPanel.SetActive (false);
        }


        namePlayer.text = combat.attackerName;
        // Amounts are truncated to int and written without digit grouping.
        gold.text = ((int)combat.outcome.resourcesDelta.Find (c => c.id == "gold").quantity).ToString();
        mana.text = ((int)combat.outcome.resourcesDelta.Find (c => c.id == "mana").quantity).ToString();

        // Shows the attacker's hero level.
        heroLevel.text = combat.attackerShips.Find(c=>c.type == Ship.ShipType.hero).level.ToString();

        specialAllyArmyObject.gameObject.SetActive (false);

        // The hero is skipped. Ships with "a" in their id go to the single special ally slot, so a
        // later one overwrites an earlier one. Every other ship gets its own cloned tile in
        // armyGrid. A ship is marked dead when shipsLost holds the same id.
        foreach (Ship ship in combat.outcome.shipsUsed){
            if (ship.type != Ship.ShipType.hero)
            {
                if(!ship.id.Contains("a"))
                {
                    GameObject go = Instantiate(armyObject, armyObject.transform.position, armyObject.transform.rotation) as GameObject;
                    go.transform.SetParent(armyGrid.transform);
                    BoatCombatResumeObject script = go.GetComponent<BoatCombatResumeObject>();
                    script.ship = ship;
                    script.transform.localScale = armyObject.transform.localScale;
                    go.SetActive(true);
                    if (combat.outcome.shipsLost.Find(c => c.id == ship.id) != null)
                    {
                        script.alive = false;
                    }
                    // Called after each add so the grid lays out the new tile.
                    armyGrid.Reposition();
                }
                else
                {
                    specialAllyArmyObject.ship = ship;
                    specialAllyArmyObject.gameObject.SetActive (true);
                    if (combat.outcome.shipsLost.Find(c => c.id == ship.id) != null)
                    {
                        specialAllyArmyObject.alive = false;
                    }
                }
            }
        }
        mainPanel.SetActive(true);

        // Unsubscribing here stops later combat loads from refilling this popup.
        Events.instance.CombatLoadedEvent -= onCombatReceive;
    }
}
