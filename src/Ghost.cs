/*
 * Ghost enemy that cycles through following the player with a side-to-side wobble of its graphics,
 * circling a fixed point, and firing short projectile bursts. Update first runs the base state
 * machine, then prunes destroyed projectiles and refreshes the vector to the player. It then
 * advances the ghost state, with timers and random rolls choosing each transition. Following sets
 * mMovement, which the base FixedUpdate turns into velocity, while circling writes the transform
 * position directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Ghost : Enemy
{
    private enum GhostState
    {
        IDLE,
        FOLLOWING,
        CIRCLING,
        ATTACKING
    }
    private GhostState localState;

    private Transform target;
    /// <summary>
    /// Vector from the player to the ghost; following moves along its negative.
    /// </summary>
    private Vector2 dir;
    /// <summary>
    /// Distance at which following switches to circling, and also the radius of the circle.
    /// </summary>
    private float radius = 5f;
    private float angularSpeed = 1f;
    /// <summary>
    /// Circling angle in radians, kept within [0, 2π] by the wrap below.
    /// </summary>
    private float angle;
    private float roll;

    private bool has_begun_following;
    private float following_timer;
    private float circling_timer;
    private Vector2 temp_pos;
    private Vector3 prev_pos;
    private bool pos_set;

    [SerializeField] protected GameObject GhostProjectile;
    private List<GameObject> projectiles = new List<GameObject>();
    private bool has_begun_attack;
    private int num_projectiles;

    [SerializeField] private float attack_timer;

    /// <summary>
    /// Wobble speed in radians per second and side offset in world units for the graphics child
    /// while following.
    /// </summary>
    private float frequency = 5f;
    private float magnitude = 1f;

    protected override void Awake()
    {
        base.Awake();
        anim = gameObject.GetComponentInChildren<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
        if (GameObject.FindGameObjectWithTag("Player") != null)
        {
            target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        }
        else
        {
            target = null;
        }

        // Replaces the base "GFX" lookup with the first child, which the wobble moves and the
        // damage flash uses.
        mGFX = gameObject.transform.GetChild(0);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Update()
    {
        base.Update();
        // Drops entries for projectiles that have been destroyed, since destroyed Unity objects
        // compare equal to null.
        projectiles = projectiles.Where(item => item != null).ToList();

        if (target != null)
        {
            dir = transform.position - target.position;
        }
        else
        {
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
            }
        }

        // While dying, the ghost state drops to IDLE, which the switch below moves on to FOLLOWING
        // in the same frame.
        if (mState == EnemyState.DYING)
        {
            localState = GhostState.IDLE;
        }



        switch (localState)
        {
            case GhostState.IDLE:

                localState = GhostState.FOLLOWING;    
                break;
            case GhostState.FOLLOWING:
                if (!has_begun_following)
                {
                    anim.SetBool("IsMoving", true);
                    has_begun_following = true;
                    following_timer = Random.Range(1f, 3f);
                }
                mMovement = -dir.normalized;

                Vector2 perp = Vector2.Perpendicular(mMovement);
                Vector3 newPosition = new Vector3(perp.x, perp.y, 0);

                // The root moves toward the player while the graphics swing along the heading's
                // perpendicular by sin(time·5)·1; e.g. at 0.314 s the offset is sin(1.57) ≈ 1 unit
                // to the side.
                mGFX.position = gameObject.transform.position + newPosition * Mathf.Sin(Time.time * frequency) * magnitude;

                // The timer check below runs in the same frame and can replace this switch to
                // circling.
                if (dir.magnitude <= radius)
                {
                    localState = GhostState.CIRCLING;
                }

                if (dir.x > 0f)
                {
                    sr.flipX = false;
                }
                else
                {
                    sr.flipX = true;
                }


                following_timer -= Time.deltaTime;

                // After 1–3 s of following, a roll above 0.5 starts another follow with a fresh
                // timer; otherwise the ghost attacks.
                if (following_timer <= 0f)
                {
                    roll = Random.Range(0f, 1f);
                    has_begun_following = false;

                    localState = (roll > 0.5f) ? GhostState.FOLLOWING : GhostState.ATTACKING;
                }

                break;
            case GhostState.CIRCLING:
                
                // On the first circling frame, the centre is frozen at the player's current
                // position, and a 3–7 s duration and a direction roll are chosen.
                if (!pos_set)
                {
                    temp_pos = target.transform.position;
                    circling_timer = Random.Range(3f, 7f);
                    roll = Random.Range(0f, 1f);
                    prev_pos = transform.position;
                    pos_set = true;

                }
                // Places the ghost directly on the circle; e.g. angle π/2 around (0,0) gives
                // (0,5), so it snaps onto the circle from wherever following ended.
                Vector3 newCirclingPos = new Vector2(temp_pos.x + Mathf.Cos(angle) * radius, temp_pos.y + Mathf.Sin(angle) * radius);

                transform.position = newCirclingPos;

                angle += (roll > 0.5f) ? Time.deltaTime * angularSpeed : -(Time.deltaTime * angularSpeed);

                // Angles within π/2 of zero lie on the right of the centre and face one way; the
                // left half faces the other.
                if (angle <= Mathf.PI / 2 || angle >= Mathf.PI * 1.5f)
                {
                    sr.flipX = false;
                }
                else
                {
                    sr.flipX = true;
                }


                // Wraps at both ends so that the facing test always sees an angle in [0, 2π].
                if (angle >= Mathf.PI * 2)
                {
                    angle = 0.0f;
                }
                else if (angle <= 0f)
                {
                    angle = Mathf.PI * 2;
                }


                circling_timer -= Time.deltaTime;

                // When circling ends, a roll above 0.3 (a 70% chance) attacks; otherwise the ghost
                // follows.
                if (circling_timer <= 0f)
                {
                    roll = Random.Range(0f, 1f);
                    pos_set = false;
                    localState = (roll > 0.3f) ? GhostState.ATTACKING : GhostState.FOLLOWING;
                }

                break;
            case GhostState.ATTACKING:

                // Setup runs once per attack: the trigger, the "Attack" sound with pitch varied by
                // up to 0.15, and a burst of 1–3 shots, since the int Range excludes its upper
                // bound.
                if (!has_begun_attack)
                {
                    anim.SetTrigger("IsAttacking");
                    // Play attack sound
                    Sound s = System.Array.Find(sounds, sound => sound.name == "Attack");
                    if (s != null)
                    {
                        float temp_pitch = UnityEngine.Random.Range(-0.15f, 0.15f);
                        s.source.pitch = s.pitch + temp_pitch;
                        s.source.Play();
                    }

                    has_begun_attack = true;

                    num_projectiles = Random.Range(1, 4);

                    StartCoroutine(SpawnProjectiles());

                }

                // The first attack uses the serialized timer value; each later one gets 1–2.5 s,
                // after which the ghost returns to following.
                attack_timer -= Time.deltaTime;

                if (attack_timer <= 0f)
                {
                   
                    attack_timer = Random.Range(1f, 2.5f);
                    has_begun_attack = false;
                    localState = GhostState.FOLLOWING;

                }

                break;
        }
    }

    /// <summary>
    /// Fires num_projectiles shots 0.15–0.25 s apart. Each shot spawns at the ghost and is
    /// unparented so it moves on its own, keeping the prefab's scale. Its x heading points toward
    /// the player's side, e.g. positive when the player is to the right (dir.x &lt; 0).
    /// </summary>
    private IEnumerator SpawnProjectiles()
    {
        for (int i = 0; i < num_projectiles; ++i)
        {

            GameObject tempProjectile = Instantiate(GhostProjectile, gameObject.transform);
            tempProjectile.transform.parent = null;
            tempProjectile.transform.localScale = GhostProjectile.transform.localScale;

            Vector2 temp_dir = default(Vector2);
            if (dir.x < 0)
            {
                temp_dir.x = Random.Range(0f, 1f);
            }
            else
            {
                temp_dir.x = Random.Range(-1f, 0f);
            }

            temp_dir.y = Random.Range(-1f, 1f);
            temp_dir = temp_dir.normalized;

            tempProjectile.GetComponent<Projectile>().SetHeading(temp_dir);
            tempProjectile.GetComponent<Projectile>().SetSpeed(Random.Range(280f, 320f));

            projectiles.Add(tempProjectile);

            yield return new WaitForSeconds(Random.Range(0.15f, 0.25f));

        }
    }
}
