/*
 * Fills its own transform with random enemies from the level generator's list, at most once per
 * spawner.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    [Range(1,5)] public int enemy_range;
    private bool has_spawned = false;
    private void Start()
    {

    }

    private void Update()
    {

    }

    public void SpawnEnemies()
    {
        if(!has_spawned)
        {
            for(int i = 0; i < enemy_range; ++i)
            {
                // The integer Random.Range excludes its upper bound, so roll is always a valid
                // index into mEnemyResources.
                int roll = Random.Range(0, LevelGenerator.Instance.mEnemyResources.Length);
                // Each enemy is parented under this spawner's transform.
                Instantiate(LevelGenerator.Instance.mEnemyResources[roll], this.transform);
                has_spawned = true;
            }
        }
    }
}
