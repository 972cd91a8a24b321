using UnityEngine;

/// <summary>
/// The level frame of a boat in the NGUI menus: one decoration per level tier, and only the tier
/// the level has reached is shown (DecorationController46 is the uGUI menus' one).
/// </summary>
public class DecorationController : MonoBehaviour
{
	public GameObject[] decorations = new GameObject[0];
	// Lowest level of each decoration's tier, in rising order (same length as decorations).
	public int[] minLevels = new int[0];

	/// <summary>
	/// Shows the decoration of the highest tier whose minimum the level reaches; below the first
	/// tier none is shown. With tiers {1, 10, 20}, level 12 shows the second one.
	/// </summary>
	public void updateDecoration(int level)
	{
		int shown = -1;
		for (int i = 0; i < minLevels.Length && i < decorations.Length; i++) {
			if (level >= minLevels[i]) {
				shown = i;
			}
		}
		for (int i = 0; i < decorations.Length; i++) {
			if (decorations[i] != null) {
				decorations[i].SetActive(i == shown);
			}
		}
	}
}
