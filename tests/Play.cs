/*
 * Harness used by the test classes to boot the host, seed Unity's random generator, send clicks
 * and input actions through the host, advance simulated time and read private fields by
 * reflection. The test classes share static engine state, such as the log, the error count and
 * singletons like Player.instance. For that reason the assembly attribute turns off parallel test
 * runs.
 */
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: boot, clicks, device input and frames.
/// </summary>
public static class Play
{
    public static void Boot(int seed = 1)
    {
        Program.Boot(null);
        // Seeding right after boot makes later random draws repeat for a given seed.
        UnityEngine.Random.InitState(seed);
    }

    /// <summary>
    /// Menu, character selection (index steps forward) and the dungeon with its first level built.
    /// </summary>
    public static Player StartRun(int character = 0, int seed = 1)
    {
        Boot(seed);
        Program.Click("Main Menu", "next_scene");
        // The 1.1 s wait covers the menu's scene-change delay. The 3.5 s wait after selection
        // gives the dungeon time to build its first level.
        Wait(1.1f);
        for (int i = 0; i < character; i++)
        {
            Program.Click("Character Selection", "increment_index");
        }
        Program.Click("Character Selection", "next_scene");
        Wait(3.5f);
        return Player.instance;
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void Press(string action, float x, float y) => InputAction.Press(action, new Vector2(x, y));

    public static void Press(string action) => InputAction.Press(action, 1f);

    public static void Release(string action) => InputAction.Release(action);

    public static T Get<T>(object target, string field)
    {
        // Walks the base types with DeclaredOnly because GetField on a derived type does not
        // return a private field declared on a base class. The match from the most derived type
        // wins.
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        // Thrown when no type in the chain declares a field of that name.
        throw new System.MissingFieldException(field);
    }

    /// <summary>
    /// Reads the stat from the actor's private mStats dictionary; a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    public static float Stat(Actor actor, Actor.StatType type) => Get<System.Collections.Generic.Dictionary<Actor.StatType, float>>(actor, "mStats")[type];

    public static void SetStat(Actor actor, Actor.StatType type, float value) => Get<System.Collections.Generic.Dictionary<Actor.StatType, float>>(actor, "mStats")[type] = value;

    public static GameObject Find(string name) => GameObject.Find(name);

    public static void NoErrors()
    {
        // The failure message lists every logged error line.
        Assert.True(Engine.error_count == 0, string.Join("\n", Engine.log.Where(l => l.StartsWith("[error]"))));
    }
}

public static class PlayExtensions
{
    public static T Spawn<T>(string path, Vector3 at) where T : Component
    {
        return Object.Instantiate((GameObject)Resources.Load(path), at, Quaternion.identity).GetComponent<T>();
    }

    public static string Enemy(string name) => "Prefabs/Enemies/Stage_01/Objects/" + name;

    /// <summary>
    /// Matches root objects by exact name, so instantiated prefabs must be counted with their
    /// "(Clone)" suffix.
    /// </summary>
    public static int Count(string name) => Engine.Roots.Count(g => g.name == name);

    /// <summary>
    /// The object and everything under it, inactive ones too.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Transform> Tree(Transform t)
    {
        // Depth-first with each parent before its children. Enumerating a Transform yields its
        // children whether or not they are active.
        yield return t;
        foreach (Transform child in t)
        {
            foreach (Transform x in Tree(child))
            {
                yield return x;
            }
        }
    }
}
