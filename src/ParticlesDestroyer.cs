/*
 * Destroys its own GameObject two seconds after destroy_particles is called.
 */
using UnityEngine;

public class ParticlesDestroyer : MonoBehaviour
{
    public void destroy_particles(){
        Destroy(gameObject, 2);
    }
}
