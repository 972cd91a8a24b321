/*
 * Places a star widget over each enabled campaign level. Each widget lights as many stars as the
 * level's entry in the current template, and it follows the level on screen. The work waits one
 * frame after Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CampainStarsUI : MonoBehaviour {

	public GameObject stars;
	public LevelController levelControlleur;

	// Use this for initialization
	void Start () {

		StartCoroutine( LateStart () );
    }

    private IEnumerator LateStart()
    {
        // Resumes on the next frame, after the other Start calls of this frame.
        yield return 0;

        // Indexed in step with allLevels, so it needs at least as many entries as there are
        // levels.
        int[] template = CampainLevel.getActualTemplate() ;

        for (int i = 0; i < levelControlleur.allLevels.Count ; i++) {
            if ( levelControlleur.allLevels[i].GetComponent<Collider>().enabled ) //Display only avaiable levels
            {
                GameObject starsInst = Instantiate(stars, stars.transform.position, stars.transform.rotation) as GameObject;

                if (template [i] > 0 )
                {
                    // Star children are named "1", "2", and so on. The first template[i] of them
                    // are lit.
                    for (int j = 1; j <= template [i]; j++)
                    {
                        UISprite sprite = starsInst.transform.FindChild (j.ToString ()).GetComponent<UISprite>();
                        sprite.spriteName = "iconstaron";
                        sprite.color = Color.white;
                    }
                }

                // The copy goes under the template's parent at unit scale, and only then is made
                // visible.
                starsInst.transform.SetParent(this.stars.transform.parent);
                starsInst.transform.localScale = Vector3.one;

                starsInst.GetComponent<UIFollowTarget>().target = levelControlleur.allLevels[i].transform;

                starsInst.SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
