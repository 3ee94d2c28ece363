/*
 * A player character whose spectral ability switches on a child object named "AOE" and whose
 * contact handlers change behavior while an effect named "Bash" is in effect_data. While Bash is
 * present, entering contact with an enemy deals spectral damage, knocks it back and adds one
 * resource, and the per-frame stay handling of the base class is skipped. Without Bash, every
 * contact event goes to the base Player handlers.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Flamma : Player
{
    protected override void Awake()
    {
        base.Awake();
        // Set once, after base.Awake has filled the stats, so a damage stat of 10 gives 15; later
        // changes to DAMAGE do not update this value.
        spectral_ability.mDamage = mStats[StatType.DAMAGE] * 1.5f;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void PerformDashAbility()
    {
        base.PerformDashAbility();
    }

    public override void EndDashAbility()
    {
        base.EndDashAbility();
    }

    protected override void PerformSpectral()
    {
        base.PerformSpectral();
        // Transform.Find searches only direct children by name, so a missing "AOE" child makes
        // this line throw.
        transform.Find("AOE").gameObject.SetActive(true);
    }

    public override void EndSpectral()
    {
        base.EndSpectral();
        transform.Find("AOE").gameObject.SetActive(false);
    }

    protected override void PerformZenith()
    {
        base.PerformZenith();
    }

    public override void EndZenith()
    {
        base.EndZenith();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // Matches the effect by effect_name, as the other handlers do; the applied effect is a
        // clone named "Bash(Clone)", so its name would never match.
        if (other.tag == "Enemy" && other.GetComponent<Enemy>() != null && effect_data.Find(x => x.effect_name == "Bash") != null)
        {
            // Each enter event grants exactly one resource, so an enemy touched by both the
            // trigger and the collider in one contact could count twice.
            other.GetComponent<Enemy>().ApplyDamage(spectral_ability.mDamage, null);
            // The enemy is pushed away from the player's position.
            other.gameObject.GetComponent<Enemy>().ApplyKnockback(mStats[StatType.KNOCKBACK_POWER],
                transform.position);
            // Increment Resource
            mStats[StatType.RESOURCE] += 1;
        }
        else
            base.OnTriggerEnter2D(other);
    }


    protected override void OnCollisionEnter2D(Collision2D other)
    {
        // This follows the same rule as the trigger handler: a tagged enemy with an Enemy
        // component takes spectral damage, is pushed away and adds one resource, and anything else
        // goes to the base handler.
        var effect = effect_data.Find(x => x.effect_name == "Bash");
        if (other.gameObject.tag == "Enemy" && other.gameObject.GetComponent<Enemy>() != null && effect != null)
        {
            other.gameObject.GetComponent<Enemy>().ApplyDamage(spectral_ability.mDamage, null);
            other.gameObject.GetComponent<Enemy>().ApplyKnockback(mStats[StatType.KNOCKBACK_POWER],
                transform.position);
            // Increment Resource
            mStats[StatType.RESOURCE] += 1;
        }
        else
            base.OnCollisionEnter2D(other);
    }

    protected override void OnTriggerStay2D(Collider2D other)
    {
        // While Bash is present, base stay handling is suppressed entirely rather than replaced.
        var effect = effect_data.Find(x => x.effect_name == "Bash");
        if (effect == null)
        {
            base.OnTriggerStay2D(other);
        }
    }

    protected override void OnCollisionStay2D(Collision2D other)
    {
        var effect = effect_data.Find(x => x.effect_name == "Bash");
        if (effect == null)
        {
            base.OnCollisionStay2D(other);
        }
    }
}
