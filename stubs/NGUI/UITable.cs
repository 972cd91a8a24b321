// Stand-in for NGUI's UITable (NGUI is not here): Reposition lays nothing out; it counts the calls.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int repositioned;

	public void Reposition() {
		repositioned++;
	}
}
