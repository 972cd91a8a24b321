using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object of the island with status bars over it (a lifeguard's buoy timer): its bars, the
/// StatusBarSlaves under it unless the scene lists them.
/// </summary>
public class StatusBarMaster : MonoBehaviour
{
	public List<StatusBarSlave> statusBarSlaveList = new List<StatusBarSlave>();

	void Awake()
	{
		if (statusBarSlaveList.Count == 0) {
			statusBarSlaveList.AddRange(GetComponentsInChildren<StatusBarSlave>(true));
		}
	}
}
