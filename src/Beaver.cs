/*
 * Enemy that runs an idle, chasing and attacking state machine each Update. Idle waits for a
 * Player-tagged target within aggro_range. Chasing hands that target to the pathfinding components
 * for a random spell, then rolls whether to attack. Attacking runs a coroutine that screams,
 * pauses pathing, fires a ring of eight projectiles and returns to chasing, while the sprite is
 * flipped toward the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using static Actor;

public class Beaver : Enemy
{
    private enum BeaverState { IDLE, CHASING, ATTACKING };
    private BeaverState localState = BeaverState.IDLE;

    /// <summary>
    /// True while Attack runs, so Update starts the coroutine only once per attack.
    /// </summary>
    private bool has_attacked = false; 

    [SerializeField]
    private float aggro_range = 32.0f;

    private float roll;

    private bool has_chased = false;

    private float chase_timer = 0.0f; 

    public GameObject BeaverProjectile = null;

    private Transform target;

    Vector2 dir; 

    protected override void Awake()
    {
        base.Awake();
        anim = gameObject.GetComponentInChildren<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
        
        // The player may not exist yet; Update keeps looking it up while target is null.
        if (GameObject.FindGameObjectWithTag("Player"))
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

    protected override void Update()
    {  
        base.Update();

        if (target != null)
        {
            dir = gameObject.transform.position - target.position;
        }
        else
        {
            if (GameObject.FindGameObjectWithTag("Player"))
            {
                target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
            }
        }


        if (mState == EnemyState.DYING)
        {
            GetComponent<Pathfinding.AIPath>().enabled = false;
        }

        switch(localState)
        {
            // Once a target comes within aggro_range the beaver never returns to IDLE.
            case BeaverState.IDLE:
                //if in range
                if (target != null &&  Vector2.Distance(transform.position, target.position) <  aggro_range)
                {
                    localState = BeaverState.CHASING; 
                }
                break; 
            case BeaverState.CHASING:
                // The first frame of each chase leg picks a duration between 2 and 4.5 seconds and
                // sets the path target.
                if (!has_chased)
                {
                    chase_timer = Random.Range(2.0f, 4.5f);
                    has_chased = true; 
                    chase_target(); 
                }
                chase_timer -= Time.deltaTime; 
                if (chase_timer <= 0.0f)
                {
                    // A roll above 0.35, about a 65% chance, starts an attack; otherwise clearing
                    // has_chased begins a new chase leg next frame.
                    roll = Random.Range(0.0f, 1.0f);

                    if (roll > 0.35f)
                    {
                        localState = BeaverState.ATTACKING;
                    }
                    else
                    {
                        localState = BeaverState.CHASING;
                    }
                    has_chased = false; 
                }
                break; 
            case BeaverState.ATTACKING:
                anim.SetBool("IsMoving", false);
                if (!has_attacked)
                {
                    StartCoroutine(Attack()); 
                }
                break; 
        }

        
        #region Animate and Rotation Logic
        // dir points from the target to the beaver, so the sprite is unflipped when the beaver is
        // right of the target.
        if (dir.x > 0.0f)
        {
            sr.flipX = false;
        }
        else if (dir.x <= 0.0f)
        {
            sr.flipX = true;
        }
        #endregion
    }

    /// <summary>
    /// Lasts about one second in all: the scream and a 0.5 s pause with pathing off, the burst,
    /// another 0.5 s, then back to chasing.
    /// </summary>
    IEnumerator Attack()
    {
        anim.SetTrigger("IsAttacking");
        Sound selectSound = System.Array.Find(sounds, sound => sound.name == "Scream");
        if (selectSound != null)
        {
            float rand2 = UnityEngine.Random.Range(-0.15f, 0.15f);
            // The offset is added to the configured pitch, not the current one, so repeated
            // screams stay within 0.15 of it.
            selectSound.source.pitch = selectSound.pitch + rand2;
            selectSound.source.Play();
        }

        has_attacked = true;
        GetComponent<Pathfinding.AIPath>().enabled = false; 
        yield return new WaitForSeconds(0.5f);

         SpawnProjectiles();

        yield return new WaitForSeconds(0.5f); 
       
        localState = BeaverState.CHASING;
        GetComponent<Pathfinding.AIPath>().enabled = true;
        has_attacked = false; 
    }

    void SpawnProjectiles()
    {
        for (int i = 0; i < 8; i++)
        {
            // Unparenting keeps the world scale inherited from the beaver, so the prefab's own
            // scale is set back afterwards.
            GameObject p = Instantiate(BeaverProjectile, gameObject.transform);

            p.transform.parent = null;

            p.transform.localScale = BeaverProjectile.transform.localScale;

            // Eight headings 45 degrees apart cover the circle: i = 2 gives 90 degrees, the unit
            // vector (0, 1).
            float angle = (45 * i) * Mathf.Deg2Rad;
            Vector2 temp = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));  
            temp = temp.normalized;

            p.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]);
            p.GetComponent<Projectile>().SetHeading(temp);
            p.GetComponent<Projectile>().SetAngleOffset(-45f);
            p.GetComponent<Projectile>().SetSpeed(Random.Range(400.0f, 750.0f));

            Sound selectSound = System.Array.Find(sounds, sound => sound.name == "Attack");
            if (selectSound != null)
            {
                float delay = Random.Range(0.0f, 0.25f);
                float rand2 = UnityEngine.Random.Range(-0.15f, 0.15f);
                // The Attack sound's source is replaced by one on each projectile, so every shot
                // plays from its own object after a random delay of up to 0.25 s.
                selectSound.source = p.AddComponent<AudioSource>();
                selectSound.source.clip = selectSound.clip;
                selectSound.source.volume = selectSound.volume;
                selectSound.source.pitch = selectSound.pitch + rand2;
                selectSound.source.loop = selectSound.loop;
                selectSound.source.PlayDelayed(delay);
            }
        }
    }

    void chase_target()
    {
        anim.SetBool("IsMoving", true);
        // Speed is multiplied by the fixed step, as Movement's velocity is, so the chase keeps
        // the walking pace whatever the framerate.
        GetComponent<AIPath>().maxSpeed = mStats[StatType.SPEED] * Time.fixedDeltaTime;
        GetComponent<AIDestinationSetter>().target = target;

    }
}
