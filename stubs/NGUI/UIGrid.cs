// Stand-in for NGUI's UIGrid (NGUI is not here): Reposition lays nothing out; it counts the calls,
// and repositionNow asks for one at the next Update.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
	public int repositioned;

	public void Reposition() {
		repositioned++;
	}

	void Update() {
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}
}
