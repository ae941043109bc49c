/*
 * Holds a slot button's lock and unit sprites, its id, and its assigned unit index, which starts
 * at -1.
 */
using UnityEngine;

public class DragOntoButton : MonoBehaviour {
	public UISprite lockSprite, unitSprite;
	public int btnId;
	public int curUnit = -1;
}
