using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen shown between levels (GameManager.animLoading). Before a battle it presents
/// the opponent: his alliance's flag and name, his name and his level.
/// </summary>
public class AnimLoading : MonoBehaviour
{
	public Image defenderFanion;
	public Text defenderAlliance;
	public Text defenderName;
	public Text defenderLevel;
}
