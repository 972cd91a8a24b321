/*
 * Lists the harbour's boats as gift lines when the panel starts; giveShip sends the chosen boat to
 * friendId and closes, and isClosing blocks any gift after closing starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectGiftBoatUI : UnityEngine.MonoBehaviour 
{
	public GameObject shipDefaultLine;
	public Transform shipLineRoot;

	public string friendId;

	bool isClosing;

	void Start()
	{
		init();
	}
	
	void Update () 
	{
	
	}

	void init()
	{
		List<ShipData> ships = BoatGridManager.instance.getAllBoatsInHarbour(false);

		foreach (ShipData shipData in ships)
		{
			GameObject go = GameObject.Instantiate(shipDefaultLine);
			go.transform.SetParent(shipLineRoot);
			// SetParent keeps the world transform by default, so scale and position are reset to
			// sit correctly under the new parent.
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		
			BoatGiftLine boatLine = go.GetComponent<BoatGiftLine>();
			boatLine.init(this, shipData.ship);
		}
	}

	public void giveShip(string id)
	{
		if (isClosing)
			return;

		ServerManager.instance.sendGiveBoatToFriend(id, friendId);
		close();
	}

	public void close()
	{
		isClosing = true;
		GUIManager.instance.hideUIElement(gameObject.name,false,false);
	}
}
