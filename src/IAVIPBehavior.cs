using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Escorted ship. Waypoints are taken from the front of the list, and arriving after the last one
/// runs the game-over check.
/// </summary>
public class IAVIPBehavior : AgentManagerIA {

	public List<Vector3> wayPoints;
	private Vector3 currentWaypoint;
	public bool arrivedToFinalDestination;
	public float minDistanceForValidation;

	// Use this for initialization
	new void  Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	new void Update () {
		if (battleStarted) {

			//If wayPoint is reached
			if ( Vector3.Distance(currentWaypoint, transform.position) < minDistanceForValidation ) {
				//If it's last wayPoints
				if (wayPoints.Count <= 0 && !arrivedToFinalDestination) {
					arrivedToFinalDestination = true;
						BattleBoatsManager.instance.gameMode.checkGameOver();
					//If next wayPoint
				} else {
					// Clearing the order lets hasNoOrder below pick the next waypoint.
					stopDestination();
				}					
			}

			//If no current destination
			if (hasNoOrder ()) {
				if (wayPoints.Count > 0) {
					//Set the first destination
					orderPosition(wayPoints[0]);
					currentWaypoint = wayPoints[0];
					// Removes the first equal entry, which is the one just taken.
					wayPoints.Remove(currentWaypoint);
				}
			}
		}
		base.Update ();
	}

	public override CombatComponent getAutoBoatTarget() {
		startRefresh ();

		//Always return null
		return null;
	}
}
