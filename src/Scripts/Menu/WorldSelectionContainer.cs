using UnityEngine;

// One world's button on the world selection bar.
public class WorldSelectionContainer : MonoBehaviour {
	public int starUnlockThreshold;
	public GameObject lockedSprite;
	public UIButtonMessageArg buttonMsg;	// sends WorldSelected(world index) once unlocked
	public UILabel starCountTotalLabel;
}
