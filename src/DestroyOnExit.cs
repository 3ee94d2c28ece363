/*
 * Destroys the animated object once the entered animator state's length in seconds has passed.
 */
using UnityEngine;

public class DestroyOnExit : StateMachineBehaviour
{

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,int layerIndex)
    {
        Destroy(animator.gameObject, stateInfo.length);
    }
}
