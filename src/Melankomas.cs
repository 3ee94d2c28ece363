/*
 * A player character whose dash teleports the body seven units along mDashDir and holds SPEED at
 * zero until EndDashAbility restores it. Spectral switches on an "AOE" child and sets its damage
 * from the current damage stat, and zenith grants invulnerability until it ends. AttackHeld
 * replaces the base held-attack loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Melankomas : Player
{
    private float cached_speed;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Each frame the attack stays held, this reads the aim and shows the hitbox. While
    /// mAttackLength is positive, it pins mAttackSpeedTimer to the ATTACK_SPEED stat. Once the
    /// length reaches zero, the hitbox is hidden and hasHitThisAttack is cleared. When the speed
    /// timer then reaches zero, the length is refilled and the cycle repeats. This loop decrements
    /// neither timer.
    /// </summary>
    protected override IEnumerator AttackHeld()
    {
        while (mAttackHeld)
        {
            mAttackDir = attack.ReadValue<Vector2>();
            mAttackHitbox.GetComponentInChildren<SpriteRenderer>().enabled = true;
            mAttackHitbox.GetComponentInChildren<Collider2D>().enabled = true;
            // The hitbox was just enabled above, so on a frame where the length is spent it ends
            // the frame hidden.
            if (mAttackLength <= 0)
            {
                mAttackHitbox.GetComponentInChildren<SpriteRenderer>().enabled = false;
                mAttackHitbox.GetComponentInChildren<Collider2D>().enabled = false;
                hasHitThisAttack = false;
            }
            else
                mAttackSpeedTimer = mStats[StatType.ATTACK_SPEED];

            if (mAttackSpeedTimer <= 0)
            {
                mAttackLength = mAttackLengthReset;
            }

            yield return null;
        }
    }

    protected override void PerformDashAbility()
    {
        base.PerformDashAbility();
        var dashForce = mDashDir * 7.0f;
        // EndDashAbility restores whatever is cached here, so dash starts and ends must pair one
        // to one.
        cached_speed = mStats[StatType.SPEED];
        mStats[StatType.SPEED] = 0.0f;
        // The transform is moved directly instead of by force, so a dash direction of (1,0) places
        // the player 7 units to the right at once.
        mRigidBody.transform.position += new Vector3(dashForce.x, dashForce.y, 0);
    }

    public override void EndDashAbility()
    {
        base.EndDashAbility();
        mStats[StatType.SPEED] = cached_speed;
    }

    protected override void PerformSpectral()
    {
        base.PerformSpectral();
        transform.Find("AOE").gameObject.SetActive(true);
        // Damage is read at each activation, so a damage stat of 10 gives the AOE 15.
        transform.Find("AOE").GetComponent<Actor>().SetDamage(mStats[StatType.DAMAGE]*1.5f);
    }

    public override void EndSpectral()
    {
        base.EndSpectral();
        transform.Find("AOE").gameObject.SetActive(false);
    }

    protected override void PerformZenith()
    {
        base.PerformZenith();
        invulnerable = true;
    }

    public override void EndZenith()
    {
        base.EndZenith();
        invulnerable = false;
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
        base.OnTriggerEnter2D(other);
    }


    protected override void OnCollisionEnter2D(Collision2D other)
    {
        base.OnCollisionEnter2D(other);
    }

    protected override void OnTriggerStay2D(Collider2D other)
    {
        base.OnTriggerStay2D(other);
    }

    protected override void OnCollisionStay2D(Collision2D other)
    {
        base.OnCollisionStay2D(other);
    }
}
