/*
 * Enemy that wanders in random axis-aligned steps. Every 1–2 s Update picks a new direction along
 * one axis, and the chosen value may be zero, which leaves it idle. Any trigger contact reverses
 * its direction, and a particle system plays when death is prepared.
 */
using UnityEngine;

public class Slime : Enemy
{
    private float movement_timer = 0.0f;
    private ParticleSystem ps;
    protected override void Awake()
    {
        base.Awake();
        ps = gameObject.GetComponent<ParticleSystem>();
        anim = gameObject.GetComponent<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
    }

    protected override void Update()
    {
        base.Update();
        // While the timer is positive it only counts down. Once it reaches zero or below, a
        // direction is chosen and the timer is reset.
        if(movement_timer > 0)
        {
            movement_timer -= Time.deltaTime;
            return;
        }
        else
        {
            ChangeDirection();
            movement_timer = Random.Range(1.0f, 2.0f);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    private void ChangeDirection()
    {
        // Each axis is chosen with equal odds, so the other component is always zero.
        if(Random.Range(0.0f, 1.0f) > 0.5)
        {
            // The integer Random.Range(-1, 2) returns -1, 0 or 1, and a 0 leaves it idle.
            mMovement.x = Random.Range(-1, 2);
            mMovement.y = 0.0f;
            anim.SetFloat("WestEast", mMovement.x);
            anim.SetFloat("NorthSouth", mMovement.y);
        }
        else
        {
            mMovement.x = 0.0f;
            mMovement.y = Random.Range(-1, 2);
            anim.SetFloat("WestEast", mMovement.x);
            anim.SetFloat("NorthSouth", mMovement.y);

        }
        // The slime is idle only when the chosen axis rolled 0, for example x = 0 on the
        // horizontal branch.
        if(mMovement.x == 0 && mMovement.y == 0)
        {
            anim.SetBool("Idle", true);
        }
        else
        {
            anim.SetBool("Idle", false);
        }
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
        // Every trigger contact flips the direction, for example (1, 0) to (−1, 0). Only a
        // PlayerAttack contact also sets the Hit animation flag.
        mMovement = mMovement * -1;
        if(other.CompareTag("PlayerAttack"))
        {
            anim.SetBool("Hit", true);
        }
        anim.SetFloat("WestEast", mMovement.x);
        anim.SetFloat("NorthSouth", mMovement.y);
    }

    protected override void PrepareDeath()
    {
        base.PrepareDeath();
        // Plays the particle system once the base death preparation has run.
        ps.Play();
    }
}
