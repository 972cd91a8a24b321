/*
 * Holds the name, rank and score texts of a ranking row.
 */
using UnityEngine;
using UnityEngine.UI;


public class MissionClassementObj : MonoBehaviour{
		
		
	public Text name;
	public Text rank;
	public Text score;

}
