/*
 * Drives the game through the Play harness and asserts on the objects it leaves behind. The first
 * test starts one run and checks several small components in turn, so each step inherits the state
 * the earlier steps left. The second test checks the title's LerpHelper and the order in which a
 * chain of AbilityLogic objects runs. Each step acts, waits a set time or polls with Within, then
 * asserts.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Host;
using TMPro;
using UnityEngine;
using Xunit;
using static PlayExtensions;

/// <summary>
/// The small components, in the scenes that carry them.
/// </summary>
public class ComponentTests
{
    [Fact]
    public void SmallComponentsOfTheDungeon()
    {
        Player p = Play.StartRun(1);
        Assert.Equal(1, Count("LevelLoader"));

        DoorLight light = Tree(LevelGenerator.Instance.mRoomList[0].transform).Select(t => t.GetComponent<DoorLight>()).First(l => l != null);
        p.transform.position = light.transform.position;
        Play.Wait(0.04f);
        // Unity's overloaded == makes a destroyed object compare equal to null while the C#
        // reference remains. This is how this test and the checks below detect destruction.
        Assert.True(light == null);

        Slime slime = Spawn<Slime>(Enemy("Slime"), new Vector3(5, 5, 0));
        Play.SetStat(slime, Actor.StatType.LIFEFORCE, 0f);
        Play.Wait(0.04f);
        GameObject particles = Engine.Roots.Single(g => g.name == "Particles");
        Assert.True(particles.GetComponent<ParticleSystem>().isPlaying);
        Play.Wait(2f);
        Assert.True(particles == null);

        Play.Press("Attack", 1, 0);
        // The effect may not appear on the first frame, so the count is polled rather than checked
        // after a fixed wait.
        Assert.True(Within(() => Count("Attack Effect(Clone)") == 1));
        GameObject effect = Engine.Roots.Single(g => g.name == "Attack Effect(Clone)");
        Play.Wait(0.22f);
        Assert.True(effect == null);
        Play.Release("Attack");

        GameObject orb_prefab = Play.Get<GameObject>(((GameObject)Resources.Load("Prefabs/Enemies/Stage_01/Bosses/Necromancer")).GetComponent<Necromancer>(), "necro_spawn_projectile");
        GameObject orb = Object.Instantiate(orb_prefab, new Vector3(-5, -5, 0), Quaternion.identity);
        // The spawn object is set before the destroy, so after one fixed step a Ghost appears
        // where the orb was.
        orb.GetComponent<SpawnOnDeath>().SetSpawnObject((GameObject)Resources.Load(Enemy("Ghost")));
        Object.Destroy(orb);
        Play.Wait(Engine.FIXED_STEP);
        Assert.Equal(new Vector3(-5, -5, 0), Engine.Roots.Single(g => g.name == "Ghost(Clone)").transform.position);

        PlayerSave save = PlayerSave.Instance;
        GameObject second = new GameObject("Second Save");
        second.AddComponent<PlayerSave>();
        Play.Wait(Engine.FIXED_STEP);
        Assert.Same(save, PlayerSave.Instance);
        // The duplicate PlayerSave component is removed, but its GameObject survives, and the
        // first instance stays the singleton.
        Assert.True(second != null && second.GetComponent<PlayerSave>() == null);

        Play.Press("Pause");
        Program.Click("Menus", "OpenControls");
        Program.Click("Dropdown Sample", "OnButtonClick");
        TextMeshProUGUI text = Play.Find("Selection").GetComponent<TextMeshProUGUI>();
        Assert.Equal("Error: Please make a selection", text.text);
        // Setting the dropdown's value to 1 turns the earlier error text into a listing of the
        // selected values.
        Program.Click("Dropdown With Placeholder", "set_value", "1");
        Program.Click("Dropdown Sample", "OnButtonClick");
        Assert.Equal("Selected values:\n0 - 1", text.text);
        Program.Click("Menus", "CloseControls");
        Play.Press("Pause");

        Play.Press("NextLoop");
        Play.Wait(1.1f);
        Assert.Same(p.transform, Play.Find("Main Camera").GetComponent<CinemachineVirtualCamera>().Follow);
        // After the next loop there is still exactly one LevelLoader, and the camera follows the
        // same player transform.
        Assert.Equal(1, Count("LevelLoader"));
        Play.NoErrors();
    }

    private static bool Within(System.Func<bool> condition)
    {
        // Waits one fixed step per failed check, for at most 100 steps. It returns a final check,
        // so a condition met after the last wait still counts.
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Play.Wait(Engine.FIXED_STEP);
        }
        return condition();
    }

    private class CountingLogic : AbilityLogic
    {
        public List<string> calls;

        public override void PerformAbility()
        {
            // The name is recorded before the base call, so each logic appears in calls ahead of
            // whatever the base runs from it.
            calls.Add(name);
            base.PerformAbility();
        }
    }

    [Fact]
    public void LerpHelperAndAbilityLogicChains()
    {
        Play.Boot();
        Program.Click("Title", "StartLerping");
        LerpHelper lerp = Play.Find("Title").GetComponent<LerpHelper>();
        Play.Wait(0.5f);
        // The last argument is the precision in decimal places, so y only has to round to 4.0 at
        // one decimal.
        Assert.Equal(4f, lerp.cur_vec.y, 1);
        Play.Wait(0.6f);
        Assert.Equal(lerp.end_vec, lerp.cur_vec);
        Assert.False(lerp.shouldLerp);

        List<string> calls = new List<string>();
        CountingLogic Logic(string name) => new GameObject(name).AddComponent<CountingLogic>();
        CountingLogic main = Logic("main"), before = Logic("before"), after = Logic("after"), after_before = Logic("after's before");
        foreach (CountingLogic l in new[] { main, before, after, after_before })
        {
            l.calls = calls;
        }
        main.preceding_logic = new AbilityLogic[] { before };
        main.post_logic = new AbilityLogic[] { after };
        after.preceding_logic = new AbilityLogic[] { after_before };
        main.PerformAbility();
        main.EndAbility();
        // The order is main, its preceding logic, then its post logic followed by that logic's own
        // preceding one.
        Assert.Equal(new[] { "main", "before", "after", "after's before" }, calls);
        Play.NoErrors();
    }
}
