/*
 * Debug panel that sends the server method named in one label with another label's text as
 * parameter, on Return or a direct sendMethod call; for changePlayerArchipel the player's alliance
 * id is prefixed to the parameter.
 */
using UnityEngine;

public class testServerGUI : MonoBehaviour {
	public UILabel methodName;
	public UILabel param;
	
	public void Update()
	{
		if(Input.GetKeyDown(KeyCode.Return))
		{
			sendMethod();
		}
	}
	
	public void sendMethod()
	{
		Debug.Log("Testing message : " + methodName.text + " with param : " + param.text);
		switch(methodName.text)
		{
		case "changePlayerArchipel":
			param.text = Player.instance.userData.allianceId + "," + param.text;
			break;
		}
		
		ServerManager.instance.sendMethod(methodName.text, param.text);
	}
	
	private void close()
	{
		Destroy (gameObject);
	}
	
		private void exit()
	{
		Application.Quit ();
	}
	
	private void reconnect()
	{
		ServerManager.instance.reconnect ();
	}
	
}
