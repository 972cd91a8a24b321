/*
 * Builds a selectable list of factions and sends the chosen one to the server. Start creates one
 * FactionLine per entry in FactionManager's faction list, selectFaction highlights one line at a
 * time, and confirmFaction sends that line's faction and hides the popup. The confirm button stays
 * hidden until the first selection, so confirmFaction is only offered once selectedFaction is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class FactionPopup : MonoBehaviour
{
    public GameObject factionLine;
    public UITable grid;
    public GameObject confirmButton;
    public GameObject selectMsg;

    public List<FactionLine> lines;

    public FactionLine selectedFaction;
    public Color selectedColor = Color.green;

    void Start()
    {
        confirmButton.SetActive(false);
        selectMsg.SetActive(true);

        // The index passed to each line runs from 1 to the faction count, not from 0.
        for (int i = 1; i <= FactionManager.instance.factions.Count; i++)
        {
            GameObject line = Instantiate(factionLine, transform.position, transform.rotation) as GameObject;
            line.transform.SetParent(grid.transform);
            line.transform.localScale = Vector3.one;
            line.transform.localPosition = Vector3.zero;

            FactionLine l = line.GetComponent<FactionLine>();
            l.init(this, i);
            lines.Add(l);
        }

        grid.Reposition();
    }

    public void selectFaction(FactionLine line)
    {
        confirmButton.SetActive(true);
        selectMsg.SetActive(false);
        // The previous line gets its own default color back, so only one line is highlighted.
        if (selectedFaction != null)
        {
            selectedFaction.background.color = selectedFaction.defaultColor;
        }
        selectedFaction = line;
        selectedFaction.background.color = selectedColor;
    }

    public void confirmFaction()
    {
        ServerManager.instance.sendChangePlayerFaction(selectedFaction.faction);

        close();
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name);
    }
}
