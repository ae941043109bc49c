using UnityEngine;

// The message dialogue shown by PlayerGUI.DisplayMessage; its continue button (a UIButtonMessage)
// calls PlayerGUI.DisableMessageBox.
public class GUIMessageBox : MonoBehaviour {
	public UILabel messageLabel;
	public GameObject continueButton;

	public void SetMessage( string message ) { messageLabel.text = message; }
	public void ShowContinueButton( bool show ) { continueButton.SetActive( show ); }
}
