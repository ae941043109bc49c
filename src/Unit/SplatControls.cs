using UnityEngine;

// The paint splat a unit leaves: coloured like the unit, it lies for a while, fades and is gone.
public class SplatControls : MonoBehaviour {

    public float lifeTime = 4f;         // seconds before it starts to fade
    public float fadeTime = 1f;

    private Color color = Color.white;
    private float startTime;

    public void SetColor(Color col) {
        color = col;
        Paint(col);
    }

    void Start() {
        startTime = Time.time;
    }

    void Update() {
        float t = (Time.time - startTime - lifeTime) / fadeTime;
        if (t < 0)
            return;
        if (t >= 1) {
            Destroy(gameObject);
            return;
        }
        Color faded = color;
        faded.a = color.a * (1 - t);
        Paint(faded);
    }

    private void Paint(Color col) {
        foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
            SpriteRenderer sprite = r as SpriteRenderer;
            if (sprite)
                sprite.color = col;
            else
                r.material.color = col;
        }
    }
}
