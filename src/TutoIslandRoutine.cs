using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The routine of the island tutorial's steps: a step that waits for the player to do something
/// (a building completed, a research started, a popup opened) waits in waitForAction until
/// TutorialManager.validActionTuto reports it; the camera is taken to the points of the island the
/// steps show.
/// </summary>
public class TutoIslandRoutine : MonoBehaviour
{
	public enum ValidStepAction { GOLDMINECOMPLETED, SHIPYARDRESEARCHED, SHIPYARDCOMPLETED, HARBOUROPENED, SPELLTREEOPENNED }

	public static TutoIslandRoutine instance;

	// The island's points the camera is taken to, by index.
	public List<Transform> cameraPoints = new List<Transform>();

	// The player tapped one of the island's zones a step points at (ClickableZone).
	public bool zoneClicked;

	private bool waiting;
	private ValidStepAction waitedAction;
	private bool actionDone;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// After delay seconds, centres the camera on the point, then leaves it there for duration
	/// seconds before the coroutine ends.
	/// </summary>
	public IEnumerator moveCamera(int pointIndex, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		if (pointIndex >= 0 && pointIndex < cameraPoints.Count && cameraPoints[pointIndex] != null) {
			Events.instance.FireFocusCameraOnPointEvent(cameraPoints[pointIndex].position, true);
		}
		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Ends when the action is reported.
	/// </summary>
	public IEnumerator waitForAction(ValidStepAction action)
	{
		waiting = true;
		waitedAction = action;
		actionDone = false;
		while (!actionDone) {
			yield return null;
		}
		waiting = false;
	}

	public void clicked()
	{
		zoneClicked = true;
	}

	/// <summary>
	/// An action the tutorial may wait for has happened. Actions no step waits for are ignored.
	/// </summary>
	public void validAction(ValidStepAction action)
	{
		if (waiting && action == waitedAction) {
			actionDone = true;
		}
	}
}
