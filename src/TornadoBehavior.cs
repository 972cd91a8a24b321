using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A tornado of a campaign level: it goes round its waypoints at speed and hurts every boat, of
/// either side, within radius by DPS damage per second.
/// </summary>
public class TornadoBehavior : MonoBehaviour
{
	public float DPS;
	public float speed;
	public float radius = 30f;
	public List<Vector3> waypoints = new List<Vector3>();

	private int nextWaypoint;

	void Update()
	{
		if (waypoints.Count > 0) {
			Vector3 target = waypoints[nextWaypoint];
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			if (Vector3.Distance(transform.position, target) < 0.01f)
				nextWaypoint = (nextWaypoint + 1) % waypoints.Count;
		}

		int boats = (1 << LayerMask.NameToLayer(TeamLayerManager.getCombatBoatLayerOfTeam(TeamLayerManager.Hostility.Friendly)))
			| (1 << LayerMask.NameToLayer(TeamLayerManager.getCombatBoatLayerOfTeam(TeamLayerManager.Hostility.Enemy)));
		foreach (CombatComponent boat in Physics.OverlapSphere(transform.position, radius, boats).Select(c => c.GetComponent<CombatComponent>()).Where(c => c != null)) {
			boat.damage(DPS * Time.deltaTime);
		}
	}
}
