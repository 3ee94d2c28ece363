using UnityEngine;

/// <summary>
/// Sits on Miyamoto's flowing_radius; while it is shown, each enemy that enters it is queued once
/// in flowing_targets for the zenith's dash.
/// </summary>
public class FlowingSliceRadius : MonoBehaviour
{
    public GameObject player;
    private Miyamoto miyamoto;

    public void Awake()
    {
        miyamoto = player.GetComponent<Miyamoto>();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Projectiles tagged Enemy are left out, as FlowingSliceHitbox leaves them out.
        if (miyamoto && !collision.gameObject.GetComponent<Projectile>() && collision.tag == "Enemy"
            && !miyamoto.flowing_targets.Contains(collision.gameObject.transform))
        {
            miyamoto.flowing_targets.Add(collision.gameObject.transform);
        }
    }
}
