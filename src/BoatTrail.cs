/*
 * Drops wave effects behind a followed object. Every timeVague seconds it takes a VagueMover from
 * a pool and initialises it at the followed object's position, and it destroys itself once the
 * followed object is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoatTrail : MonoBehaviour {

	private FollowAsChild follow;
	private NavMeshAgent agent;
	public bool isMoving;

	public GameObject vagueToInst;
	public List<VagueMover> poolObject;
	public float timeVague;
	private float timeStart;
	public float decalStart;
	public bool stopInst;

	void Start()
	{
		// The first wave comes decalStart seconds later than a normal period would.
		timeStart = Time.time + decalStart;
		follow = GetComponent<FollowAsChild>();
		transform.position = follow.followed.transform.position;
		agent = follow.followed.GetComponent<NavMeshAgent>();
	}

	void Update () {
		if(follow.followed != null)
		{
			if(Time.time > timeStart + timeVague && !stopInst) {
				timeStart = Time.time;
				if(agent != null && agent.enabled) {
					// With an active NavMeshAgent, the wave is marked still when the speed is
					// below 1; otherwise the isMoving field decides.
					takeMover().init(agent.transform.position, agent.transform.rotation, agent.velocity.magnitude < 1f);
				}
				else if(follow.followed != null) {
					takeMover().init(follow.followed.transform.position, follow.followed.transform.rotation, !isMoving);
				}
			}
		}
		else {
			Destroy(gameObject);
		}
	}

	public VagueMover takeMover()
	{
		// Reuses a mover whose texture is disabled, but only searches when the pool holds more
		// than one entry, so the first two calls always instantiate.
		VagueMover vm = poolObject.Count > 1 ? poolObject.Find(delegate(VagueMover c) { return c != null && !c.texture.enabled; }) : null;
        if (vm == null)
        {
            GameObject instantiate = Instantiate(vagueToInst, vagueToInst.transform.position, vagueToInst.transform.rotation) as GameObject;
            instantiate.transform.SetParent(transform);
            instantiate.SetActive(true);
            vm = instantiate.GetComponent<VagueMover>();
            poolObject.Add(vm);
        }
        return vm;
	}
}
