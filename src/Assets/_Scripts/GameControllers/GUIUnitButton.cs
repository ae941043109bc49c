using UnityEngine;

// A unit button of the battle GUI (also the done-painting button): set up by PlayerGUI.
public class GUIUnitButton : MonoBehaviour {
	public GameObject unitSprite;			// holds the UISprite of the unit
	public UILabel label;
	public UIButtonMessage buttonMsg;		// calls PlayerGUI.GUIUnitButton0..4
	public GameObject lockSprite;
	public GameObject unitSelectionCircle;
}
