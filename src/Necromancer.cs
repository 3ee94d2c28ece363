/*
 * Boss AI that waits until the player is within aggro_range, then alternates between pathfinding
 * toward the player for a random time and attacking. Update runs a three-state machine. In
 * ATTACKING it starts the Attack coroutine, which pauses pathfinding, launches either a projectile
 * volley or a spawn volley as a separate coroutine, and returns to CHASING after attack_time. The
 * has_chased and has_attacked flags make each state's setup run once per entry rather than every
 * frame. The player's transform is found by tag, and the lookup is retried every frame while it is
 * missing.
 */
using UnityEngine;

public class Necromancer : Boss
{
    private enum NecroState
    {
        IDLE,
        CHASING,
        ATTACKING,
    }
    private NecroState localState = NecroState.IDLE;
    /// <summary>
    /// Shared by every random decision: whether the chase ends in an attack, which attack runs, and
    /// which projectile type is used.
    /// </summary>
    private float roll = 0.0f;
    private bool has_chased = false;
    private float chase_timer = 0.0f;
    private bool has_attacked = false;

    /// <summary>
    /// Compared against the 2D distance to the player while IDLE.
    /// </summary>
    [SerializeField] private float aggro_range = 32f;
    /// <summary>
    /// Sets both how long one attack lasts and the base of the delay between shots in a volley.
    /// </summary>
    private float attack_time = 2.5f;

    public GameObject necro_projectile_one;
    public GameObject necro_projectile_two;
    public GameObject necro_spawn_projectile;

    /// <summary>
    /// SpawnAttack gives each of its projectiles one of these at random, to be created when that
    /// projectile is destroyed.
    /// </summary>
    public GameObject[] necro_spawnables;

