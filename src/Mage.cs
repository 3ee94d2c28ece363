/*
 * Mage enemy that either warps near the player or walks toward them, then attacks with projectiles
 * aimed at the player. Update runs the base state machine, prunes destroyed projectiles and
 * refreshes the vector to the player. It then advances the mage state and flips the sprite to face
 * the player. Walking sets mMovement for the base FixedUpdate, warping writes the transform
 * directly, and trigger callbacks force a warp on touching a collideable tile or leaving a room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Mage : Enemy
{
    private enum MageState
    {
        IDLE,
        WARPING,
        WALKING,
        ATTACKING
    }
    private MageState localState;

    [SerializeField] protected GameObject MageProjectile;
    protected List<GameObject> proj_list = new List<GameObject>();
    private float roll;
    private bool has_begun_attack;
    private int num_projectiles;
    /// <summary>
    /// Cap on live projectiles, rolled to 4–7 in Awake, which replaces any serialized value.
    /// </summary>
    [SerializeField] private int max_projectiles;

    private Transform target;
    private Vector2 dir;
    /// <summary>
    /// Walking stops to attack within this distance; every attacking frame rerolls it to 7–15.
    /// </summary>
    private float radius = 7f;
    /// <summary>
    /// The first attack lasts 3 s, later ones 1–2.5 s, and 0.5–2 s after leaving a room.
    /// </summary>
    private float attack_timer = 3f;
    /// <summary>
    /// Walking time left before a forced warp, reset to 5 s whenever the walk ends.
    /// </summary>
    private float movement_timeout = 5f;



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

        max_projectiles = Random.Range(4, 8);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Update()
    {
        base.Update();
        proj_list = proj_list.Where(item => item != null).ToList();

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

        switch (localState)
        {
            // IDLE is only the starting state: an even roll picks warping or walking, and no
            // transition returns here.
            case MageState.IDLE:
                roll = Random.Range(0f, 1f);
                localState = (roll > 0.5f) ? MageState.WARPING : MageState.WALKING;

                break;
            case MageState.WARPING:
                // The warp lands up to 7 units from the player on each axis, so up to about 9.9
                // units away diagonally. Half the time the mage attacks from there; otherwise it
                // walks.
                if (mState != Enemy.EnemyState.DYING)
                {
                    anim.SetBool("IsMoving", false);
                    float newXPos = target.position.x + Random.Range(-7f, 7f);
                    float newYPos = target.position.y + Random.Range(-7f, 7f);
                    transform.position = new Vector3(newXPos, newYPos, 0f);

                    roll = Random.Range(0f, 1f);
                    localState = (roll > 0.5f) ? MageState.ATTACKING : MageState.WALKING;
                }
                break;
            case MageState.WALKING:
                anim.SetBool("IsMoving", true);
                // Walks straight toward the player, since dir points from the player to the mage.
                mMovement = -dir.normalized;

                if (dir.magnitude <= radius)
                {
                    mMovement = new Vector2(0f, 0f);
                    movement_timeout = 5f;
                    localState = MageState.ATTACKING;
                }

                // A walk lasting over 5 s turns into a warp, and the timeout resets, as it does
                // when a walk reaches attack range.
                movement_timeout -= Time.deltaTime;

                if (movement_timeout <= 0f)
                {
                    movement_timeout = 5f;
                    localState = MageState.WARPING;
                }
                break;
            case MageState.ATTACKING:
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

                    // The cap is checked only when a burst starts; e.g. 7 live shots against a cap
                    // of 7 still allow a burst of up to 3, giving 10.
                    if (proj_list.Count <= max_projectiles)
                    {
                        StartCoroutine(SpawnProjectile());
                    }

                }
                // Radius and roll are rerolled every attacking frame, so the values in force when
                // the timer expires pick the next walking range and whether the mage warps or
                // walks.
                radius = Random.Range(7f, 15f);
                roll = Random.Range(0f, 1f);
                attack_timer -= Time.deltaTime;

                if (attack_timer <= 0f)
                {

                    attack_timer = Random.Range(1f, 2.5f);
                    has_begun_attack = false;

                    localState = (roll > 0.5f) ? MageState.WARPING : MageState.WALKING;

                }

                break;
        }

        // Faces the player: dir.x > 0 means the player is to the left.
        if (dir.x > 0f)
        {
            sr.flipX = false;
        }
        else
        {
            sr.flipX = true;
        }
    }

    /// <summary>
    /// This runs every physics step while overlapping. Forwarding to the base handler repeats the
    /// damage and knockback of any overlapping player attack, and a collideable tile forces a warp.
    /// </summary>
    protected void OnTriggerStay2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);

        if (other.CompareTag("CollideableTile"))
        {
            localState = MageState.WARPING;
        }
    }

    protected void OnTriggerExit2D(Collider2D other)
    {
        // Leaving a Room trigger cancels the current attack, sets a shorter 0.5–2 s timer and
        // warps back near the player.
        if (other.CompareTag("Room"))
        {
            attack_timer = Random.Range(0.5f, 2f);
            has_begun_attack = false;

            localState = MageState.WARPING;
        }
    }

    /// <summary>
    /// Fires the burst with shots 0.15–0.25 s apart. Each shot spawns at the mage, is unparented
    /// and gets the player as target and the mage's DAMAGE stat. It also gets speed 280–320,
    /// angular velocity 0.8–1.2, a 90° angle offset and a coin-flip sprite mirror.
    /// </summary>
    private IEnumerator SpawnProjectile()
    {
        for (int i = 0; i < num_projectiles; ++i)
        {
           
            GameObject tempProjectile = Instantiate(MageProjectile, gameObject.transform);
            tempProjectile.transform.localScale = new Vector3(1f, 1f, 1f);
            tempProjectile.transform.parent = null;
            tempProjectile.GetComponent<Projectile>().SetTarget(target);
            tempProjectile.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]);
            tempProjectile.GetComponent<Projectile>().SetSpeed(Random.Range(280f, 320f));
            tempProjectile.GetComponent<Projectile>().SetAngularVelocity(Random.Range(0.8f, 1.2f));
            tempProjectile.GetComponent<Projectile>().SetAngleOffset(90f);

            if (Random.Range(0f, 1f) >= 0.5f)
            {
                tempProjectile.GetComponent<SpriteRenderer>().flipX = true;
            }
            proj_list.Add(tempProjectile);

            yield return new WaitForSeconds(Random.Range(0.15f, 0.25f));

        }
    }
}
