/*
 * On click, sends methodToCall to target through SendMessage, passing paramToSend unless it is
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("GUI/ButtonMessageParam")]
public class ButtonMessageParam : MonoBehaviour {

    public GameObject target;
    public string methodToCall;
    public string paramToSend = string.Empty;

    void OnClick() {
        if (paramToSend != string.Empty) {
            target.SendMessage(methodToCall, paramToSend);
        } else {
            target.SendMessage(methodToCall);
        }
    }
}
