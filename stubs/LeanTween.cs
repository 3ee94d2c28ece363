// Stand-in for the LeanTween package: moveLocal moves an object's localPosition linearly over scaled
// time after an optional delay, driven by an updater object made on first use.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    private static LeanTween updater;
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        if (updater == null)
        {
            tweens.Clear();
            GameObject g = new GameObject("~LeanTween");
            DontDestroyOnLoad(g);
            updater = g.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr(gameObject, to, time);
        tweens.Add(d);
        return d;
    }

    private void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.Advance(Time.deltaTime))
            {
                tweens.Remove(d);
            }
        }
    }
}

public class LTDescr
{
    private readonly GameObject target;
    private readonly Vector3 to;
    private readonly float time;
    private float delay;
    private float passed;
    private bool started;
    private Vector3 from;

    internal LTDescr(GameObject target, Vector3 to, float time)
    {
        this.target = target;
        this.to = to;
        this.time = time;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>
    /// True once the tween is over or its object is gone.
    /// </summary>
    internal bool Advance(float dt)
    {
        if (target == null)
        {
            return true;
        }
        if (delay > 0)
        {
            delay -= dt;
            return false;
        }
        if (!started)
        {
            started = true;
            from = target.transform.localPosition;
        }
        passed += dt;
        target.transform.localPosition = Vector3.Lerp(from, to, time > 0 ? passed / time : 1f);
        return passed >= time;
    }
}
