using UnityEngine;

public class SimpleChat : MonoBehaviour {

    string stringToEdit = string.Empty;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Sends even an empty field, then clears it.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ServerManager.instance.SendChat(stringToEdit);
            stringToEdit = string.Empty;
        }
	}

    void OnGUI()
    {
        // Input is capped at 40 characters.
        stringToEdit = GUI.TextField(new Rect(90, 10, 200, 25), stringToEdit, 40);
    }
}
