/*
 * Turns the recorded combats into seven graphs keyed by attacker hero level, from 30 up to 59. The
 * graphs are the win ratio, the shares of combats flagged as own attacks and as defences, and four
 * mean plunder fractions per victory. reload runs the base reload and then reloadBattle, while
 * OnUserNameChange reruns reloadBattle alone with a new username that selects either all combats
 * or one attacker's. reloadBattle fills per-level counters in one pass over the combats and turns
 * them into percentages and means in a second pass. It then hands each dictionary to
 * constructGraph.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AnalyticDisplayBattle : AnalyticsBoardResult{

    /// <summary>
    /// Exclusive upper bound on hero levels; the counter arrays cover levels 30 up to this value
    /// minus one, which is 30 slots with 60.
    /// </summary>
    int maxHeroLevel = 60;

    /// <summary>
    /// A name typed as exactly this label also selects every combat.
    /// </summary>
    string username = "General Average";

    /// <summary>
    /// An empty name reverts to the default label, which takes every attacker in reloadBattle.
    /// </summary>
    public void OnUserNameChange(string user)
    {
        if (string.IsNullOrEmpty(user))
        {
            username = "General Average";
        }
        else
        {
            username = user;
        }
        // Only the battle graphs are rebuilt here; the base reload is not run again.
        StartCoroutine(reloadBattle());
    }
    public void Awake()
    {

    }

    public override IEnumerator reload () {
	    // The base reload finishes before the graphs are built and loaded is set.
	    yield return StartCoroutine(base.reload());
	    yield return StartCoroutine(reloadBattle());
	    loaded = true;
	}

    public IEnumerator reloadBattle()
    {

        // Per-level counters, indexed by level minus 30.
        int[] totalVictory = new int[maxHeroLevel-30];
        int[] totalDefeat =new int[maxHeroLevel-30];
        int[] totalAttackForOne = new int[maxHeroLevel-30];
        int[] totalDefendForOne = new int[maxHeroLevel-30];

        // Graph dictionaries are keyed by the real level and get entries only for levels that had
        // combats.
        Dictionary<int, float> ratioGraph = new Dictionary<int, float>();
        Dictionary<int, float> plunderGraph = new Dictionary<int, float>();
        Dictionary<int, float> attackGraph = new Dictionary<int, float>();
        Dictionary<int, float> defendGraph = new Dictionary<int, float>();

        Dictionary<int, float> stoneGraph = new Dictionary<int, float>();
        Dictionary<int, float> goldGraph = new Dictionary<int, float>();
        Dictionary<int, float> manpowerGraph = new Dictionary<int, float>();
        Dictionary<int, float> GooGraph = new Dictionary<int, float>();

        // The default label takes every combat; a name, the combats of that attacker.
        foreach (Combat combat in AnalyticsEngine.instance.combats.Where(c => username == "General Average" || username == c.attackerName).ToList())
        {

            int attackerHeroLevel = combat.heroAttackerLevel;
            // Combats with an attacker level below 30, or at or above maxHeroLevel, are left out
            // of every graph.
            if (attackerHeroLevel >= 30 && attackerHeroLevel < maxHeroLevel)
            {
                if (combat.isMyAttack)
                {
                    totalAttackForOne[attackerHeroLevel - 30]++;
                }
                else
                {
                    totalDefendForOne[attackerHeroLevel - 30]++;
                }

                if (combat.victory)
                {
                    totalVictory[attackerHeroLevel - 30]++;

                    // The hero's capacity is added and each freighter stack adds capacity ×
                    // number, whatever order the ships are listed in.
                    float carryCapacity = 0;
                    foreach (Ship ship in combat.attackerShips)
                    {
                        if (ship.type == Ship.ShipType.hero)
                        {
                                carryCapacity += ship.capacity;
                        }
                        else if (ship.type == Ship.ShipType.freighter)
                        {
                            carryCapacity += ship.capacity * ship.number;
                        }
                    }

                    int totalRessourceStone = 0;
                    int totalRessourceGold = 0;
                    int totalRessourceManpower = 0;
                    int totalRessourceGoo = 0;

                    foreach (Resource r in combat.updateResources.Where(c => c.id == "gold"))
                    {
                        totalRessourceGold += r.delta;
                    }
                    foreach (Resource r in combat.updateResources.Where(c => c.id == "stone"))
                    {
                        totalRessourceStone += r.delta;
                    }
                    foreach (Resource r in combat.updateResources.Where(c => c.id == "manpower"))
                    {
                        totalRessourceManpower += r.delta;
                    }
                    foreach (Resource r in combat.updateResources.Where(c => c.id == "goo"))
                    {
                        totalRessourceGoo += r.delta;
                    }

                    // The four resource dictionaries always gain a level together, so testing
                    // stoneGraph stands for all of them.
                    if (stoneGraph.ContainsKey(attackerHeroLevel))
                    {
                        // Each resource counts as a fraction of carry capacity; losses are clamped
                        // to 0 and a combat with no capacity adds 0. Example: a hero of 200 plus 4
                        // freighters of 200 give 1000, and a stone delta of 500 adds 0.5.
                        stoneGraph[attackerHeroLevel] += (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceStone / carryCapacity);
                        goldGraph[attackerHeroLevel] += (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceGold / carryCapacity);
                        manpowerGraph[attackerHeroLevel] += (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceManpower / carryCapacity);
                        GooGraph[attackerHeroLevel] += (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceGoo / carryCapacity);
                    }
                    else
                    {
                        stoneGraph[attackerHeroLevel] = (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceStone / carryCapacity);
                        goldGraph[attackerHeroLevel] = (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceGold / carryCapacity);
                        manpowerGraph[attackerHeroLevel] = (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceManpower / carryCapacity);
                        GooGraph[attackerHeroLevel] = (carryCapacity == 0) ? 0 : Mathf.Max(0, (float)totalRessourceGoo / carryCapacity);
                    }

                }
                else
                {
                    totalDefeat[attackerHeroLevel - 30]++;
                }
            }
        }


        for (int i = 0; i < maxHeroLevel-30; ++i)
        {
            int level = i + 30;
            if(totalVictory[i] != 0 || totalDefeat[i] != 0)
            {
                // Example: 3 victories and 1 defeat at level 40 give 75 %.
                ratioGraph[level] = (float)totalVictory[i] / ((float)totalDefeat[i] + (float)totalVictory[i]) * 100f;
                // Each resource is divided by the number of victories, giving the mean fraction
                // per win.
                plunderGraph[level] = stoneGraph.ContainsKey(level) ? stoneGraph[level] / (float)totalVictory[i] : 0f;
                // The summed fractions are divided in place, so stone fractions of 0.5, 0.2 and 0
                // over 3 wins give about 0.233. A level with only defeats gets 0 in the stone
                // graph but no point at all in the gold, manpower and goo graphs.
                if (stoneGraph.ContainsKey(level))
                {
                    goldGraph[level] /= (float)totalVictory[i];
                    manpowerGraph[level] /= (float)totalVictory[i];
                    GooGraph[level] /= (float)totalVictory[i];
                }
                // Both shares divide by every combat at the level, and each combat is counted as
                // either an attack or a defence, so the two always add up to 100 %.
                attackGraph[level] = (float)totalAttackForOne[i] / ((float)totalDefeat[i] + (float)totalVictory[i]) * 100f;
                defendGraph[level] = (float)totalDefendForOne[i] / ((float)totalDefeat[i] + (float)totalVictory[i]) * 100f;
            }
        }

        constructGraph("Winning ratio By Level ( " + username + " )", "Hero Level", "", "Winning Ratio", "%", ratioGraph);
        constructGraph("Attacked Ratio / hero level ( " + username + " )", "Hero Level", "", "Attacked Ratio", "%", attackGraph);
        constructGraph("Defense win Ratio / hero level ( " + username + " )", "Hero Level", "", "Defense Ratio", "%", defendGraph);

        constructGraph("Stone plunder per victory / hero level (Using Stone Capacity) ( " + username + " )", "Hero Level", "", "Stone plunder per victory", "%", plunderGraph);
        constructGraph("Gold plunder per victory / hero level (Using Stone Capacity) ( " + username + " )", "Hero Level", "", "Gold plunder per victory", "%", goldGraph);
        constructGraph("Manpower plunder per victory / hero level (Using Stone Capacity) ( " + username + " )", "Hero Level", "", "Manpower plunder per victory", "%", manpowerGraph);
        constructGraph("Oil plunder per victory / hero level (Using Stone Capacity) ( " + username + " )", "Hero Level", "", "Oil plunder per victory", "%", GooGraph);

        yield return 0;
    }

    /// <summary>
    /// Each call asks the base class for a fresh graph, labels it, gives it the data, turns off
    /// compression, colours higher values as better and then runs calc.
    /// </summary>
    public void constructGraph(string title, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int, float> graphValue)
    {
        AnalyticsGraphicStandard graph = getNewGraphicStandard();

        graph.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit, "iconboatking");
        graph.setDatas(graphValue);
        graph.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
        graph.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest);
        graph.calc(true);
    }

}
