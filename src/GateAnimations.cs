/*
 * Slides two gate images apart with a sound once a one-second delay has passed after the object
 * starts. close_gates slides them back toward the middle over one second.
 */
using UnityEngine;

public class GateAnimations : MonoBehaviour
{
    [SerializeField]
    private GameObject left_gate;

    [SerializeField]
    private GameObject right_gate;

    void Start ()
    {
        open_gates();
    }

    public void open_gates()
    {
        // The sound starts 0.2 s after the tweens, which themselves wait 1 s.
        AudioManager.instance.PlayDelay("GateOpen", 1.2f);
        LeanTween.moveLocal(left_gate, new Vector3(-1455f, -170f, 0f), 1f).setDelay(1f);
        LeanTween.moveLocal(right_gate, new Vector3(1455f, -170f, 0), 1f).setDelay(1f);
    }

    public void close_gates()
    {
        AudioManager.instance.Play("GateClose");
        LeanTween.moveLocal(left_gate, new Vector3(-490f, -170f, 0f), 1f);
        LeanTween.moveLocal(right_gate, new Vector3(490f, -170f, 0), 1f);
    }
}
