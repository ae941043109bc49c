using UnityEngine;

// The paint sphere a unit becomes at the end of the field: after a wait it flies down its lane to the
// enemy player's base, takes damageToBase from that player's HP, leaves a splat and is gone.
public class SphereControl : MonoBehaviour {

    private float speed;
    private float launchTime;
    private int damage;
    private int enemyId;
    private GameObject splat;
    private PlayerDataManager dataManager;
    private float size;

    public void Setup(float travelSpeed, float waitTime, int damageToBase, int ownerId, GameObject splatObj, PlayerDataManager dataMan, float sphereSize) {
        speed = travelSpeed;
        launchTime = Time.time + waitTime;
        damage = damageToBase;
        enemyId = (ownerId == 0) ? 1 : 0;
        splat = splatObj;
        dataManager = dataMan;
        size = sphereSize;
    }

    void Update() {
        if (!dataManager || Time.time < launchTime)
            return;

        Vector3 basePos = dataManager.playerData[enemyId].baseCollider.transform.position;
        Vector3 toBase = new Vector3(transform.position.x, transform.position.y, basePos.z) - transform.position;
        float left = toBase.magnitude;
        float step = speed * Time.deltaTime;
        if (step < left) {
            transform.position += toBase * (step / left);
            return;
        }

        transform.position += toBase;
        dataManager.playerData[enemyId].currentHP -= damage;
        if (splat) {
            GameObject obj = Instantiate(splat, transform.position, Quaternion.identity) as GameObject;
            obj.transform.localScale = new Vector3(size, 1, size);
            obj.GetComponent<SplatControls>().SetColor(transform.GetChild(0).renderer.material.color);
        }
        dataManager = null;
        Destroy(gameObject);
    }
}
