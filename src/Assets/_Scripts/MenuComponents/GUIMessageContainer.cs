/*
 * Groups the title, body and cost labels and the purchase sprite of a message popup, so other code
 * can fill them in.
 */
using UnityEngine;

public class GUIMessageContainer : MonoBehaviour {	

	public UILabel messageBody, messageTitle, cost;
	public UISprite purchaseSprite;
}
