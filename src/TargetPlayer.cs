using UnityEngine;
using Cinemachine;

public class TargetPlayer : MonoBehaviour
{
    private void Awake()
    {
        // Sets the follow target of this object's Cinemachine virtual camera to the object tagged
        // Player when it wakes.
        gameObject.GetComponent<CinemachineVirtualCamera>().Follow = GameObject.FindGameObjectWithTag("Player").transform;
    }
}
