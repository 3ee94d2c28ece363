/*
 * Moves cur_vec from start_vec to end_vec over lerpTime seconds once StartLerping records the
 * start time. Each frame recomputes the position from elapsed time instead of stepping it.
 */
using UnityEngine;

public class LerpHelper: MonoBehaviour

{
    public bool shouldLerp = false;
    public float timeStarted;
    public float lerpTime; // time the lerp takes in total

    public Vector3 start_vec;
    public Vector3 end_vec;
    public Vector3 cur_vec;

    public void StartLerping()
    {
        timeStarted = Time.time;
        shouldLerp = true;
    }

    void Update()
    {


        if (shouldLerp)
        {
            cur_vec = Lerp(start_vec, end_vec, timeStarted, lerpTime);
            Debug.Log(cur_vec);
        }

        // The clamped fraction makes cur_vec equal end_vec exactly once time runs out, and that
        // equality ends lerping.
        if(cur_vec == end_vec)
        {
            shouldLerp = false;
        }
        
    }

    public static Vector3 Lerp(Vector3 start, Vector3 end, float timeStarted, float lerpTime = 1f)
    {
        float timeSinceStarted = Time.time - timeStarted;

        // Elapsed time over total time gives the fraction: with lerpTime 2 and 1 second elapsed it
        // is 0.5, the midpoint. Vector3.Lerp clamps it to 0..1, so later frames return end
        // exactly.
        float percentageComplete = timeSinceStarted / lerpTime;

        Vector3 result = Vector3.Lerp(start, end, percentageComplete);

        return result;
    }
}
