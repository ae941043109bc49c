using UnityEngine;

// One world's level select page.
public class WorldContainer : MonoBehaviour {
	public UILabel starCountTotalLabel;
	public int maxStarsInWorld;
	public GameObject levelSelectButtons;	// children carry LevelSelectButton and UIButtonMessageArg (arg = level number)
}
