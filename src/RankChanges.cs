/*
 * Shows a signed, shortened rank change with a matching up, down or equal arrow, or hides all of
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankChanges : MonoBehaviour {

	public Image upArrow;
	public Image downArrow;
	public Image equalArrow;
	public Text variation;

	public void updateScore(int score , bool equalDisplayed = true){
		if (score != 0) {
			// The sign is added here because only the absolute value is shortened: -1500 is
			// shortened as 1500 and prefixed with "-".
			variation.text = ((score>0)?"+":"-") + PriceShortener.shortenPrice (Mathf.Abs (score) , true);
			variation.color = (score > 0) ? upArrow.color : downArrow.color;
		}else{
			variation.text = string.Empty;
		}
		upArrow.enabled = score>0;
		downArrow.enabled = score<0;
		// At zero the equal arrow shows only when equalDisplayed is true.
		equalArrow.enabled = score==0 && equalDisplayed;
	}

	public void hide(){
		upArrow.enabled = false;
		downArrow.enabled = false;
		equalArrow.enabled = false;
		variation.text = string.Empty;
	}
}
