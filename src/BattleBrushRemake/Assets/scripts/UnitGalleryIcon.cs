/*
 * Shows a gallery unit as locked or unlocked by toggling the lock, coin and cost widgets, and
 * saves that state to PlayerPrefs under a key built from unitID.
 */
using UnityEngine;

public class UnitGalleryIcon : MonoBehaviour {
	
	public UISprite unitSprite;
	public UISprite lockIcon;
	public UISprite costCoin;
	
	public GameObject unlockStarThresh;
	public UILabel unlockCost;
	public UIButton btn;
	public UISprite unitReadyIcon;
	public GameObject newSymbol;
	public UISprite grayScale;
	
	public int unitID;
	public Color unitColor;
	
	public Animation galleryBoxAnimation;
	
	void SetLocked()
	{
		lockIcon.gameObject.SetActive(true);
		costCoin.gameObject.SetActive(true);
		unlockCost.gameObject.SetActive(true);
		unitReadyIcon.gameObject.SetActive(false);
		// For unitID 3 this writes BattleBrushUnit3Unlocked = 0; the ready icon is hidden in both
		// states.
		PlayerPrefs.SetInt( "BattleBrushUnit" + unitID + "Unlocked", 0);
	}
	
	void SetUnlocked()
	{
		lockIcon.gameObject.SetActive(false);
		costCoin.gameObject.SetActive(false);
		unlockCost.gameObject.SetActive(false);
		unitReadyIcon.gameObject.SetActive(false);
		PlayerPrefs.SetInt( "BattleBrushUnit" + unitID + "Unlocked", 1);
	}
	
	
}
