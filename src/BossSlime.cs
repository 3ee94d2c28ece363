/*
 * Boss that wanders in straight lines. Every 1 to 2 seconds Update picks a new horizontal or
 * vertical step, written into the inherited mMovement, and the animator's WestEast and NorthSouth
 * floats mirror it. Entering a trigger picks a new direction, and a collision reverses the current
 * one.
 */
using UnityEngine;
using static Actor;

public class BossSlime : Boss
{
    private float movement_timer = 0.0f;
    ParticleSystem ps = null;
    GameObject HealthBar = null;

    protected override void Awake()
    {
        base.Awake();
        // Integer Random.Range excludes 3, so the element is DEFAULT, AIR or EARTH.
        mType = (Element)Random.Range(0, 3);
        anim = gameObject.GetComponent<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
    }
    protected override void Update()
    {
        base.Update();

        // While the countdown runs, Update returns early, so directions change only when it runs
        // out.
        if (movement_timer > 0.0f)
        {
            movement_timer -= Time.deltaTime;
            return;
        }

        //Change Direction 
        ChangeDirection();
        movement_timer = Random.Range(1.0f, 2.0f);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

    }

    private void ChangeDirection()
    {
        if (Random.Range(0.0f, 1.0f) > 0.5f)
        {
            //Change Horizontal
            mMovement.x = Random.Range(-1, 2);
            mMovement.y = 0;
            anim.SetFloat("WestEast", mMovement.x);
            anim.SetFloat("NorthSouth", mMovement.y);
        }
        else
        {
            //Change Vertical
            mMovement.x = 0;
            mMovement.y = Random.Range(-1, 2);
            anim.SetFloat("WestEast", mMovement.x);
            anim.SetFloat("NorthSouth", mMovement.y);
        }

        if (mMovement.x == 0 && mMovement.y == 0)
        {
            anim.SetBool("Idle", true);
        }
        else
        {
            anim.SetBool("Idle", false);
        }

        // Each axis roll yields -1, 0 or 1. A zero recurses until a non-zero step comes up, two
        // chances in three per try, which also clears the Idle flag set above.
        if (mMovement.x == 0 && mMovement.y == 0)
        {
            ChangeDirection();
        }

    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
        ChangeDirection();

        if (other.CompareTag("PlayerAttack"))
        {
            anim.SetBool("Hit", true);
        }

        anim.SetFloat("WestEast", mMovement.x);
        anim.SetFloat("NorthSouth", mMovement.y);
    }

    protected void OnCollisionEnter2D(Collision2D other)
    {
        // Any solid contact flips the heading, e.g. (1, 0) becomes (-1, 0).
        mMovement *= -1;
        anim.SetFloat("WestEast", mMovement.x);
        anim.SetFloat("NorthSouth", mMovement.y);
    }
}
