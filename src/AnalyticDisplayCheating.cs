/*
 * Scans each user's recorded sessions for signs of cheating and builds one UI row under the table
 * object for every user with at least one finding. reload walks a user's sessions in date order
 * and each session's actions in time order, counting purchases and collecting campaign, combat and
 * diamond anomalies. It then compares bought medals and workers against the hero's spell points
 * and the island's peasant count. Hard findings are written in red and suspicious patterns in
 * orange. showhideSeen and seecheat share the hidden flag and the spriteHide list, and a per-user
 * PlayerPrefs key marks a row as already seen, shown by a green marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AnalyticDisplayCheating : AnalyticsBoardResult {
    public GameObject table;
    public GameObject cheaterObj;
    /// <summary>
    /// Seen-marker image of every row built by the latest reload; showhideSeen reads each one's
    /// color to decide which rows to toggle.
    /// </summary>
    public List<Image> spriteHide;

    /// <summary>
    /// True while rows marked as seen are hidden; showhideSeen applies the current value and then
    /// flips it.
    /// </summary>
    bool hidden;
    /// <summary>
    /// Rows created by reload, kept so the next reload can destroy them before rebuilding the
    /// table.
    /// </summary>
    List<GameObject> trash;

    /// <summary>
    /// Findings rendered in red by the first getCheatDescription overload.
    /// </summary>
    enum CHEAT
    {
        MEDALS,
        WORKERS,
        CAMPAIGN
    }

    /// <summary>
    /// Patterns rendered in orange by the second getCheatDescription overload.
    /// </summary>
    enum SUSPICIOUS
    {
        DIAMONDS,
        LOSECAMPAIGN,
        FASTVICTORY
    }

    void Awake()
    {
        trash = new List<GameObject>();
    }

    public override IEnumerator reload()
    {
        // Removes the rows built by the previous reload.
        foreach (GameObject g in trash)
            Destroy(g);
        // Destroy only takes effect at the end of a frame, so waiting lets the old rows disappear
        // before the base reload runs.
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());

        spriteHide = new List<Image>();
        foreach (User u in AnalyticsEngine.instance.users)
        {
            String name = u.userDisplayName + " : " + u.userId + "";
            string cheats = "";
            int medals = 0;
            int workers = 0;
            int campainLevel = 0;
            // Indexed by campaign level, so levels 0 to 50 fit; counts lost campaigns in which no
            // ship was lost.
            int[] victories = new int[51];
            bool hadCampainProblem = false;
            bool diamondProblem = false;
            bool fastVictory = false;

            List<Session> s = null;
            if (AnalyticsEngine.instance.sessionsPerUser.ContainsKey(u.userId))
            {
                // Sorting by date makes campainLevel grow in play order, which the locked-level
                // check depends on.
                s = AnalyticsEngine.instance.sessionsPerUser[u.userId].OrderBy(c => c.date).ToList();
                foreach (Session se in s)
                {

                    int battles = 0;
                    bool hadDiamond = false;
                    Resource diam = se.resourcesEnd.Find(c => c.id == "diamond");
                    int diamEarned = 0;
                    if (diam != null)
                    {
                        // Net diamonds gained during the session, e.g. start 200 and end 1500
                        // gives 1300, which reaches the 1000 threshold.
                        diamEarned = (int)diam.quantity - (int)se.resourcesStart.Find(c => c.id == "diamond").quantity;
                    }
                    hadDiamond = diamEarned >= 1000;
                    // Workers and medals are counted across all of the user's sessions, while
                    // battles and hadDiamond are reset per session.
                    List<ActionSession> acts = se.actionsSession.OrderBy(c => c.time).ToList();
                    foreach (ActionSession a in acts)
                    {

                        //BUY CHECKER
                        if (hadDiamond && a.action == ActionSession.Actions.ItemBought)
                        {
                            // Any item purchase anywhere in the session clears the flag, since the
                            // gain is computed from session totals rather than per action.
                            hadDiamond = false;
                        }
                        if (a.action == ActionSession.Actions.WorkerBought)
                        {
                            workers++;
                        }
                        if (a.action == ActionSession.Actions.MedalsBought)
                        {
                            medals++;
                        }


                        //CHECK LEVEL CAMPAIGN
                        if (a.action == ActionSession.Actions.Campain)
                        {
                            // actionValues[0] holds the campaign result id; actions whose result
                            // is not found are skipped.
                            CampainResults campain = AnalyticsEngine.instance.campainResults.Find(c => c.campainResultId == a.actionValues[0]);
                            if (campain != null)
                            {
                                if (campain.win)
                                {
                                    // campainLevel counts wins so far, so after two wins, winning
                                    // level 4 exceeds 2 + 1 and marks a locked level.
                                    if (campain.level > campainLevel + 1)
                                    {
                                        if (!hadCampainProblem)
                                        {
                                            hadCampainProblem = true;
                                        }
                                    }
                                    campainLevel++;
                                }
                                // A loss without losing any ship is counted against its level.
                                if (!campain.win && campain.shipsLost.Count == 0)
                                {
                                    victories[campain.level]++;
                                }
                            }

                        }
                        if (a.action == ActionSession.Actions.BreakRoad)
                        {
                            Combat com = AnalyticsEngine.instance.combats.Find(c => c.combatId == a.actionValues[0]);
                            if (com != null)
                            {
                                // Counts wins of at most 15 seconds with no ship lost where the
                                // defender had at least as many ships as the attacker.
                                if (com.defenderShips.Count > com.attackerShips.Count - 1 && com.outcome.win && com.outcome.duration <= 15 && com.outcome.shipsLost.Count == 0)
                                {
                                    battles++;
                                }
                            }
                        }
                    }
                    // Three or more such battles within one session are needed for the flag.
                    if (battles >= 3)
                    {
                        if (!fastVictory)
                        {
                            fastVictory = true;
                        }
                    }
                    //BUY CHECKER
                    if (!diamondProblem)
                    {
                        // Once any session shows an unexplained diamond gain, the flag stays set
                        // for this user.
                        diamondProblem = hadDiamond;
                    }
                }
            }


            //BOAT CHECKER
            AnalyticsBoats b = AnalyticsEngine.instance.boats.Find(c => c.user == u.userId);
            if (b != null)
            {
                // Hero points come from the boat record's hero template; only the first record
                // found for the user is checked.
                int[] spells = Hero.parseSpellString(b.heroTemplate);
                int heroPts = 0;
                for (int i = 0; i < spells.Length; i++)
                {
                    heroPts += spells[i];
                }
                // Allowed points are the hero ship's level plus medals bought, e.g. spells 3, 2
                // and 1 give 6, and level 4 plus 1 medal gives 5, reporting 1 extra.
                int givenPts = b.ships.Find(c => c.type == Ship.ShipType.hero).level + medals;
                if (heroPts > givenPts)
                {
                    cheats += getCheatDescription(CHEAT.MEDALS, "" + (heroPts - givenPts));
                }
            }

            //PEASANT CHECKER
            UserIsland user = AnalyticsEngine.instance.userIslands.Find(c => c.userId == u.userId);
            if (user != null)
            {
                // Two peasants are allowed beyond those bought, e.g. 5 peasants with 2 bought
                // reports 1 extra.
                if (user.peasants.Count > workers + 2)
                {
                    cheats += getCheatDescription(CHEAT.WORKERS, "" + (user.peasants.Count - (workers + 2)));
                }
            }

            if (hadCampainProblem)
            {
                cheats += getCheatDescription(CHEAT.CAMPAIGN);
            }
            // Flags the user when any single level has more than 10 such losses.
            if (victories.ToList().Exists(c => c > 10))
            {
                cheats += getCheatDescription(SUSPICIOUS.LOSECAMPAIGN);
            }
            if (fastVictory)
            {
                cheats += getCheatDescription(SUSPICIOUS.FASTVICTORY);
            }
            if (diamondProblem)
            {
                cheats += getCheatDescription(SUSPICIOUS.DIAMONDS);
            }

            // Users without any finding get no row.
            if (!String.IsNullOrEmpty(cheats))
            {
                GameObject co = Instantiate(cheaterObj, cheaterObj.transform.position, cheaterObj.transform.rotation) as GameObject;
                co.transform.SetParent(table.transform, false);
                co.transform.FindChild("userName").GetComponent<Text>().text = name;
                co.transform.FindChild("cheats").GetComponent<Text>().text = cheats;
                // The PlayerPrefs key records that this user's row was already marked as seen; the
                // marker turns green.
                if (PlayerPrefs.HasKey("cheat-" + u.userId))
                {
                    co.transform.FindChild("seecheat").GetComponent<Image>().color = Color.green;
                }
                // Every row's marker is tracked, but only green ones are toggled by showhideSeen.
                spriteHide.Add(co.transform.FindChild("seecheat").GetComponent<Image>());
                co.SetActive(true);
                trash.Add(co);
            }
        }
        // Applies the current mode: showhideSeen flips it, so it is flipped first.
        hidden = !hidden;
        showhideSeen(null);
        loaded = true;
    }

    /// <summary>
    /// Sets each green-marked row active when hidden is true and inactive when false, then flips
    /// hidden, so calling it alternates between hiding and showing seen rows. With hidden false
    /// before the call, seen rows are hidden and hidden becomes true.
    /// </summary>
    public void showhideSeen(GameObject caller)
    {
        foreach(Image i in spriteHide)
        {
            if(i.color == Color.green)
            {
                i.transform.parent.gameObject.SetActive(hidden);
            }
        }
        // The button turns white when seen rows are being shown and green when they are being
        // hidden.
        if(caller != null)
            caller.GetComponent<Image>().color = hidden ? Color.white : Color.green;
        hidden = !hidden;
    }

    /// <summary>
    /// Each description ends with a newline so findings concatenated by reload appear one per line;
    /// number is inserted only for medals and workers.
    /// </summary>
    string getCheatDescription(CHEAT cheatcode, string number = "")
    {
        switch (cheatcode)
        {
            case CHEAT.CAMPAIGN:
                return "<color=#ff0000ff>- Won a locked campaign level</color>" + "\n";
            case CHEAT.MEDALS:
                return "<color=#ff0000ff>- Gets too many medals than expected : " + number + "</color>" + "\n";
            case CHEAT.WORKERS:
                return "<color=#ff0000ff>- Has more workers than expected : " + number + "</color>" + "\n";
            default:
                return "";

        }
    }
    /// <summary>
    /// Same line format as the first overload, in orange.
    /// </summary>
    string getCheatDescription(SUSPICIOUS cheatcode)
    {
        switch (cheatcode)
        {
            case SUSPICIOUS.DIAMONDS:
                return "<color=#ff9900ff>- Gets more than 1000 diamonds without a buy</color>" + "\n";
            case SUSPICIOUS.LOSECAMPAIGN:
                return "<color=#ff9900ff>- Lost a campaign level more than 10 times without losing a ship</color>" + "\n";
            case SUSPICIOUS.FASTVICTORY:
                return "<color=#ff9900ff>- Won a battle under 15 secondes</color>" + "\n";
            default:
                return "";

        }
    }

    /// <summary>
    /// Toggles the seen mark for the row that owns the clicked marker, storing or deleting the
    /// PlayerPrefs key and recoloring the marker.
    /// </summary>
    public void seecheat(GameObject caller)
    {
        // Row names are built as display name, " : ", user id, so the second colon-separated part
        // is the user id when the display name contains no colon.
        String name = caller.transform.parent.FindChild("userName").GetComponent<Text>().text.Split(':')[1].Trim();
        if (PlayerPrefs.HasKey("cheat-" + name))
        {
            caller.GetComponent<Image>().color = Color.white;
            PlayerPrefs.DeleteKey("cheat-" + name);
        }
        else
        {
            caller.GetComponent<Image>().color = Color.green;
            PlayerPrefs.SetInt("cheat-" + name,1);
        }
        // While seen rows are hidden, the clicked row is deactivated right away.
        if(hidden)
        {
            caller.transform.parent.gameObject.SetActive(false);
        }
        
    }

}
