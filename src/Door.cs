/*
 * Door component that stores a facing from door_dir, a world and a local grid coordinate, a
 * partner object, a spawner flag and an id; OpenDoor does nothing.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public enum door_dir
    {
        NORTH,
        SOUTH,
        EAST,
        WEST,
        NONE
    }
    public door_dir dir;
    public Vector2 mCoord;
    public GameObject mPartner;
    public Vector2 mLocalCoord = new Vector2(0.0f, 0.0f);

    public bool is_spawner;
    public int id;


    public void OpenDoor()
    {
    }

}
