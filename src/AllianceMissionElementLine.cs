/*
 * Only holds references for a mission title plus the bronze, silver and gold alliance names and
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceMissionElementLine : MonoBehaviour {

	public UILabel missionTitle;
	public UILabel bronzeAllianceName;
	public UITexture bronzeAllianceFlag;
	public UILabel silverAllianceName;
	public UITexture silverAllianceFlag;
	public UILabel goldAllianceName;
	public UITexture goldAllianceFlag;
}
