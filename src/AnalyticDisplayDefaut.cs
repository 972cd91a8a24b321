/*
 * Totals diamond spending across all users' sessions, grouped by purchase type, and writes the
 * result into a Text as semicolon-separated rows under a header. reload counts each matching
 * action and adds the diamond amount read from that action's values, whose position depends on the
 * action type. The class also holds helpers for filtering action types, a recursive sum and
 * mapping diamond pack ids to prices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnalyticDisplayDefaut : AnalyticsBoardResult {
    public Text text;

    public Dictionary<string, int> ipSort;
    public Dictionary<string, float> ipSortLenght;

    /// <summary>
    /// Returns true when the action is one of the listed gameplay event types and false for
    /// anything else.
    /// </summary>
    public bool isValidACES(ActionSession.Actions act)
    {
        return act == ActionSession.Actions.BoatLost || 
            act == ActionSession.Actions.BoatAbandon || 
            act == ActionSession.Actions.BoatRez||
            act == ActionSession.Actions.Campain || 
            act == ActionSession.Actions.BreakRoad || 
            act == ActionSession.Actions.hasBeenAttacked|| 
            act == ActionSession.Actions.IslandLevelUp || 
            act == ActionSession.Actions.KingLevelUp || 
            act == ActionSession.Actions.RandomBattle || 
            act == ActionSession.Actions.ResearchFinished || 
            act == ActionSession.Actions.FinishTutoStep || 
            act == ActionSession.Actions.KingLevelUp || 
            act == ActionSession.Actions.IslandLevelUp || 
            act == ActionSession.Actions.WarehouseIsFull;
    }

    /// <summary>
    /// Each counter pair holds a number of units and the diamonds spent on them, summed over every
    /// session of every user with sessions.
    /// </summary>
    public override IEnumerator reload()
    {
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());


        int ResearchRessourcesBroughtDiam = 0;
        int ResearchRessourcesBroughtQuantity = 0;
        int ResearchBoostDiam = 0;
        int ResearchBoostQuantity = 0;
        int ResearchInstantBoughtDiam = 0;
        int ResearchInstantBoughtQuantity = 0;
        int CanBoughtDiam = 0;
        int CanBoughtQuantity = 0;
        int BoatRezDiam = 0;
        int BoatRezQuantity = 0;
        int MedalsBoughtDiam = 0;
        int MedalsBoughtQuantity = 0;
        int WorkerBoughtDiam = 0;
        int WorkerBoughtQuantity = 0;
        int ShieldBoughtDiam = 0;
        int ShieldBoughtQuantity = 0;
        int LifeguardBoughtDiam = 0;
        int LifeguardBoughtQuantity = 0;
        foreach (User u in AnalyticsEngine.instance.users)
        {
            // Users with no recorded sessions add nothing.
            if (!AnalyticsEngine.instance.sessionsPerUser.ContainsKey(u.userId)) continue;
            List<Session> allSessions = AnalyticsEngine.instance.sessionsPerUser[u.userId];

            foreach (Session s in allSessions)
            {
                foreach (ActionSession ases in s.actionsSession)
                {
                    // Action types not listed here are ignored; a value that is not an integer
                    // makes int.Parse throw, ending the coroutine before loaded is set.
                    switch (ases.action)
                    {
                        //ResearchRessourcesBrought
                        case ActionSession.Actions.ResearchResourcesBought:
                            ResearchRessourcesBroughtQuantity++;
                            ResearchRessourcesBroughtDiam += int.Parse(ases.actionValues[1]);
                            break;
                        case ActionSession.Actions.ResearchBought:
                            ResearchBoostQuantity++;
                            ResearchBoostDiam += int.Parse(ases.actionValues[1]);
                            break;
                        case ActionSession.Actions.ResearchInstantBought:
                            ResearchInstantBoughtQuantity++;
                            ResearchInstantBoughtDiam += int.Parse(ases.actionValues[1]);
                            break;
                        //CanBought
                        case ActionSession.Actions.CanBought:
                            // For cans, values[1] is the number of units bought and values[2] the
                            // diamond cost, so quantity is summed rather than counted.
                            CanBoughtQuantity += int.Parse(ases.actionValues[1]);
                            CanBoughtDiam += int.Parse(ases.actionValues[2]);
                            break;
                        //crew
                        case ActionSession.Actions.BoatRez:
                            // Only revivals whose fourth value is "1" are counted, with the
                            // diamond cost in values[2].
                            if (ases.actionValues[3] == "1")
                            {
                                BoatRezQuantity++;
                                BoatRezDiam += int.Parse(ases.actionValues[2]);
                            }
                            break;
                        case ActionSession.Actions.MedalsBought:
                            MedalsBoughtQuantity++;
                            MedalsBoughtDiam += int.Parse(ases.actionValues[1]);
                            break;
                        case ActionSession.Actions.WorkerBought:
                            WorkerBoughtQuantity++;
                            WorkerBoughtDiam += int.Parse(ases.actionValues[1]);
                            break;
                        case ActionSession.Actions.ShieldBought:
                            ShieldBoughtQuantity++;
                            // Shield and lifeguard purchases carry their diamond cost in
                            // values[0].
                            ShieldBoughtDiam += int.Parse(ases.actionValues[0]);
                            break;
                        case ActionSession.Actions.LifeguardBought:
                            LifeguardBoughtQuantity++;
                            LifeguardBoughtDiam += int.Parse(ases.actionValues[0]);
                            break;
                    }
                }



            }
        }
        // Header plus one line per counter pair, in the same column order, so the output can be
        // read as semicolon-separated values.
        text.text = "";
        text.text = "Action;Unit Quantity;Diamond quantity";
        text.text += "\nCompletion of resources for research;" + ResearchRessourcesBroughtQuantity+";"+ResearchRessourcesBroughtDiam;
        text.text += "\nResearch instant finished;" + ResearchBoostQuantity + ";" + ResearchBoostDiam;
        text.text += "\nResearch instant buyed;" + ResearchInstantBoughtQuantity + ";" + ResearchInstantBoughtDiam;
        text.text += "\nCans bought;" + CanBoughtQuantity + ";" + CanBoughtDiam;
        text.text += "\nBoat rez by diams;" + BoatRezQuantity + ";" + BoatRezDiam;
        text.text += "\nMedals bought;" + MedalsBoughtQuantity + ";" + MedalsBoughtDiam;
        text.text += "\nWorker bought;" + WorkerBoughtQuantity + ";" + WorkerBoughtDiam;
        text.text += "\nShield bought;" + ShieldBoughtQuantity + ";" + ShieldBoughtDiam;
        text.text += "\nLifeguard bought;" + LifeguardBoughtQuantity + ";" + LifeguardBoughtDiam;


        loaded = true; 

        
    }

    /// <summary>
    /// Adds value and every positive integer below it, e.g. 4 gives 4 + 3 + 2 + 1 = 10; values of 1
    /// or less are returned unchanged.
    /// </summary>
    public int fibo(int value)
    {
        if (value <= 1)
        {
            return value;
        }
        return value + fibo(value - 1);
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Checks the pack ids in order 1 to 4 by substring, so the first listed id contained in item
    /// decides the price.
    /// </summary>
    public float getPrice(string item)
    {
        if(item.Contains("diamondpack1"))
        {
            return 2.99f;
        }
        if(item.Contains("diamondpack2"))
        {
            return 6.99f;
        }
        if(item.Contains("diamondpack3"))
        {
            return 49f;
        }
        if (item.Contains("diamondpack4"))
        {
            return 19.99f;
        }
        // Unknown items are logged and priced at 0.
        Debug.Log("not found : " + item);
        return 0;
    }

}
