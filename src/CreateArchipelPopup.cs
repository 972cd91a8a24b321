/*
 * Popup that sends a new alliance name to the server.
 */
using UnityEngine;

public class CreateArchipelPopup : MonoBehaviour {

    public UILabel nameLabel;
    public UILabel callback;

    public bool isPrivate = true;

    public void OnSubmit()
    {

    }

    public void setPrivate(bool val)
    {
        isPrivate = val;
    }

    public void create()
    {
        // A length under 21 allows at most 20 characters. Longer names only show an error text and
        // nothing is sent; the first argument sent is empty.
        if (nameLabel.text.Length < 21){
            ServerManager.instance.sendChangePlayerAlliance(string.Empty,nameLabel.text);
        } else {
            callback.text = "Name too long, 20 chars max.";
        }
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name,false);
    }

    // Use this for initialization
    void Start () {

    }
    // Update is called once per frame
    void Update () {
    }
}
