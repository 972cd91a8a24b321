/*
 * Tells the island tutorial routine about a click, if one exists.
 */
using UnityEngine;

public class ClickableZone : MonoBehaviour
{

	private void action()
	{
		if (TutoIslandRoutine.instance != null)
		{
			TutoIslandRoutine.instance.clicked();
		}
	}
}
