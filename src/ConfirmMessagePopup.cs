/*
 * Generic confirmation popup. Start copies the configured strings and the mood sprite into the UI.
 * confirm hides the popup first and then calls methodName on reciever through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmMessagePopup : MonoBehaviour {

    public Text confirmationTitleLabel;
    public Text confirmationMessageLabel;
    public Text confirmationQuestionLabel;
    public Image grandpaface;
    public Sprite grandpahappy;
    public Sprite grandpaunhappy;

    public GameObject reciever;
    public string confirmationTitle;
    public string confirmationMessage;
    public string confirmationQuestion;
    public bool grandpaenjoy;
    public string methodName = "confirm";

    /// <summary>
    /// When true, confirm calls closeAll instead of close.
    /// </summary>
    public bool closeAllOnConfirm = false;

    public void confirm()
    {
        if (closeAllOnConfirm)
        {
            closeAll();
        }
        else
        {
            close();
        }
        // DontRequireReceiver means a receiver without that method raises no error.
        reciever.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }

    public void Start()
    {
        confirmationTitleLabel.text = confirmationTitle;
        confirmationMessageLabel.text = confirmationMessage;
        confirmationQuestionLabel.text = confirmationQuestion;
        if(grandpaface!=null){
            // The face is optional; when set, grandpaenjoy picks the happy or unhappy sprite.
            grandpaface.sprite = (grandpaenjoy ? grandpahappy : grandpaunhappy);
        }
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name,false);
    }

    public void closeAll()
    {
        GUIManager.instance.hideUIElement(gameObject.name);
    }
}
