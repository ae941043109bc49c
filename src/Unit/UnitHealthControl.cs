/*
 * Tracks a unit's hit points, spawns damage, heal and death effects, and darkens or restores the
 * sprite color in steps as health crosses thresholds. Reset must run with a nonzero maxHealth
 * before any change counts, since only it sets active. ModifyHealth applies each change, then
 * CheckOutOfHP either ends the unit at zero or clamps to max and passes on to CheckModifyColor.
 */
using UnityEngine;

public class UnitHealthControl : MonoBehaviour {

    public GameObject damagedEffect;
    public GameObject healedEffect;
    public GameObject splat;

    public int curHealth = 0;        // The unit's current health
    public int maxHealth = 0;        // The unit's maximum health

    private bool active;
    private UnitStateManager stateManager;
    private MeshRenderer[] renderers;
    private SpriteRenderer sprite;
    private int prevHealth;
    private Color originalColor;
    private float splatSize;
    private Color curUnitColor;
    private Unit unit;
    /// <summary>
    /// Percent of max health per color step; Start turns it into a fraction, so 25 becomes 0.25.
    /// </summary>
    public float colorChangeInterval = 25;
    public float minHPPercentage = 0.35f;
    public bool colorizeHealth = true;
    /// <summary>
    /// Next health ratio that triggers a color step; Start sets it to 1 minus the step, e.g. 0.75,
    /// and each step moves it by one interval.
    /// </summary>
    private float modifyColorThresh = 0.75f; 

    public Color GetCurrentUnitColor()
    {
        return curUnitColor;
    }

    public void SetSplatSize(float size)
    {
        splatSize = size;
    }

    public int GetCurHealth()
    {
        return curHealth;
    }

    public int GetMaxHealth()
    {
        return maxHealth;
    }

    public bool GetActive()
    {
        return active;
    }

    public bool IsFullHP()
    {
        return curHealth == maxHealth;
    }

    /// <summary>
    /// Start overwrites this from the Unit's color, so a value set before Start does not last.
    /// </summary>
    public void SetColor(Color col)
    {
        originalColor = col;
    }
    public void SetSprite(SpriteRenderer sprt)
    {
        sprite = sprt;
    }
    void Start()
    {
        colorChangeInterval = colorChangeInterval * 0.01f;
        modifyColorThresh = 1 -colorChangeInterval;
        stateManager = GetComponent<UnitStateManager>();
        unit = GetComponent<Unit>();
        if (colorizeHealth)
            renderers = GetComponentsInChildren<MeshRenderer>();

        originalColor = gameObject.GetComponent<Unit>().unitColor;
        curUnitColor = originalColor;
    }

    public void SetMaxHealth(int hp)
    {
        maxHealth = hp;
    }

    /// <summary>
    /// Does nothing while maxHealth is 0, leaving the unit inactive so ModifyHealth ignores every
    /// change; prevHealth is synced so the first color check compares against full health.
    /// </summary>
    public void Reset()
    {
        if (maxHealth != 0)
        {
            curHealth = maxHealth;
            active = true;
            renderers = GetComponentsInChildren<MeshRenderer>();
            prevHealth = curHealth;
        }

    }

    public void ModifyHealth(int amnt)
    {
        if (active && amnt != 0)
        {
            // Negative amounts are damage, positive amounts healing; the damage effect is tinted
            // with the unit's current color.
            if (amnt < 0)
            {
                
                if (damagedEffect)
                {
                    GameObject dmg = Instantiate(damagedEffect, transform.position, transform.rotation) as GameObject;
                   
                    dmg.GetComponent<ColorEffect>().SetParticleColor(unit.unitColor);
                }
            }
            else
            {
                if (healedEffect)
                    Instantiate(healedEffect, transform.position, transform.rotation);
            }

            // prevHealth keeps the value before the change so CheckModifyColor can tell whether
            // health went down or up.
            prevHealth = curHealth;
            curHealth += amnt;

            CheckOutOfHP();
        }

    }

    private void CheckModifyColor()
    {
        if (colorizeHealth)
        {
       

            //CHANGE COLOR IF A THRESHOLD IS REACHED, NOT EVERY FRAME / UPDATE
            if (((float)curHealth / maxHealth) < (modifyColorThresh) && prevHealth > curHealth)
            {
                // One step per call: with max 100 and threshold 0.75, a hit to 70 gives 0.7 <
                // 0.75, so the threshold drops to 0.5 and each channel loses 0.25, floored at
                // minHPPercentage of the original color; a single hit from 100 to 20 still moves
                // only one step.
                modifyColorThresh -= colorChangeInterval;

                if (sprite)
                {
                    Color newCol = sprite.color;

                    newCol.r -= (1 * colorChangeInterval);
                    newCol.g -= (1 * colorChangeInterval);
                    newCol.b -= (1 * colorChangeInterval);

                    if (newCol.r < originalColor.r * minHPPercentage)
                        newCol.r = originalColor.r * minHPPercentage;

                    if (newCol.g < originalColor.g * minHPPercentage)
                        newCol.g = originalColor.g * minHPPercentage;
                    if (newCol.b < originalColor.b * minHPPercentage)
                        newCol.b = originalColor.b * minHPPercentage;

                    sprite.color = newCol;
                }

            }
            else if (((float)curHealth / maxHealth) > (modifyColorThresh) && prevHealth < curHealth)
            {
                // Healing raises the threshold one step once the ratio passes it and brightens the
                // sprite, never above the original color.
                modifyColorThresh += colorChangeInterval;

                if (sprite)
                {
                    Color newCol = sprite.color;
                    newCol.r += (1 * colorChangeInterval);
                    newCol.g += (1 * colorChangeInterval);
                    newCol.b += (1 * colorChangeInterval);

                    if (newCol.r > originalColor.r)
                        newCol.r = originalColor.r;

                    if (newCol.g > originalColor.g)
                        newCol.g = originalColor.g;
                    if (newCol.b > originalColor.b)
                        newCol.b = originalColor.b;

                    sprite.color = newCol;
                }
            }

            if (sprite)
                curUnitColor = sprite.color;
        }
    }

    public void CheckOutOfHP()
    {
        // At or below zero the unit is clamped to 0, deactivated so further changes are ignored,
        // and moved to the dying state.
        if (curHealth <= 0)
        {
            curHealth = 0;
            active = false;
            stateManager.SetState(UnitStateManager.UnitState.UnitDying);

            if (splat)
            {
       
                GameObject obj = Instantiate(splat, transform.position, transform.rotation) as GameObject;
                // The splat is scaled on x and z by splatSize, and its first child draws on the
                // GroundEffects sorting layer.
                obj.transform.localScale = new Vector3(splatSize, 1, splatSize);
                obj.transform.GetChild(0).renderer.sortingLayerName = "GroundEffects";
                obj.GetComponent<SplatControls>().SetColor(originalColor);
            }


        }
        else
        {
            if (curHealth > maxHealth)
                curHealth = maxHealth;

            CheckModifyColor();
        }

    }
}
