/*
 * Lights the first `ranking` of three stars and shows the rest as off; ranking must be from 0 to
 * 3.
 */
using UnityEngine;

public class LevelStarController : MonoBehaviour {

	public Renderer[] starOff;
	public Renderer[] star;

	public void activeStars(int ranking){

		for (int i = 0; i < ranking; i++) {
			starOff[i].enabled = false;
			star[i].enabled = true;
		}

		for (int i = ranking; i < 3; i++) {
			starOff[i].enabled = true;
			star[i].enabled = false;
		}

	}
}
