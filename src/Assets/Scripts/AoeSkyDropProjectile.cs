using UnityEngine;

// A shot that falls from where it was made onto a point and changes by dmg the health of the owner's
// enemies it lands on: those whose body (half their size) comes within aoeRange of the landing point.
public class AoeSkyDropProjectile : MonoBehaviour {

    private int damage;
    private float speed;
    private float aoeRange;
    private Unit owner;
    private int enemyId;
    private Vector3 endPos;
    private bool falling = false;

    public void Setup(int dmg, Vector3 targetPos, float projectileSpeed, Unit own, float aoe) {
        damage = dmg;
        endPos = targetPos;
        speed = projectileSpeed;
        owner = own;
        enemyId = (own.GetOwnerId() == 0) ? 1 : 0;
        aoeRange = aoe;
        falling = true;
    }

    void Update() {
        if (!falling)
            return;

        Vector3 toEnd = endPos - transform.position;
        float left = toEnd.magnitude;
        float step = speed * Time.deltaTime;
        if (step < left) {
            transform.position += toEnd * (step / left);
            return;
        }

        falling = false;
        transform.position = endPos;
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag(enemyId.ToString())) {
            Unit unit = obj.GetComponent<Unit>();
            if (unit && Vector3.Distance(unit.GetPosition(), endPos) <= aoeRange + unit.stats.size * 0.5f) {
                unit.GetHealthController().ModifyHealth(damage);
                if (damage < 0 && owner)
                    unit.NotifyAttack(owner);
            }
        }
        Destroy(gameObject);
    }
}
