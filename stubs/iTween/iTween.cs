// Stand-in for iTween, the tween library (not here): a tween sets its end value at once and sends
// its oncomplete message, so nothing waits on an animation.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutBounce }

	// A punch returns to where it started: only the oncomplete message is sent.
	public static void PunchScale(GameObject target, Hashtable args) {
		Complete(target, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		if (args.ContainsKey("scale")) {
			target.transform.localScale = (Vector3)args["scale"];
		}
		Complete(target, args);
	}

	public static void Stop(GameObject target) {
	}

	public static void StopByName(GameObject target, string name) {
	}

	static void Complete(GameObject target, Hashtable args) {
		if (args.ContainsKey("oncomplete")) {
			var receiver = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
			receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}
