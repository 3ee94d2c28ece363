/*
 * Pickup actor that carries an element, an XP amount and a life-force amount, and drifts toward
 * the player every physics step. Its SPEED stat grows by the step time on each step, so the lerp
 * fraction rises and the orb closes in faster over time.
 */
using UnityEngine;

public class SoulOrb : Actor
{
    public Transform target;
    protected Element mElement;
    protected float XPAmount;
    protected override void Awake()
    {
        base.Awake();
        target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so SPEED grows by one step's
        // duration per call.
        mStats[StatType.SPEED] += Time.deltaTime;
        if(target)
        {
            // With SPEED at 2 and a 0.02 s step, the orb covers 4% of the remaining gap this step.
            transform.position = Vector2.Lerp(transform.position, target.position, mStats[StatType.SPEED] * Time.deltaTime);
        }
        // Looked up again every step; with no object tagged Player the orb waits in place.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        target = player ? player.transform : null;
    }

    public void SetElement(Element e)
    {
        mElement = e;
    }

    public Element GetElement()
    {
        return mElement;
    }

    public void SetXP(float amount)
    {
        XPAmount = amount;
    }

    public float GetXP()
    {
        return XPAmount;
    }

    public void SetLifeForce(float amount)
    {
        // Life force is kept in the stats table under LIFEFORCE, not in a field of its own.
        mStats[StatType.LIFEFORCE] = amount;
    }

    public float GetLifeForce()
    {
        return mStats[StatType.LIFEFORCE];
    }
}
