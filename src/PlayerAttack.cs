using UnityEngine;


/// <summary>
/// Sits on an attack hitbox under the player; the player is found through the root transform, so
/// the hitbox must stay parented under it.
/// </summary>
public class PlayerAttack : MonoBehaviour
{
    private void Awake()
    {
        return;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
            return;

        // Marks the current swing as having hit, so the Player can react once per attack.
        if (other.CompareTag("Enemy"))
        {
            // Get the player object at the root of this transform and set it to have hit an enemy
            gameObject.transform.root.gameObject.GetComponent<Player>().SetHasHitThisAttack();
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player")
            return;
    }
}
