using UnityEngine;

// On each palette slot (with DragOntoButton): the slot is locked until its rule below is met or it is bought.
public class UnlockableElement : MonoBehaviour {
	public int unlockCost;
	public string description;
	public UISprite sprite;

	public void Setup()
	{
		DragOntoButton slot = GetComponent<DragOntoButton>();
		slot.lockSprite.gameObject.SetActive( !IsSlotUnlocked(slot.btnId) );
	}

	// sent by PaletteAndLoadOut.BuySelected
	void SetUnlocked()
	{
		PlayerPrefs.SetInt( "BattleBrushGUISlot_" + GetComponent<DragOntoButton>().btnId + "_Unlocked", 1 );
		Setup();
	}

	// the slot rules of PaletteAndLoadOut.IsPaletteFull
	static bool IsSlotUnlocked(int slot)
	{
		switch( slot )
		{
		case 0: return true;
		case 1: return PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level2Rating" ) != 0;
		case 2: return PlayerPrefs.GetInt( "BattleBrushCampaignWorld1Level3Rating" ) != 0;
		default: return PlayerPrefs.GetInt( "BattleBrushGUISlot_" + slot + "_Unlocked" ) == 1;
		}
	}
}
