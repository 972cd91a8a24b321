/*
 * On close, calls the method named by callback on target through SendMessage.
 */
using UnityEngine;

public class CloseCallback : MonoBehaviour
{
	public GameObject target;
	public string callback;

	public void onClose()
	{
		target.SendMessage(callback);
	}
}
