using UnityEngine;

// The wave counter (and the survival high score) shown during a level.
public class WaveTracker : MonoBehaviour {
    public UILabel text;
}
