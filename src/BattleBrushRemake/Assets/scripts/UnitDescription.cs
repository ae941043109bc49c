/*
 * Groups the sprite and two labels that show a unit's description.
 */
using UnityEngine;

public class UnitDescription : MonoBehaviour {
	
	public UISprite unitSprite;
	public UILabel unitName;
	public UILabel unitDescription;
}
