using UnityEngine;

// A shot that flies in an arc to its target and, on arrival, changes the target's health by dmg
// (negative hurts, positive heals, 0 only shows), and with an aoeRange also that of the units around.
public class SimpleProjectile : MonoBehaviour {

    private int damage;
    private float speed;
    private float lob;                  // height of the arc at its middle
    private float aoeRange;
    private Unit target;
    private Unit owner;
    private int ownerId;
    private Vector3 startPos;
    private Vector3 groundPos;          // where the shot is on the straight line, without the arc
    private Vector3 endPos;             // the target's last known position
    private bool flying = false;

    public void Setup(int dmg, Vector3 targetPos, float projectileSpeed, float projectileLob, Unit tar, Unit own, float aoe) {
        damage = dmg;
        endPos = targetPos;
        speed = projectileSpeed;
        lob = projectileLob;
        target = tar;
        owner = own;
        ownerId = own.GetOwnerId();
        aoeRange = aoe;
        startPos = transform.position;
        groundPos = startPos;
        flying = true;
    }

    void Update() {
        if (!flying)
            return;

        if (target)
            endPos = target.GetPosition();

        Vector3 toEnd = endPos - groundPos;
        float left = toEnd.magnitude;
        float step = speed * Time.deltaTime;
        if (step >= left) {
            Land();
            return;
        }

        groundPos += toEnd * (step / left);
        float done = Vector3.Distance(startPos, groundPos);
        float t = done / (done + left - step);
        Vector3 pos = groundPos + Vector3.up * (lob * 4f * t * (1f - t));
        transform.LookAt(pos);
        transform.position = pos;
    }

    private void Land() {
        flying = false;
        transform.position = endPos;

        if (target)
            Hit(target);

        // splash: the owner's enemies when hurting, its allies when healing
        if (aoeRange > 0 && damage != 0) {
            int team = (damage < 0) ? ((ownerId == 0) ? 1 : 0) : ownerId;
            foreach (GameObject obj in GameObject.FindGameObjectsWithTag(team.ToString())) {
                Unit unit = obj.GetComponent<Unit>();
                if (unit && unit != target && Vector3.Distance(unit.GetPosition(), endPos) <= aoeRange)
                    Hit(unit);
            }
        }

        Destroy(gameObject);
    }

    private void Hit(Unit unit) {
        unit.GetHealthController().ModifyHealth(damage);
        if (damage < 0 && owner)
            unit.NotifyAttack(owner);
    }
}
