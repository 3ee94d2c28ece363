/*
 * Moves an Actor-based projectile along a heading on each physics step, optionally steering toward
 * a target. It is removed once its lifetime runs out or after a qualifying trigger hit. Removal
 * goes through DelayedDamage, which waits 0.1 s, detaches any death sound and particles so they
 * outlive the projectile, and subtracts life force. Update then destroys the object once life
 * force reaches 0. Spawners configure the projectile through the setters after creating it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Projectile : Actor
{
    [SerializeField]
    private float angularVelocity;

    private enum ProjectileType
    {
        NORMAL = 0,
        SEEKING,
    }

    [SerializeField]
    private ProjectileType mType;

    [SerializeField]
    private bool collides_with_tiles = false;

    protected Transform mTarget;
    private Vector2 mHeading = new Vector2(0, 0);
    private Vector2 mTargetHeading = new Vector2(0, 0);
    protected float angle_offset=0;
    protected float mLifeTime = 3.0f;

    protected override void Awake()
    {
        base.Awake();

        
        // One point of life force, so a single DelayedDamage call is enough to reach 0.
        mStats[StatType.LIFEFORCE] = 1;

        mRigidBody = GetComponent<Rigidbody2D>();

        if (mTarget != null)
        {
            mHeading = (mTarget.position - transform.position).normalized;
        }
        else
        {
            // With no target the heading is zero, and the projectile stays still until SetHeading
            // or seeking gives it a direction.
            mHeading = new Vector2(0, 0);
        }

        SetSpriteAngle();
    }

    protected override void Update()
    {
        base.Update();

        mLifeTime -= Time.deltaTime;

        // remove self after a while
        if (mLifeTime <= 0)
        {
            // The current life force is passed in so the delayed subtraction brings it to 0, and
            // the check below also catches values that go negative.
            StartCoroutine(DelayedDamage(mStats[StatType.LIFEFORCE]));
        }

        if (mStats[StatType.LIFEFORCE] <= 0)
            Destroy(gameObject);
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed is scaled by it. A
        // speed of 500 with a 0.02 s step gives 10 units per second along a unit heading.
        mRigidBody.velocity = mHeading * mStats[StatType.SPEED] * Time.deltaTime;

        SetSpriteAngle();

        if (mType == ProjectileType.SEEKING && mTarget != null)
        {
            // Within 0.5 units the previous target heading is kept, so the direction stays steady
            // at close range.
            if ((mTarget.position - transform.position).magnitude > 0.5)
            {
                mTargetHeading = (mTarget.position - transform.position).normalized;
            }

            // Lerp between unit vectors turns the heading gradually; a higher angularVelocity
            // gives tighter turns. The result is normalized, so turning keeps the speed.
            mHeading = Vector2.Lerp(mHeading, mTargetHeading, Time.deltaTime * angularVelocity).normalized;
        }
    }


    protected void SetSpriteAngle()
    {
        float angle = Mathf.Atan2(mHeading.y, mHeading.x) * Mathf.Rad2Deg + angle_offset;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        // Player-fired projectiles ignore the player, and no projectile reacts to colliders tagged
        // PlayerAttack.
        if(this.tag == "PlayerAttack" && other.tag == "Player"
            || other.tag == "PlayerAttack")
            return;

        // Enemies never trigger removal here. Projectiles that collide with tiles stop on
        // everything else, while the others also pass through CollideableTile objects.
        if (collides_with_tiles)
        {
            if (!other.CompareTag("Enemy"))
            {
                // Start a corouting that waits for .1 seconds until we delete the projectile
                StartCoroutine(DelayedDamage(mStats[StatType.LIFEFORCE]));
            }
        }
        else
        {
            if (!other.CompareTag("Enemy") && !other.CompareTag("CollideableTile"))
            {
                // Start a corouting that waits for .1 seconds until we delete the projectile
                StartCoroutine(DelayedDamage(mStats[StatType.LIFEFORCE]));
            }
        }
        
    }


    public void SetTarget(Transform t)
    {
        mTarget = t;
    }

    public void SetHeading(Vector2 h)
    {
        mTarget = null;
        mHeading = h;
    }

    public void SetSpeed(float s)
    {
        mStats[StatType.SPEED] = s;
    }

    public void SetAngularVelocity(float s)
    {
        angularVelocity = s;
    }

    public void SetAngleOffset(float val)
    {
        angle_offset = val;
    }

    public void SetDamage(float val)
    {
        mStats[StatType.DAMAGE] = val;
    }

    public void SetLifetime(float val)
    {
        mLifeTime = val;
    }

    private IEnumerator DelayedDamage(float amount)
    {
        yield return new WaitForSeconds(0.1f);
        
        // If there is a death sound, play it
        var death_sound = transform.Find("DeathSound");
        var particles = transform.Find("Particles");
        if (death_sound)
        {
            // Unparent the sound
            death_sound.parent = null;
            
            // Randomize the pitch of the sound effect, then play it
            var source = death_sound.GetComponent<AudioSource>();
            // Shifts the pitch by up to a quarter either way around its current value.
            source.pitch += UnityEngine.Random.Range(-0.25f, 0.25f);
            source.Play();

            // Destroy the death sound object after the audio has finished playing
            Destroy(death_sound.gameObject, source.clip.length);
        }

        // Same with particles
        if (particles != null)
        {
            particles.parent = null;
            particles.GetComponent<ParticleSystem>().Stop(false, ParticleSystemStopBehavior.StopEmitting);
            particles.GetComponent<ParticlesDestroyer>().destroy_particles();
            
        }
        
        mStats[StatType.LIFEFORCE] -= amount;
    }
}
