/*
 * A static player prefab that LevelGenerator uses in place of its default character when set.
 */
using UnityEngine;

public class PersistentData : MonoBehaviour
{
    public static GameObject active_player_object;
}
