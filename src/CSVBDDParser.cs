/*
 * Exports the analytics data held by AnalyticsEngine to CSV files in a CSVs folder under
 * JSONBDDParser's fileDirectory. saveAllToCSV is a coroutine that, for each name in
 * JSONBDDParser.BDDTables, uses reflection to call the private method named "save" plus that name.
 * Each save method writes its files through the shared currentStreamWriter: createFile opens it,
 * addCSVLine writes one row per call, and closeFile flushes and releases it. Calls must therefore
 * come in that order, with one file open at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Globalization;

public class CSVBDDParser : MonoBehaviour
{

    /// <summary>
    /// Written after every value and checked by escapeCSVValue. It may be any string, such as ","
    /// or ";".
    /// </summary>
    public string separator;

    /// <summary>
    /// Must be started with StartCoroutine. A JSONBDDParser must sit on the same GameObject,
    /// because both the folder and the file paths are built from its fileDirectory.
    /// </summary>
    public IEnumerator saveAllToCSV()
    {

        if (!Directory.Exists(this.GetComponent<JSONBDDParser>().fileDirectory + "/CSVs"))
        {
            Directory.CreateDirectory(this.GetComponent<JSONBDDParser>().fileDirectory + "/CSVs");
        }

        var BBDTableNames = Enum.GetNames(typeof(JSONBDDParser.BDDTables));
        for (int i = 0; i < BBDTableNames.Length; i++)
        {
            Debug.Log("Saving : " + BBDTableNames[i] + "...");
            // Yielding 0 waits one frame before and after each table, so the tables are written
            // across successive frames rather than all at once.
            yield return 0;

            // Each BDDTables name needs a matching private instance method with no parameters; for
            // example, Boats calls saveBoats. If a name has no such method, GetMethod returns null
            // and the Invoke call throws, which ends the coroutine.
            this.GetType().GetMethod("save" + BBDTableNames[i], System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this, new object[] { });

            yield return 0;
        }

        Debug.Log("Finished !");
    }



    private void saveBoats()
    {
        this.createFile("Boats");
        this.addCSVLine("user", "boat", "id", "level", "name", "position", "xp", "alive", "lastFight", "fights", "rezCounter");

        foreach (var boats in AnalyticsEngine.instance.boats)
        {
            foreach (var b in boats.ships)
            {
                this.addCSVLine(boats.user, b.type.ToString(), b.id, b.level, b.name, b.position, b.xp, b.alive, b.lastFight, b.fights, b.rezCounter);
            }
        }
        this.closeFile();
    }

    private void saveCombats()
    {

        this.createFile("Combats");
        this.addCSVLine("attacker", "attacker name", "defender", "defender name", "attacker hero template", "number of ships attacker", "lightship", "gunner", "artillery", "support", "icecube", "flammer", "rocketer", "kamikaze", "sniper", "lazer", "defender hero template", "number of ships defender", "lightship", "gunner", "artillery", "support", "icecube", "flammer", "rocketer", "kamikaze", "sniper", "lazer", "date", "duration", "win", "rating", "xpWon", "gold stolen", "mana stolen", "number of ship lost", "friend boat used");

        foreach (var c in AnalyticsEngine.instance.combats)
        {
            if (c.outcome != null)
            {

                // Slot i - 1 holds the count for ship type value i, so type 1 goes to column 0.
                // Ten slots fit type values 1 to 10, the harbour's boats (light to lazer); the
                // types after them have no column.
                var usedShips = new int[10];
                var defenderShips = new int[10];
                // When no used ships were recorded, the attacker's ships that are still alive are
                // counted instead. The ship-count column below then uses the full attackerShips
                // count, dead ships included.
                var shipArray = c.outcome.shipsUsed.Count == 0 ? c.attackerShips.Where(shp => { return shp.alive; }).ToList() : c.outcome.shipsUsed;
                for (int i = 1; i <= usedShips.Length; i++)
                {
                    usedShips[i - 1] = shipArray.Count(shp => { return (int)shp.type == i; });
                    // The per-type defender columns count only living ships, while the defender
                    // total column counts all of them.
                    defenderShips[i - 1] = (c.defenderShips.Count(shp => { return (int)shp.type == i && shp.alive; }));
                }

                // The final column holds the type of the first used ship whose id contains "a", or
                // is empty when there is none.
                this.addCSVLine(c.attacker, c.attackerName, c.defender, c.defenderName, c.attackerTemplate, c.outcome.shipsUsed.Count == 0 ? c.attackerShips.Count : c.outcome.shipsUsed.Count, usedShips[0], usedShips[1], usedShips[2], usedShips[3], usedShips[4], usedShips[5], usedShips[6], usedShips[7], usedShips[8], usedShips[9], c.defenderTemplate, c.defenderShips.Count
                                , defenderShips[0], defenderShips[1], defenderShips[2], defenderShips[3], defenderShips[4], defenderShips[5], defenderShips[6], defenderShips[7], defenderShips[8], defenderShips[9], c.combatDate, c.outcome.duration, c.outcome.win, c.outcome.rating, c.outcome.xpWon
                                , c.goldSteal, c.manaSteal, c.outcome.shipsLost.Count, c.outcome.shipsUsed.Exists(shp => { return shp.id.Contains("a"); }) ? c.outcome.shipsUsed.First(shp => { return shp.id.Contains("a"); }).type.ToString() : string.Empty);
            }
        }
        this.closeFile();
    }

    private void saveCampainResults()
    {
        this.createFile("CampainResults");
        this.addCSVLine("user", "level", "win", "rating", "date", "xpWon", "ship lost", "ship used");

        foreach (var c in AnalyticsEngine.instance.campainResults)
        {
            this.addCSVLine(c.playerId, c.level, c.win, c.rating, c.date, c.xpWon, c.shipsLost.Count, c.shipsUsed.Count);
        }
        this.closeFile();
    }

    private void saveIslands()
    {
        // saveIslands writes three files, Researches, Peasants and Resources, and closes each one
        // before opening the next.
        this.createFile("Researches");
        this.addCSVLine("user", "id research", "type", "level", "started", "progression");

        // The research ids come from four enums joined in order, so an island's rows list building
        // ids first and then the three research groups. The type column is left empty.
        var IdRessearches = Enum.GetNames(typeof(AnalyticsEngine.buildingId)).ToList();
        IdRessearches.AddRange(Enum.GetNames(typeof(AnalyticsEngine.commandCenterResearchId)).ToList());
        IdRessearches.AddRange(Enum.GetNames(typeof(AnalyticsEngine.laboratoryResearchId)).ToList());
        IdRessearches.AddRange(Enum.GetNames(typeof(AnalyticsEngine.townHallResearchId)).ToList());

        foreach (var island in AnalyticsEngine.instance.userIslands)
        {
            foreach (var idResearch in IdRessearches)
            {
                // Only the first research with a given id is written, and ids the island lacks
                // produce no row.
                var R = island.researches.FirstOrDefault(c => { return c.id == idResearch; });
                if (R != null)
                {
                    this.addCSVLine(island.userId, idResearch, string.Empty, R.researchLevel, R.started, R.progression);
                }
            }
        }
        this.closeFile();

        this.createFile("Peasants");
        this.addCSVLine("user", "id", "energy", "energyBonus", "affectation", "last affectation");

        foreach (var island in AnalyticsEngine.instance.userIslands)
        {
            foreach (var peasant in island.peasants)
            {
                this.addCSVLine(island.userId, peasant.id, peasant.energy, peasant.energyBonus, peasant.affectation, peasant.lastAffectation);
            }
        }
        this.closeFile();

        this.createFile("Resources");
        this.addCSVLine("user","gold","mana","diamond");
        foreach (var island in AnalyticsEngine.instance.userIslands)
        {
            // First throws InvalidOperationException if an island has no gold, mana or diamond
            // entry, which ends the export.
            this.addCSVLine(island.userId, island.resources.First(c => { return c.id == "gold"; }).quantity, island.resources.First(c => { return c.id == "mana"; }).quantity, island.resources.First(c => { return c.id == "diamond"; }).quantity);
        }
        this.closeFile();
    }

    private void saveSessions()
    {

    }

    private void saveUsers()
    {

        this.createFile("Users");
        this.addCSVLine("user", "name", "OS", "account creation", "android device id", "king rank", "city rank", "city XP", "archipel id", "faction id", "connection time", "last connection", "loot gold", "loot mana", "loot xp", "tuto step", "bonus medal", "bonus diamond left", "bonus gold left", "pvp count", "pvp win count", "campaign level", "friend count", "boat given count", "win with gift", "connection count", "daily login streak", "daily reward claimed", "langage","show flag");
        foreach (var user in AnalyticsEngine.instance.users)
        {
            this.addCSVLine(user.userId, user.userDisplayName, user.userOS, user.accountCreationDate, user.androidDeviceId, user.playerRank, user.playerLevel, user.userXP, user.allianceId, user.factionId, user.connectionTime, user.lastConnection, user.lootValueGold, user.lootValueMana, user.lootValueXP, user.tutoStep, user.bonusMedals, user.bonusDiamondsToday, user.bonusGoldToday, user.pvpCombatCount, user.winPvpCombatCount, user.maxCampainLevel, user.friendCount, user.boatGivenCount, user.winWithGift, user.connectionsCount, user.dailyLoginStreak, user.dailyRewardClaimed, user.langageId,user.showFlag);
        }
        this.closeFile();
    }










    /// <summary>
    /// Shared by createFile, addCSVLine and closeFile, and null outside a create/close pair.
    /// Calling addCSVLine before createFile or after closeFile therefore throws.
    /// </summary>
    private StreamWriter currentStreamWriter;
    public void createFile(string table)
    {

        // File.Create replaces any existing file; for example, the Boats table rewrites
        // CSVs/BoatsCSV.csv on every export.
        FileStream fs = File.Create(this.GetComponent<JSONBDDParser>().fileDirectory + "/CSVs/" + table + "CSV.csv");
        this.currentStreamWriter = new StreamWriter(fs);
    }

    public void closeFile()
    {
        // Closing the writer also closes the FileStream, and the field is cleared to mark that no
        // file is open.
        currentStreamWriter.Flush();
        currentStreamWriter.Close();
        currentStreamWriter = null;
    }

    /// <summary>
    /// Values that contain the separator, a quote or a line break are wrapped in quotes, with any
    /// inner quotes doubled. For example, with separator ";" the value a;b"c becomes "a;b""c".
    /// Other values are written unchanged, and an empty separator skips only the separator check.
    /// </summary>
    private string escapeCSVValue(string value)
    {
        if ((!string.IsNullOrEmpty(separator) && value.Contains(separator)) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
        return value;
    }

    /// <summary>
    /// Writes a single row where each value is followed by the separator, so every line ends with
    /// one. A null argument is logged with a warning and written as an empty value followed by
    /// the separator.
    /// </summary>
    public void addCSVLine(params object[] args)
    {
        string s = string.Empty;
        for (int i = 0; i < args.Length; i++)
        {

            if (args[i] != null)
            {
                if (args[i].GetType().Equals(typeof(DateTime)))
                {
                    // Dates use the fr-FR culture, so the day comes before the month whatever the
                    // machine's culture. Other values use their own ToString, which follows the
                    // current culture for things such as decimal separators.
                    s += escapeCSVValue(((DateTime)args[i]).ToString(new CultureInfo("fr-FR"))) + separator;
                }
                else
                {
                    s += escapeCSVValue(args[i].ToString()) + separator;
                }
            }
            else
            {
                Debug.LogWarning("A null argument has been found !");
                s += separator;
            }
        }
        this.currentStreamWriter.WriteLine(s);

    }

}
