/*
 * Copies this entry's text, lowercased, into the player name field and confirms it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameSelector : MonoBehaviour
{
    public Text nameText;
    public playerNameGUI playerGUI;

    public void clickOnName()
    {
        this.playerGUI.playerName.text = this.nameText.text.ToLower();
        this.playerGUI.confirm();
    }
    
}
