// Stand-in for the Cinemachine package: the virtual camera and its confiner keep what the game sets;
// there is no camera to move.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
        public float m_Damping;
    }
}
