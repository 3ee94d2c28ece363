/*
 * When its object is destroyed, creates the object set by SetSpawnObject at the same position,
 * detached, with that prefab's own scale and rotation.
 */
using UnityEngine;

public class SpawnOnDeath : MonoBehaviour
{
    private GameObject thing_to_spawn;
    public void SetSpawnObject(GameObject obj)
    {
        thing_to_spawn = obj;
    }

    protected virtual void OnDestroy()
    {
        GameObject obj = Instantiate(thing_to_spawn, transform);
        obj.transform.parent = null;
        obj.transform.localScale = thing_to_spawn.transform.localScale;
        obj.transform.rotation = thing_to_spawn.transform.rotation;
    }
}
