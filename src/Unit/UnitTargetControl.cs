using UnityEngine;

// Finds the units a unit can act on. Units are tagged with their owner's id (the team). "Front" is the
// unit's z direction (the sign of transform.forward.z); x is across the field.
public class UnitTargetControl : MonoBehaviour {

    public enum UnitTargetRestriction
    {
        None,
        Hp_NotFull
    }

    public enum DirectionTargetRestriction
    {
        None,           // any direction, within the arc's range
        Front_Arc,      // in front, within the arc's range
        Front_Column    // in front, at most vertical ahead and horizontal to either side
    }

    private float arcRange;
    private float columnHorizontal;
    private float columnVertical;

    public void SetArc(float range)
    {
        arcRange = range;
    }

    public void SetColumn(float horizontal, float vertical)
    {
        columnHorizontal = horizontal;
        columnVertical = vertical;
    }

    // The nearest unit of the team (not this one) meeting both restrictions, or null.
    public Unit FindUnitTarget(int team, UnitTargetRestriction restriction, DirectionTargetRestriction direction)
    {
        Unit nearest = null;
        float nearestDist = 0;
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag(team.ToString()))
        {
            Unit unit = obj.GetComponent<Unit>();
            if (!unit || obj == gameObject)
                continue;

            Vector3 pos = unit.GetPosition();
            float dist = Vector3.Distance(pos, transform.position);
            if ((!nearest || dist < nearestDist) && MeetsDirectionalRequirements(pos, direction) && MeetsUnitRequirements(unit, restriction))
            {
                nearest = unit;
                nearestDist = dist;
            }
        }
        return nearest;
    }

    public bool MeetsDirectionalRequirements(Vector3 pos, DirectionTargetRestriction direction)
    {
        Vector3 me = transform.position;
        float ahead = (pos.z - me.z) * ((transform.forward.z < 0) ? -1 : 1);
        float across = Mathf.Abs(pos.x - me.x);
        float dist = Vector3.Distance(new Vector3(pos.x, 0, pos.z), new Vector3(me.x, 0, me.z));

        switch (direction)
        {
            case DirectionTargetRestriction.Front_Arc:
                return ahead > 0 && dist <= arcRange;
            case DirectionTargetRestriction.Front_Column:
                return ahead > 0 && ahead <= columnVertical && across <= columnHorizontal;
            default:
                return dist <= arcRange;
        }
    }

    // A unit that can be targeted (active) and, for Hp_NotFull, is hurt.
    public bool MeetsUnitRequirements(Unit unit, UnitTargetRestriction restriction)
    {
        if (!unit.IsActive())
            return false;
        if (restriction == UnitTargetRestriction.Hp_NotFull)
            return !unit.GetHealthController().IsFullHP();
        return true;
    }
}
