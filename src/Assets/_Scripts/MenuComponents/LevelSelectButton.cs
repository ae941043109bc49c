/*
 * Drives a level button's display. It switches between the passed and unpassed backgrounds, sets a
 * number label, and shows a row of stars in which each slot shows either its win or its fail star.
 * SetStarRating only has an effect after ShowStars(true).
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour {
	public GameObject passedBck, unPassedBck;
	public UILabel enabledTxt;
	public Transform starsWin;
	public Transform starsFail;
	private bool showStars;

	public void SetStarRating(int rating){
		if(showStars){
			if(rating == 0){
				// The same index is used on both rows, so starsFail needs at least as many
				// children as starsWin.
				for(int i = 0; i < starsWin.transform.childCount; ++i){
					starsWin.GetChild(i).gameObject.SetActive(false);
					starsFail.GetChild(i).gameObject.SetActive(true);
				}
				starsWin.gameObject.SetActive(false);
				starsFail.gameObject.SetActive(true);
			} else{
				starsWin.gameObject.SetActive(true);
				starsFail.gameObject.SetActive(true);
				for(int i = 0; i < starsWin.transform.childCount; ++i){
					// For example, rating 2 with three star slots shows win stars 0 and 1 and fail
					// star 2.
					if(i+1 <= rating){
						starsWin.GetChild(i).gameObject.SetActive(true);
						starsFail.GetChild(i).gameObject.SetActive(false);
					} else {
						starsFail.GetChild(i).gameObject.SetActive(true);
						starsWin.GetChild(i).gameObject.SetActive(false);
					}
				}
			}
		}
	}

	public void ShowStars(bool show){
		starsWin.gameObject.SetActive(show);
		starsFail.gameObject.SetActive(show);
		// The flag is stored so that later SetStarRating calls are skipped while the stars are
		// hidden.
		showStars = show;
	}
	
	public void SetText(int val){ enabledTxt.text = val.ToString(); }
	public void ShowText(bool show){ enabledTxt.gameObject.SetActive(show); }
	public void SetPassed(bool passed) { passedBck.SetActive( passed ); unPassedBck.SetActive( !passed ); }
}