    private Transform target;
    /// <summary>
    /// Points from the player to the boss, so a positive x means the boss is to the player's right.
    /// </summary>
    private Vector2 dir;
    protected override void Awake()
    {
        base.Awake();
        // Expects the first child to hold the graphics and the Animator.
        mGFX = transform.GetChild(0);
        anim = transform.GetChild(0).GetComponent<Animator>();
        mRigidBody = gameObject.GetComponent<Rigidbody2D>();
        // No object tagged Player may exist yet at Awake, so target is left null and Update
        // retries.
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
            // dir is recalculated only while a target exists. Otherwise it keeps its last value,
            // which is zero before any target is found.
            dir = transform.position - target.position;
        }
        else
        {
            if(GameObject.FindGameObjectWithTag("Player") != null)
            {
                target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
            }
        }
        switch(localState)
        {
            case NecroState.IDLE:
                if(target != null)
                {
                    // Vector2.Distance drops the z components, so only the planar distance counts.
                    if(Vector2.Distance(transform.position, target.position) < aggro_range)
                    {
                        localState = NecroState.CHASING;
                    }
                }
                break;
            case NecroState.CHASING:
                // Runs once per entry into CHASING: it picks a chase length of 0.5–2.5 s and
                // points pathfinding at the player.
                if(!has_chased)
                {
                    chase_timer = Random.Range(0.5f, 2.5f);
                    has_chased = true;
                    chase_target();
                }
                chase_timer -= Time.deltaTime;
                if(chase_timer <= 0.0f)
                {
                    // A roll above 0.35 leads to an attack, so about 65% of chases end in one. A
                    // roll of 0.2, for example, goes back to IDLE, which can start another chase
                    // on the very next frame if the player is still in range.
                    roll = Random.Range(0.0f, 1.0f);
                    localState = roll > 0.35 ? NecroState.ATTACKING : NecroState.IDLE;
                    has_chased = false;
                }
                break;
            case NecroState.ATTACKING:
                // has_attacked stays true while Attack runs, so this branch does not start a
                // second coroutine on later frames.
                anim.SetBool("IsMoving", false);
                if(!has_attacked)
                {
                    StartCoroutine(Attack());
                }
                break;
        }
        // The sprite is flipped when the boss is left of the player, and also when dir.x is
        // exactly zero.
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
        // Sets the pathfinder's speed from the SPEED stat and hands it the player's transform as
        // its destination target.
        anim.SetBool("IsMoving", true);
        // Unlike the Salamander, speed here is not scaled by the fixed step.
        GetComponent<Pathfinding.AIPath>().maxSpeed = mStats[StatType.SPEED];
        GetComponent<Pathfinding.AIDestinationSetter>().target = target;
    }

    private System.Collections.IEnumerator Attack()
    {
        // The Attack sound gets a pitch offset of up to ±0.15 and starts 0.4 s late.
        anim.SetTrigger("IsAttacking");

        Sound a = System.Array.Find(sounds, sound => sound.name == "Attack");
        if(a != null)
        {
            float pitch_shift = Random.Range(-0.15f, 0.15f);
            a.source.pitch = a.pitch + pitch_shift;
            a.source.PlayDelayed(0.4f);
        }

        // The flag is set before the first yield, so the ATTACKING branch cannot start Attack
        // again in the same frames.
        has_attacked = true;
        GetComponent<Pathfinding.AIPath>().enabled = false;
        roll = Random.Range(0.0f, 1.0f); // keeping this as a chance to spawn a regular enemy
        // A roll above 0.2 fires projectiles (about 80%); otherwise enemy-spawning projectiles are
        // thrown.
        if(roll > 0.2f)
        {
            StartCoroutine(ProjectileAttack());
        }
        else
        {
            StartCoroutine(SpawnAttack());
        }

        // The volley coroutine runs on its own and is not awaited. After attack_time, the boss
        // resumes chasing rather than going idle, and pathfinding is re-enabled.
        yield return new WaitForSeconds(attack_time);
        localState = NecroState.CHASING;
        GetComponent<Pathfinding.AIPath>().enabled = true;
        has_attacked = false;

        yield return null;
    }

    private System.Collections.IEnumerator ProjectileAttack()
    {
        // Shots begin 0.5 s after the attack starts.
        yield return new WaitForSeconds(0.5f);
        roll = Random.Range(0.0f, 1.0f);
        // The integer Range gives 4, 5 or 6 projectiles.
        int num_proj = Random.Range(4, 7);
        // Above 0.5 the volley is homing shots aimed at the player; otherwise it is straight
        // shots.
        if(roll > 0.5f)
        {
            for(int i = 0; i < num_proj; ++i)
            {
                // The projectile is spawned under the boss to take its position, then detached so
                // it does not follow the boss. Detaching keeps the world scale, which includes the
                // boss's scale, so the prefab's local scale is restored.
                GameObject proj = Instantiate(necro_projectile_one, transform);
                proj.transform.parent = null;
                proj.transform.localScale = necro_projectile_one.transform.localScale;

                // The homing shot gets the player as target, a random turn rate of 1.5–3, an angle
                // offset of 180, a speed of 300–600, the boss's DAMAGE stat and a lifetime of 3–7
                // s.
                proj.GetComponent<Projectile>().SetTarget(target);
                proj.GetComponent<Projectile>().SetAngularVelocity(Random.Range(1.5f, 3.0f));
                proj.GetComponent<Projectile>().SetAngleOffset(180.0f);
                proj.GetComponent<Projectile>().SetSpeed(Random.Range(300f, 600f));
                proj.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]);
                proj.GetComponent<Projectile>().SetLifetime(Random.Range(3f, 7f));
                // The Sound entry's source is replaced with a new AudioSource on this projectile,
                // so each shot plays its own copy and the shared entry then points at the newest
                // projectile.
                Sound homing_proj_sound = System.Array.Find(sounds, sound => sound.name == "Homing");
                if(homing_proj_sound != null)
                {

                    float sound_start_delay = Random.Range(0.0f, 0.25f);
                    float pitch_shift = Random.Range(-0.15f, 0.15f);
                    homing_proj_sound.source = proj.AddComponent<AudioSource>();
                    homing_proj_sound.source.clip = homing_proj_sound.clip;

                    homing_proj_sound.source.volume = homing_proj_sound.volume;
                    homing_proj_sound.source.pitch = homing_proj_sound.pitch + pitch_shift;
                    homing_proj_sound.source.loop = homing_proj_sound.loop;

                    homing_proj_sound.source.PlayDelayed(sound_start_delay);
                }
                // With 4 projectiles the wait is 2.5 − 0.25 = 2.25 s. With 6 it is about 2.33 s.
                yield return new WaitForSeconds(attack_time - (1.0f/ num_proj));
            }
        }
        else
        {
            for(int i = 0; i < num_proj; ++i)
            {
                GameObject proj = Instantiate(necro_projectile_two, transform);
                proj.transform.parent = null;
                proj.transform.localScale = necro_projectile_two.transform.localScale;
                Vector2 proj_dir = new Vector2();
                // dir.x < 0 means the boss is left of the player, so x is drawn from 0–1 toward
                // the player's side. For the opposite case it is drawn from −1–0.
                if(dir.x < 0.0f)
                {
                    proj_dir.x = Random.Range(0.0f, 1.0f);
                }
                else
                {
                    proj_dir.x = Random.Range(-1.0f, 0.0f);
                }
                // Limiting y to ±0.8 before normalizing fans the shots out sideways. For example,
                // (0.5, 0.5) becomes about (0.707, 0.707).
                proj_dir.y = Random.Range(-0.8f, 0.8f);
                proj_dir = proj_dir.normalized;
                proj.GetComponent<Projectile>().SetHeading(proj_dir);
                proj.GetComponent<Projectile>().SetSpeed(Random.Range(300f, 600f));
                proj.GetComponent<Projectile>().SetDamage(mStats[StatType.DAMAGE]);
                Sound proj_sound = System.Array.Find(sounds, sound => sound.name == "Normal");
                if(proj_sound != null)
                {

                    float sound_start_delay = Random.Range(0.0f, 0.25f);
                    float pitch_shift = Random.Range(-0.15f, 0.15f);
                    proj_sound.source = proj.AddComponent<AudioSource>();
                    proj_sound.source.clip = proj_sound.clip;

                    proj_sound.source.volume = proj_sound.volume;
                    proj_sound.source.pitch = proj_sound.pitch + pitch_shift;
                    proj_sound.source.loop = proj_sound.loop;

                    proj_sound.source.PlayDelayed(sound_start_delay);
                }
                yield return new WaitForSeconds(attack_time - (1.0f/ num_proj));
            }
        }
        yield return null;
    }

    private System.Collections.IEnumerator SpawnAttack()
    {
        yield return new WaitForSeconds(0.5f);
        // The integer Range gives 1 or 2 spawn projectiles.
        int num_proj = Random.Range(1, 3);
        for(int i = 0; i < num_proj; ++i)
        {

            GameObject proj = Instantiate(necro_spawn_projectile, transform);
            proj.transform.parent = null;
            proj.transform.localScale = necro_spawn_projectile.transform.localScale;
            Vector2 proj_dir = new Vector2();
            // The heading is any direction inside the unit square, normalized to unit length.
            proj_dir.x = Random.Range(-1.0f, 1.0f);
            proj_dir.y = Random.Range(-1.0f, 1.0f);
            proj_dir = proj_dir.normalized;
            proj.GetComponent<Projectile>().SetHeading(proj_dir);
            proj.GetComponent<Projectile>().SetSpeed(Random.Range(300f, 600f));
            // The short 0.5–2 s lifetime ends the projectile soon, so it releases its spawn near
            // the boss.
            proj.GetComponent<Projectile>().SetLifetime(Random.Range(0.5f, 2f));
            Sound spawn_proj_sound = System.Array.Find(sounds, sound => sound.name == "Spawning");
            if(spawn_proj_sound != null)
            {

                float sound_start_delay = Random.Range(0.0f, 0.25f);
                float pitch_shift = Random.Range(-0.15f, 0.15f);
                spawn_proj_sound.source = proj.AddComponent<AudioSource>();
                spawn_proj_sound.source.clip = spawn_proj_sound.clip;

                spawn_proj_sound.source.volume = spawn_proj_sound.volume;
                spawn_proj_sound.source.pitch = spawn_proj_sound.pitch + pitch_shift;
                spawn_proj_sound.source.loop = spawn_proj_sound.loop;

                spawn_proj_sound.source.PlayDelayed(sound_start_delay);
            }
            // SpawnOnDeath creates the chosen object where the projectile is destroyed.
            proj.GetComponent<SpawnOnDeath>().SetSpawnObject(necro_spawnables[Random.Range(0, necro_spawnables.Length)]);
            // One projectile waits 1.5 s; two wait 2.0 s each.
            yield return new WaitForSeconds(attack_time - (1.0f/ num_proj));
        }
    }

    
}
