/*
 * Lets a tap sink this ship while bombarding is armed. The click spawns an explosion effect,
 * disarms, reports the ship to the opponent UI, and calls explode after delay seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BombardableComponent : MonoBehaviour, IPointerClickHandler {

	public GameObject defaultExplosionObject;
	public float delay;
	public bool bombardEnabled;

	public SelectOpponentUI selectOpponentUI;


	public void enableBombard()
	{
		bombardEnabled = true;
	}

	public void disableBombard()
	{
		bombardEnabled = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(bombardEnabled) {
			initExplosion();
			Invoke("explode", delay);
			// Disarmed at once, so each arming allows only one bombard.
			bombardEnabled = false;
			selectOpponentUI.bombardShip(GetComponent<ShipData>());
		}
	}

	public void initExplosion()
	{
		Instantiate(defaultExplosionObject, transform.position, Quaternion.identity);
	}

	public void explode()
	{
		// DontRequireReceiver stops SendMessage from logging an error when no component handles
		// the message.
		GetComponent<BoatUnit>().agentManager.SendMessage("sink", SendMessageOptions.DontRequireReceiver);
		SendMessage("hideLifeBar", SendMessageOptions.DontRequireReceiver);
	}
}
