using UnityEngine;

/// <summary>
/// The alliance popup; callers open it on a tab (Mission, MissionRanking, Revenge...) through its
/// tab bar.
/// </summary>
public class AlliancePopup : MonoBehaviour
{
	public OngletsManager ongletsManager;
}
