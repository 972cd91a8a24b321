/*
 * Shows campaign progress at start. maxCampainLevel / 10 cocoballs appear (37 gives 3), at most
 * five. Light particles show at grades 2 to 4, and heavy particles with the optional pacontan
 * object from grade 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class CocoballsDisplayer : MonoBehaviour {

	public List<GameObject> cocoballs;
	public GameObject particleLight;
	public GameObject particleHeavy;
	public GameObject pacontan;

	void Start () {

		int currentGrade = Player.instance.userData.maxCampainLevel / 10;
	
		if(currentGrade > 0 )
		{
			for (int i = 0; i < Mathf.Clamp(currentGrade,0,5); i++) {
				cocoballs[i].SetActive(true);

			}
		}


		if(currentGrade > 1 && currentGrade < 5)
			particleLight.SetActive(true);
		
		if(currentGrade >= 5)
		{
			particleHeavy.SetActive(true);
			if(pacontan != null) pacontan.SetActive(true);
		}


	}

	void Update () {
	
	}
}
