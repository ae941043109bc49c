using UnityEngine;

// The brush cursor that follows the finger while painting.
public class BrushControl : MonoBehaviour {
    public bool invert;                         // player 1 paints from the other side: directions are mirrored
    public Vector3 position;
    public Vector2 direction;
    public bool moving;
    public bool hidden = true;
    public bool paintHidden;
    public Color color = Color.white;

    public void SetColor(Color col) { color = col; }
    public void HidePaint(bool hide) { paintHidden = hide; }
    public void SetDirection(Vector2 dir) { direction = invert ? -dir : dir; }
    public void ResetDirection() { direction = Vector2.zero; }
    public void SetMoving(bool move) { moving = move; }
    public void SetPosition(Vector3 pos) { position = pos; }
    public void Hide(bool hide) { hidden = hide; }
}
