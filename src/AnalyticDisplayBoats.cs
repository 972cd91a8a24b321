/*
 * Shows how many alive boats players own, grouped by harbour research level. Awake builds one
 * button per ship type and ten harbour-level buttons, naming each with a zero-based index that the
 * click handlers parse back. A ship-type click fills tableGraph with one gauge per level for that
 * type. A level click fills tableGraphHarbour with one gauge per type up to that level. Each click
 * destroys the previous gauges, updates its header and runs the matching builder 0.1 s later
 * through Invoke, while reload clears both tables.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AnalyticDisplayBoats : AnalyticsBoardResult {

    public Text peopleFound;
    public GameObject buttonLevel;
    /// <summary>
    /// Level texts of the ten harbour buttons in level order, used to highlight the chosen one.
    /// </summary>
    private List<Text> buttons;
    public GameObject graphObjectArmy;

    public Text currentHarbour;
    public GameObject tableButtonHarbour;
    public GameObject tableGraphHarbour;
    List<GameObject> listGraphObjectHarbour;

    public GameObject buttonShip;
    public GameObject graphObject;
    public Image currentBoat;
    List<GameObject> listGraphObject;
    public GameObject tableButton;
    public GameObject tableGraph;
    public BoatsManager boatManager;
    Ship.ShipType typeDisplayed;
    int levelDisplayed;

    void Awake()
    {
        listGraphObjectHarbour = new List<GameObject>();
        listGraphObject = new List<GameObject>();
        string[] allShips = Enum.GetNames(typeof (Ship.ShipType));
        // The loop starts at 1, so the first ShipType value gets no button; button i is named i
        // minus 1, and displayGraph adds 1 back.
        for (int i = 1; i < allShips.Length; i++)
        {
            GameObject button = Instantiate(buttonShip, Vector3.zero, Quaternion.identity) as GameObject;
            button.GetComponent<Image>().sprite = boatManager.getGameboatByType((Ship.ShipType) i).GetComponent<ShipData>().shipIcon;
            button.name = (i - 1).ToString();
            button.transform.SetParent(tableButton.transform, false);
            button.SetActive(true);
        }

        buttons = new List<Text>();
        for (int i = 1; i <= 10; i++)
        {
            GameObject button = Instantiate(buttonLevel, Vector3.zero, Quaternion.identity) as GameObject;
            button.SetActive(true);
            button.transform.FindChild("Level").GetComponent<Text>().text = i.ToString();
            buttons.Add(button.transform.FindChild("Level").GetComponent<Text>());
            button.name = (i - 1).ToString();
            // The Level child carries the same index name as its button, so parsing in
            // displayGraphHarbour works with either object as the caller.
            button.transform.FindChild("Level").name = (i - 1).ToString();
            button.transform.SetParent(tableButtonHarbour.transform, false);
        }
    }

    public override IEnumerator reload()
    {
        foreach (GameObject go in listGraphObjectHarbour)
            Destroy(go);
        listGraphObjectHarbour.Clear();

        foreach (GameObject go in listGraphObject)
            Destroy(go);
        listGraphObject.Clear();

        // The destroyed gauges go at the end of the frame, and two frames pass before the base
        // reload.
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());
        loaded = true;
        yield return 0;
    }

    public void displayGraphHarbour(GameObject caller)
    {
        // Old gauges are destroyed after 0.02 s, before the new ones are built 0.1 s later.
        foreach (GameObject go in listGraphObjectHarbour)
            Destroy(go, .02f);
        listGraphObjectHarbour.Clear();

        levelDisplayed = int.Parse(caller.name) + 1;
        for (int i = 0; i < 10; ++i)
        {
            // Highlighting compares against the Level child's object, so a caller turns green only
            // when it is that child.
            if (buttons[i].gameObject == caller)
            {
                buttons[i].color = Color.green;
            }
            else
                buttons[i].color = Color.white;
        }
        currentHarbour.text = levelDisplayed.ToString();
        peopleFound.text = "Processing...";
        // Because the builder runs 0.1 s later through Invoke, "Processing..." stays on screen
        // while the table is empty.
        Invoke("displayGraphHarbourRecorded", 0.1f);
    }

    // The harbour view: for the level chosen, one gauge row per boat type that level unlocks
    // (types 1 to the level), the average alive boats of the type among the players at that level.
    public void displayGraphHarbourRecorded()
    {
        // A record counts only when its user has an island whose harbour research equals the
        // chosen level; each such island needs a research with id "harbour", or First throws.
        List<AnalyticsBoats> players = AnalyticsEngine.instance.boats.Where(c =>
            AnalyticsEngine.instance.userIslands.FirstOrDefault(d => d.userId == c.user) != null &&
            AnalyticsEngine.instance.userIslands.First(d => d.userId == c.user).researches.First(d => d.id == "harbour").researchLevel == levelDisplayed).ToList();
        peopleFound.text = players.Count.ToString();
        for (int type = 1; type <= levelDisplayed; ++type)
        {
            // Example: four players with 3, 5, 0 and 2 alive boats of a type average 2.5, drawn as
            // a quarter-full gauge; the gauge fills at an average of 10 and is clamped to at least
            // 0.0001.
            float average = players.Count > 0 ? players.Sum(b => b.ships.Count(c => (int)c.type == type && c.alive)) / (float)players.Count : 0;
            GameObject row = Instantiate(graphObjectArmy, Vector3.zero, Quaternion.identity) as GameObject;
            row.name = (type - 1).ToString();
            row.transform.Find("boat").GetComponent<Image>().sprite = boatManager.getGameboatByType((Ship.ShipType)type).GetComponent<ShipData>().shipIcon;
            row.GetComponent<AnalyticsJaugeColored>().init();
            row.GetComponent<AnalyticsJaugeColored>().setValue(Mathf.Clamp(average / 10f, 0.0001f, 1));
            row.transform.SetParent(tableGraphHarbour.transform, false);
            row.transform.FindChild("Note").GetChild(0).GetComponent<Text>().text = average.ToString();
            row.SetActive(true);
            listGraphObjectHarbour.Add(row);
        }
    }

    public void displayGraph(GameObject caller)
    {
        foreach (GameObject go in listGraphObject)
            Destroy(go, .02f);
        listGraphObject.Clear();

        typeDisplayed = (Ship.ShipType) (int.Parse(caller.name) + 1);
        currentBoat.sprite = boatManager.getGameboatByType(typeDisplayed).GetComponent<ShipData>().shipIcon;
        Invoke("displayGraphRecorded", 0.1f);
    }

    public void displayGraphRecorded()
    {
        // Indexed by harbour level 1 to 10; slot 0 is unused.
        int[] valueArmyType = new int[11];
        for (int level = 1; level < 11; ++level)
        {
            List<AnalyticsBoats> listAnalyticsBoately = AnalyticsEngine.instance.boats.Where(c =>
                AnalyticsEngine.instance.userIslands.FirstOrDefault(d => d.userId == c.user) != null &&
                AnalyticsEngine.instance.userIslands.First(d => d.userId == c.user).researches.First(d => d.id == "harbour").researchLevel == level).ToList();
            int playerCount = 0;
            foreach (AnalyticsBoats analytic in listAnalyticsBoately)
            {
                // playerCount counts the boat records at this level and is the divisor for the
                // average.
                playerCount++;
                valueArmyType[level] += analytic.ships.Count(c => c.type == typeDisplayed && c.alive);
            }

            // A type whose number is above the level gets a count and average of 0, so type 4
            // shows nothing for levels 1 to 3.
            if ((int)typeDisplayed > level)
                playerCount = 0;

            float tonnageTotal = playerCount > 0 ? (float)valueArmyType[level] / (float)playerCount : 0;
            GameObject currentGraphObject = Instantiate(graphObject, Vector3.zero, Quaternion.identity) as GameObject;
            currentGraphObject.name = (level - 1).ToString();
            currentGraphObject.transform.Find("level").GetComponent<Text>().text = level.ToString();
            // The custom format groups digits with spaces, and a count of 0 prints no digits.
            currentGraphObject.transform.Find("PlayerCount").GetComponent<Text>().text = playerCount.ToString("### ### ### ###");

            // Labels on even levels are moved 35 units down, alternating with odd levels.
            if (level % 2 == 0)
                currentGraphObject.transform.Find("PlayerCount").GetComponent<RectTransform>().anchoredPosition -=
                    Vector2.up * 35;

            currentGraphObject.GetComponent<AnalyticsJaugeColored>().init();
            currentGraphObject.GetComponent<AnalyticsJaugeColored>().setValue(Mathf.Clamp(tonnageTotal / 10f, 0.0001f, 1));
            currentGraphObject.transform.SetParent(tableGraph.transform, false);
            currentGraphObject.transform.FindChild("Note").GetChild(0).GetComponent<Text>().text = tonnageTotal.ToString();
            currentGraphObject.SetActive(true);
            listGraphObject.Add(currentGraphObject);
        }
    }
}
