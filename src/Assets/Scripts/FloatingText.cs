using UnityEngine;

// A number that pops up over the field (paint spent, base damage), rises for a moment and is gone.
public class FloatingText : MonoBehaviour {

    public UILabel label;
    public float riseSpeed = 1f;        // units per second
    public float lifeTime = 1f;         // seconds from Fire to removal

    private float fireTime;
    private bool fired = false;

    public void SetText(string text) {
        label.text = text;
    }

    public void Fire() {
        fireTime = Time.time;
        fired = true;
    }

    void Update() {
        if (!fired)
            return;

        transform.Translate(Vector3.up * riseSpeed * Time.deltaTime, Space.World);
        if (Time.time - fireTime >= lifeTime) {
            fired = false;
            Destroy(gameObject);
        }
    }
}
