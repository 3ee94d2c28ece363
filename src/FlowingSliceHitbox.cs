/*
 * Trigger hitbox tied to a player's Miyamoto component. While that component has flowing targets,
 * any non-projectile object tagged Enemy that enters takes three times Miyamoto's damage and is
 * removed from the target list if it is on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class FlowingSliceHitbox : MonoBehaviour
{
    public GameObject player;
    private Miyamoto miyamoto;

    public void Awake()
    {
        miyamoto = player.GetComponent<Miyamoto>();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        
        if (miyamoto && !collision.gameObject.GetComponent<Projectile>() && collision.tag == "Enemy" && miyamoto.flowing_targets.Count > 0)
        {
            Actor actor = collision.gameObject.GetComponent<Actor>();
            if (actor)
            {
                actor.ApplyDamage(miyamoto.GetDamage() * 3);
            }
            if (miyamoto.flowing_targets.Contains(collision.gameObject.transform))
            {
                miyamoto.flowing_targets.Remove(collision.gameObject.transform);
            }
        }
    }
}
