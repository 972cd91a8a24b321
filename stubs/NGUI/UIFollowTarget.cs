// Stand-in for NGUI's UIFollowTarget (NGUI is not here): it holds the 3D object its widget would
// follow on screen, and moves nothing.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}
