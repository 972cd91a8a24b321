/*
 * Lists alliances fetched from ServerManager, cloning the archiBar template into the archiList
 * grid once per alliance. Start and search both load through the same callback, which stores the
 * result and rebuilds the rows. join only records a selection; confirm sends a move from the
 * player's current alliance to that selection, then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChooseArchipelPopup : MonoBehaviour
{
	public UIGrid archiList;
	public GameObject archiBar;

	public UILabel callback;
	public UILabel searchWord;

	public List<Alliance> archipels=new List<Alliance>();

	public string clickedArchipel=string.Empty;

	private void Start()
	{
		callback.text = GameLocalization.instance.Get("Loading");
		ServerManager.instance.loadAlliances(delegate( List<Alliance> archipels)
		{
			this.archipels = archipels;
			refreshArchipels();
		});
	}

	public void refreshArchipels()
	{
		clearList();
		// The template is enabled so its clones start active, and it is disabled again once the
		// rows exist.
		archiBar.SetActive(true);

		if (archipels.Count>0)
		{
			callback.text = GameLocalization.instance.Get(string.Empty);

			foreach(Alliance arc in archipels)
			{
				addArchiBar(arc);
			}

			archiBar.SetActive(false);
			// Asks the grid to lay out the new rows.
			archiList.repositionNow = true;
		}
		else
		{
			callback.text = GameLocalization.instance.Get("NoResult");
		}
	}

	public void clearList()
	{
		foreach (Transform child in archiList.transform)
		{
			Destroy (child.gameObject);
		}
	}

	public void addArchiBar(Alliance arc)
	{
		GameObject alliance = (GameObject) Instantiate(archiBar);
		alliance.transform.SetParent(archiList.transform);
		alliance.transform.localScale = Vector3.one;
		alliance.transform.localPosition = Vector3.zero;
		// Each row is named after the alliance id, which is also passed to its launch button as a
		// parameter.
		alliance.name = arc.id;

		alliance.transform.FindChild("IdLabel").GetComponent<UILabel>().text = arc.id;
		alliance.transform.FindChild("playersNum").GetComponent<UILabel>().text = arc.players.Count.ToString();
		alliance.transform.FindChild("ranking").GetComponent<UILabel>().text = arc.powerRank.ToString();

		alliance.transform.FindChild("LaunchButton").GetComponent<ButtonMessageParam>().paramToSend = arc.id;
	}

	public void join( string arcId)
	{
		// This only remembers the choice; confirm is what sends it to the server.
		clickedArchipel = arcId;
	}

	public void confirm()
	{
		ServerManager.instance.sendChangePlayerAlliance(Player.instance.userData.allianceId, clickedArchipel);
		close();
	}

	public void OnSubmit()
	{
		callback.text = GameLocalization.instance.Get("Loading");
		// Old rows are removed before the search request, so only the loading text shows while
		// waiting.
		clearList();
		search(searchWord.text);
	}

	public void search(string word)
	{
		ServerManager.instance.loadAlliances(delegate( List<Alliance> archipels)
		{
			this.archipels = archipels;
			refreshArchipels();
		}, word);
	}

	public void create(){
		GUIManager.instance.hideUIElement("ChooseArchipelPopup", false, false);
		GUIManager.instance.displayUIElement("CreateArchipelPopup", false, true);
	}

	public void close(){
		GUIManager.instance.hideUIElement(gameObject.name, false, false);
	}
}
