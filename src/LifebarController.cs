/*
 * Drives a life bar with a trailing damage bar. A drop larger than minDamageForDamageBar leaves
 * the damage bar at the old value; after timeBetweenDecrease it shrinks at speedDecrease per
 * second until it reaches the life bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifebarController : MonoBehaviour {

	public Slider lifebar;
	public Slider damageBar;

	public float minDamageForDamageBar;
	public float timeBetweenDecrease;
	public float speedDecrease;

	private bool isHighDamaged = false;
	private float timeStartDamaged;

	void Update(){

		if(isHighDamaged && Time.time > timeStartDamaged + timeBetweenDecrease){
			damageBar.value -= speedDecrease * Time.deltaTime;
			if(damageBar.value <= lifebar.value){
				isHighDamaged = false;
				damageBar.value = lifebar.value;
			}
		}
	}

	public void updateLifeBar(float value, bool hideHighDamageBar = false){

		// E.g. a drop from 1.0 to 0.6 with a minimum of 0.2 starts the trail, unless
		// hideHighDamageBar is set.
		if(lifebar.value - value > minDamageForDamageBar && !hideHighDamageBar){
			isHighDamaged = true;
			timeStartDamaged = Time.time;
		}
		else if(!isHighDamaged){
			damageBar.value = value;
		}
		lifebar.value = value;

	}
}
