// Stand-in for the A* Pathfinding Project (namespace Pathfinding): no graph is built; AIPath walks
// straight toward its AIDestinationSetter's target at maxSpeed units per second while enabled.
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    private void Awake()
    {
        active = this;
    }

    /// <summary>
    /// Nothing to scan: the mover below needs no graph.
    /// </summary>
    public void Scan()
    {
    }
}

namespace Pathfinding
{
    public class ProceduralGridMover : MonoBehaviour
    {
        public Transform target;
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }

    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1f;

        private void Update()
        {
            AIDestinationSetter setter = GetComponent<AIDestinationSetter>();
            if (setter == null || setter.target == null)
            {
                return;
            }
            Vector2 to_target = setter.target.position - transform.position;
            float step = maxSpeed * Time.deltaTime;
            transform.position += (Vector3)(to_target.magnitude <= step ? to_target : to_target.normalized * step);
        }
    }
}
