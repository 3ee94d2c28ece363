/*
 * Enemy AI that waits until the player is within aggro_range, then chases by pathfinding and
 * dashes at the player each time dash_timer runs out. chase_target counts the timer down each
 * frame and switches to DASHING. The dash coroutine aims mMovement at the player, pauses
 * pathfinding for 0.25 s, then returns to CHASING with a fresh 1–4 s timer. While the base state
 * is DYING, each frame resets the local state to IDLE and turns pathfinding off.
 */
using UnityEngine;

public class Salamander : Enemy
{
    private enum SalamanderState
    {
        IDLE,
        CHASING,
        DASHING,
    }
    private SalamanderState localState = SalamanderState.IDLE;
    private bool has_dashed = false;
    /// <summary>
    /// Starts at zero, so the first chasing frame moves straight to DASHING.
    /// </summary>
    private float dash_timer = 0.0f;
    [SerializeField] private float dash_speed;
    [SerializeField] private float aggro_range = 32f;


    private Transform target;
    private Vector2 dir;
    protected override void Awake()
    {
        base.Awake();
        anim = gameObject.GetComponentInChildren<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
        if(GameObject.FindGameObjectWithTag("Player") != null)
        {
             target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        }
        else
        {
            target = null;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        if(target != null)
        {
            // Points from the player to the salamander and sets the sprite flip below.
            dir = transform.position - target.position;
        }
        else
        {
            if(GameObject.FindGameObjectWithTag("Player") != null)
            {
                target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
            }
        }
        // The reset happens before the switch, but the IDLE case can still move to CHASING in the
        // same frame if the player is in range.
        if(mState == EnemyState.DYING)
        {
            localState = SalamanderState.IDLE;
            GetComponent<Pathfinding.AIPath>().enabled = false;
        }

        switch(localState)
        {
            case SalamanderState.IDLE:
                if(target != null)
                {
                    if(Vector2.Distance(transform.position, target.position) < aggro_range)
                    {
                        localState = SalamanderState.CHASING;
                    }
                }
                break;
            case SalamanderState.CHASING:
                // Clears the attack animation left on by a dash.
                anim.SetBool("IsAttacking", false);
                chase_target();
                break;
            case SalamanderState.DASHING:
                anim.SetBool("IsMoving", false);
                // has_dashed stays true for the whole dash, so only one dash coroutine runs at a
                // time.
                if(!has_dashed)
                {
                    StartCoroutine(dash());
                }
                break;
        }
        // The sprite is flipped when the salamander is left of the player or level with it on x.
        if(dir.x > 0.0f)
        {
            sr.flipX = false;
        }
        else
        {
            sr.flipX = true;
        }
    }

    private void chase_target()
    {
        anim.SetBool("IsMoving", true);
        // The timer counts down only while chasing, so time spent idle does not bring the next
        // dash closer.
        dash_timer -= Time.deltaTime;
        if(dash_timer <= 0.0f)
        {
            localState = SalamanderState.DASHING;
        }
        // Speed is scaled by the fixed step, as Movement's velocity is, so the chase speed does
        // not depend on frame time.
        GetComponent<Pathfinding.AIPath>().maxSpeed = mStats[StatType.SPEED] * Time.fixedDeltaTime;
        GetComponent<Pathfinding.AIDestinationSetter>().target = target;
    }

    private System.Collections.IEnumerator dash()
    {
        // The Attack sound plays at once with a pitch offset of up to ±0.15.
        Sound a = System.Array.Find(sounds, sound => sound.name == "Attack");
        if(a != null)
        {
            float pitch_shift = Random.Range(-0.15f, 0.15f);
            a.source.pitch = a.pitch + pitch_shift;
            a.source.Play();
        }

        anim.SetBool("IsAttacking", true);
        has_dashed = true;
        GetComponent<Pathfinding.AIPath>().enabled = false;
        // A unit vector from the salamander to the player, taken once at the start of the dash and
        // not updated while it lasts.
        mMovement = (target.transform.position - this.transform.position).normalized;
        yield return new WaitForSeconds(0.25f);
        localState = SalamanderState.CHASING;
        has_dashed = false;
        // The next dash comes 1–4 s into the following chase.
        dash_timer = Random.Range(1.0f, 4.0f);
        GetComponent<Pathfinding.AIPath>().enabled = true;
    }
}
