/*
 * Spawns each enemy kind near a freshly started player and checks its behaviour: roaming, firing
 * projectiles, hurting the player and, for the Salamander, dying. Near starts a new run for every
 * enemy, so no state carries from one enemy's checks to the next. Within advances fixed steps and
 * stops at the first step where its condition holds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayExtensions;

/// <summary>
/// Each enemy's own behaviour, its projectiles hurting the player, and its death.
/// </summary>
public class EnemyTests
{
    /// <summary>
    /// Runs frames until the condition holds, for at most the given seconds.
    /// </summary>
    private static bool Within(float seconds, Func<bool> condition)
    {
        for (float t = 0; t < seconds; t += Engine.FIXED_STEP)
        {
            // One fixed step is taken before each check, so the condition is tested after every
            // step, up to the time limit.
            Play.Wait(Engine.FIXED_STEP);
            if (condition())
            {
                return true;
            }
        }
        return false;
    }

    private static T Near<T>(string name, float x) where T : Enemy
    {
        Player p = Play.StartRun(1);
        // With life drain off, any drop in the player's lifeforce comes from enemy hits.
        p.mLifeDrainActive = false;
        return Spawn<T>(Enemy(name), new Vector3(x, 0, 0));
    }

    private static float Life(Actor a) => Play.Stat(a, Actor.StatType.LIFEFORCE);

    [Fact]
    public void EachEnemyBehavesAndItsProjectilesHurtThePlayer()
    {
        // Far from any trigger, so each change of direction is a roll of its own.
        Slime slime = Near<Slime>("Slime", 500);
        Player p = Player.instance;
        bool east = false, north = false;
        // Each |= keeps a direction once it is seen, and the non-short-circuit & evaluates both
        // sides every step. So east and north may be seen on different steps.
        Assert.True(Within(40, () => (east |= Play.Get<Vector2>(slime, "mMovement").x > 0) & (north |= Play.Get<Vector2>(slime, "mMovement").y > 0)));
        float life = Life(p);
        slime.transform.position = p.transform.position;
        Play.Wait(0.04f);
        // A touch costs 5 lifeforce and leaves the player invincible. There is no further loss
        // after another 0.4 s, and the player is back to IDLE 0.2 s later.
        Assert.Equal(life - 5f, Life(p));
        Assert.Equal("INVINCIBLE", Play.Get<object>(p, "mState").ToString());
        Play.Wait(0.4f);
        Assert.Equal(life - 5f, Life(p));
        Play.Wait(0.2f);
        Assert.Equal("IDLE", Play.Get<object>(p, "mState").ToString());

        Beaver beaver = Near<Beaver>("Beaver", 8);
        p = Player.instance;
        life = Life(p);
        Assert.True(Within(10, () => Count("Beaver Projectile(Clone)") == 8));
        Assert.True(Vector2.Distance(beaver.transform.position, p.transform.position) < 8f);
        Assert.True(Within(2, () => Life(p) < life));
        Assert.Equal("INVINCIBLE", Play.Get<object>(p, "mState").ToString());

        Ghost ghost = Near<Ghost>("Ghost", 8);
        Assert.True(Within(10, () => Count("Ghost Projectile(Clone)") > 0));
        Assert.True(Vector2.Distance(ghost.transform.position, Player.instance.transform.position) < 8f);

        Mage mage = Near<Mage>("Mage", 8);
        Assert.True(Within(10, () => Count("Mage Projectile(Clone)") > 0));
        Projectile bolt = Engine.Roots.First(g => g.name == "Mage Projectile(Clone)").GetComponent<Projectile>();
        Assert.Same(Player.instance.transform, Play.Get<Transform>(bolt, "mTarget"));

        Salamander salamander = Near<Salamander>("Salamander", 10);
        p = Player.instance;
        life = Life(p);
        Assert.True(Within(10, () => Life(p) < life));

        Play.SetStat(salamander, Actor.StatType.LIFEFORCE, 0f);
        // The dying Salamander stays for 1.9 s with its collider disabled, and it is gone by 2.1
        // s.
        Play.Wait(1.9f);
        Assert.True(salamander != null);
        Assert.False(salamander.GetComponent<Collider2D>().enabled);
        Play.Wait(0.2f);
        Assert.True(salamander == null);
        Play.NoErrors();
    }
}
