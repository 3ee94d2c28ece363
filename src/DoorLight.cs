/*
 * Removes its own GameObject when an object tagged Player enters its trigger.
 */
using UnityEngine;

public class DoorLight : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Destroy(this.gameObject);
        }
    }
}
