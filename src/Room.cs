/*
 * Room component that records which grid cells it covers, builds door objects on its door spawn
 * points, and links doors to neighbouring rooms through LevelGenerator.Instance's cell map. A
 * spawn point counts as used once its mPartner is set, and door objects copy their spawn point's
 * id so OpenDoors can find the wall piece to hide. During finalization the generator calls
 * RemoveDuds, UpdateNeighborCount, ConnectNeighbors and OpenDoors in that order; boss rooms also
 * spawn a boss when the player enters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Room : MonoBehaviour
{   
    /// <summary>
    /// Grid cells added by the generator through AddCoord; RemoveRoom reads them to free the cells
    /// again.
    /// </summary>
    public List<Vector2> mCoords = new List<Vector2>();
    // contains upper left coordinates of the room
    public bool is_large;
    /// <summary>
    /// Grid cell that the local cells and door coordinates are offset from.
    /// </summary>
    public Vector2 mUpperLeftCoord;
    /// <summary>
    /// Cells the prefab covers relative to mUpperLeftCoord; CanFit and UpdateNeighborCount read
    /// them.
    /// </summary>
    public Vector2[] mLocalCoords;
    /// <summary>
    /// Door spawn points, each with a Door giving its direction, local cell and id; mPartner is set
    /// once a door object is built on one.
    /// </summary>
    [SerializeField]
    public GameObject[] mDoorSpawns;
    public GameObject mTargetDoor;
    public GameObject mPartnerDoor;
    [SerializeField]
    public GameObject door_object; 
    /// <summary>
    /// Door objects this room has built; OpenDoors walks it, and entries destroyed through other
    /// rooms' lists remain here as destroyed objects.
    /// </summary>
    private List<GameObject> mDoors = new List<GameObject>();
    /// <summary>
    /// Spawn points used through the GameObject overload of CreateDoor.
    /// </summary>
    private List<GameObject> mSpawnDoors = new List<GameObject>();
    public float room_pec_left;
    public float door_chance;
    [SerializeField]
    public RoomType mType = RoomType.REGULAR;
    /// <summary>
    /// Number of distinct occupied cells bordering this room, set by UpdateNeighborCount.
    /// </summary>
    public short neighbor_count;
    protected GameObject door_light;

    public enum RoomType
    {
        STARTER,
        REGULAR,
        SACRIFICE,
        BOSS
    }

    private void Awake()
    {
        // Loaded in Awake so OpenDoors can place lights later.
        door_light = Resources.Load("Prefabs/DoorLight") as GameObject;
    }
    

    /// <summary>
    /// Builds the room's own doors. Spawn points get ids and are shuffled; the spawn matching
    /// mPartnerDoor always gets a door linked both ways with the generator's mTargetDoor, and every
    /// other spawn gets a door by chance, which is then queued for the generator.
    /// </summary>
    private void Start()
    {
        // Boss and sacrifice rooms are placed after generation and create no doors of their own.
        if(mType != RoomType.BOSS && mType != RoomType.SACRIFICE)
        {
        Door TargetDoor_c = null;
        Door PartnerDoor_c = null;
        if(mTargetDoor != null)
        {
            TargetDoor_c = mTargetDoor.GetComponent<Door>();
        }
        if(mPartnerDoor != null)
        {
            PartnerDoor_c = mPartnerDoor.GetComponent<Door>();
        }

        // Ids follow the prefab's order and are given before shuffling, so a door's id still
        // identifies its spawn point for FindSpawnerWithID.
        int i = 0;
        foreach (GameObject d in mDoorSpawns)
        {
            d.GetComponent<Door>().id = i;
            i++;
        }

        ShuffleDoorSpawns();
        // Create doors
        for (int iterator = 0; iterator < mDoorSpawns.Length; iterator++)
        {
            Door mDoorSpawn_c = mDoorSpawns[iterator].GetComponent<Door>();
            //if mPartnerDoor is assigned and this doorspawn function is the same as the mPartnerDoor's function then create the partner door. 
            if (mPartnerDoor != null && mDoorSpawn_c.dir == PartnerDoor_c.dir && mDoorSpawn_c.mLocalCoord == PartnerDoor_c.mLocalCoord)
            {
                GameObject current = CreateDoor(iterator);
                //assigns current_partner to mTargetDoor as the target door for the level generator will sit on the mPartnerDoor
                //3 lines are redundant, but are for readability
                current.GetComponent<Door>().mPartner = mTargetDoor;
                TargetDoor_c.mPartner = current;
            }
            // else, the function won't create a door if the door_chance is too low
            else{
                // With more than two spawns, the chance is the share of spawns without a door
                // object yet: 4 spawns with 1 door built gives 0.75. The first spawn visited gets
                // a door either way, through the partner match or a chance of 1, so such a room
                // always has at least one door.
                if (mDoorSpawns.Length > 2)
                {
                    door_chance = (mDoorSpawns.Length - mDoors.Count)/(float)mDoorSpawns.Length;
                }
                else
                {
                    door_chance = 1f;
                }
                // Generates the door
                if(UnityEngine.Random.Range(0f, 1f) <= door_chance)
                {
                    GameObject current = CreateDoor(iterator);
                    // Queued so the generator can grow a room from it.
                    LevelGenerator.Instance.doorQueue.Enqueue(current);
                }
            }
        }
        }
    }

    /// <summary>
    /// Swaps each position with a random index anywhere in the array, so chance-based doors fall on
    /// different spawns each time.
    /// </summary>
    private void ShuffleDoorSpawns()
    {
        for (int t = 0; t < mDoorSpawns.Length; t++ )
        {
            int rnd = UnityEngine.Random.Range(0, mDoorSpawns.Length);
            GameObject temp = mDoorSpawns[rnd];
            mDoorSpawns[rnd] = mDoorSpawns[t];
            mDoorSpawns[t] = temp;
        }
    }

    //Helper Function to Create Door in Start()
    private GameObject CreateDoor(int i)
    {
        // Copies direction, local cell and id from the spawn point and sets the global cell to
        // mUpperLeftCoord plus the local cell, so (3,0) + (1,0) gives (4,0); the spawn point is
        // then marked as used.
        GameObject current = Instantiate(door_object, mDoorSpawns[i].transform.position, Quaternion.identity);
        current.transform.SetParent(this.transform);
        Door current_c = current.GetComponent<Door>();
        current_c.mLocalCoord = mDoorSpawns[i].GetComponent<Door>().mLocalCoord;
        current_c.mCoord = mUpperLeftCoord + current_c.mLocalCoord;
        current_c.dir = mDoorSpawns[i].GetComponent<Door>().dir;
        current_c.id = mDoorSpawns[i].GetComponent<Door>().id;
        mDoorSpawns[i].GetComponent<Door>().mPartner = current;
        mDoors.Add(current);
        return current;
    }

    /// <summary>
    /// Same as the index overload, but also records the spawn point; ConnectNeighbors and a
    /// neighbour's PartnerDoor use this form.
    /// </summary>
    private GameObject CreateDoor(GameObject door_spawn)
    {
        GameObject current = Instantiate(door_object, door_spawn.transform.position, Quaternion.identity);
        current.transform.SetParent(this.transform);
        Door current_c = current.GetComponent<Door>();
        current_c.mLocalCoord = door_spawn.GetComponent<Door>().mLocalCoord;
        current_c.mCoord = mUpperLeftCoord + current_c.mLocalCoord;
        current_c.dir = door_spawn.GetComponent<Door>().dir;
        current_c.id = door_spawn.GetComponent<Door>().id;
        door_spawn.GetComponent<Door>().mPartner = current;
        mDoors.Add(current);
        mSpawnDoors.Add(door_spawn);
        return current;
    }

    /// <summary>
    /// Returns every spawn point facing dir, used or not; the generator calls it on prefab assets.
    /// </summary>
    public List<GameObject> PartnerDoorList(Door.door_dir dir)
    {
        List<GameObject> ret = new List<GameObject>();
        foreach(GameObject d in mDoorSpawns)
        {
            //converts current door to Door
            if(d.GetComponent<Door>().dir == dir)
            {
                ret.Add(d);
            }
        }
        return ret;
    }

    /// <summary>
    /// Finds an unused spawn point facing dir whose global cell equals coord.
    /// </summary>
    public GameObject PartnerDoor(Door.door_dir dir, Vector2 coord)
    {
        //looks through each door
        foreach(GameObject d in mDoorSpawns)
        {
            //if the door is a dud
            if(d.GetComponent<Door>().mPartner == null)
            {
                //convert the lcoal coord of the door to the global coord
                Vector2 abs = d.GetComponent<Door>().mLocalCoord + mUpperLeftCoord;
                //return d if d's direction and coord are the same as 
                if(d.GetComponent<Door>().dir == dir && abs == coord)
                {
                    return d;
                }
            }
        }
        //return nothing if there are no duds
        return null;
    }

    /// <summary>
    /// The tag search covers the whole scene, so one call destroys every Dud; only this room's
    /// mDoors drops the entries.
    /// </summary>
    public void RemoveDuds()
    {
        GameObject[] duds = GameObject.FindGameObjectsWithTag("Dud");
        foreach (var d in duds)
        {
            if(d.tag == "Dud")
            {
                mDoors.Remove(d);
                Destroy(d);
            }
        }
    }

    /// <summary>
    /// For each unused spawn point, checks the cell one step beyond it; if a room is there, it
    /// builds a door here and asks PartnerDoor to build the matching one. For example, upper-left
    /// (2,0), local (0,0) and EAST test cell (3,0).
    /// </summary>
    public void ConnectNeighbors()
    {
        Vector2 neighbor_coord = new Vector2(0, 0);
        foreach(var d in mDoorSpawns)
        {
            if(d.GetComponent<Door>().mPartner == null)
            {
                Door d_c = d.GetComponent<Door>();

                neighbor_coord = mUpperLeftCoord + d_c.mLocalCoord + LevelGenerator.Instance.dir_values[d_c.dir];

                if(LevelGenerator.Instance.mRoomDictionary.ContainsKey(neighbor_coord))
                {
                    GameObject current_door = CreateDoor(d);
                    GameObject neigh = LevelGenerator.Instance.mRoomDictionary[neighbor_coord];

                    PartnerDoor(neigh, current_door);
                }
            }
            
        }
    }
    
    /// <summary>
    /// Looks in the neighbour for an unused spawn point facing the opposite way on the cell just
    /// beyond this door: a door at (2,0) facing EAST needs a WEST spawn at (3,0). If there is none,
    /// this door is destroyed; otherwise the two doors are partnered both ways.
    /// </summary>
    public void PartnerDoor(GameObject room, GameObject door)
    {
        Room room_c = room.GetComponent<Room>();
        Door door_c = door.GetComponent<Door>();
        Door.door_dir op_dir = Door.door_dir.NONE;

        switch(door_c.dir)
            {
                case Door.door_dir.NORTH:
                    op_dir = Door.door_dir.SOUTH;
                    break;
                case Door.door_dir.SOUTH:
                    op_dir = Door.door_dir.NORTH;
                    break;
                case Door.door_dir.EAST:
                    op_dir = Door.door_dir.WEST;
                    break;
                case Door.door_dir.WEST:
                    op_dir = Door.door_dir.EAST;
                    break;
            }
        
        GameObject room_door = room_c.PartnerDoor(op_dir, door_c.mCoord + LevelGenerator.Instance.dir_values[door_c.dir]);
        GameObject res = null;
        if(room_door != null)
        {
            res = room_c.CreateDoor(room_door);
        }
        if(res == null)
        {
            mDoors.Remove(door);
            Destroy(door);
        }
        else
        {
            door_c.mPartner = res;
            res.GetComponent<Door>().mPartner = door;
        }
    }

    /// <summary>
    /// Counts entries in mDoors, which can differ from neighbor_count.
    /// </summary>
    public int ReturnNeighborCount()
    {
        return mDoors.Count();
    }

    /// <summary>
    /// Counts occupied cells that border this room's cells and are not its own, each only once;
    /// cells are counted rather than rooms, so a neighbour touching along two cells adds 2.
    /// PickBossRoom treats a count of 1 as a dead end.
    /// </summary>
    public void UpdateNeighborCount()
    {
        neighbor_count = 0;
        Vector2 neighbor_coord = new Vector2(0, 0);
        Vector2 upper_left_coord = mUpperLeftCoord;

        List<Vector2> global_coords = new List<Vector2>();
        List<Vector2> all_coords = new List<Vector2>();

        foreach(Vector2 coord in mLocalCoords)
        {
            all_coords.Add(upper_left_coord + coord);
            global_coords.Add(upper_left_coord + coord);
        }
        
        foreach(Vector2 coord in global_coords)
        {
            foreach(KeyValuePair<Door.door_dir, Vector2> t in LevelGenerator.Instance.dir_values)
            {
                neighbor_coord = coord + t.Value;
                if(LevelGenerator.Instance.mRoomDictionary.ContainsKey(neighbor_coord))
                {
                    if(!all_coords.Contains(neighbor_coord))
                    {
                        neighbor_count += 1;
                        all_coords.Add(neighbor_coord);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search over spawn points by the id CreateDoor copies; returns null if none matches.
    /// </summary>
    public GameObject FindSpawnerWithID(int ID)
    {
        foreach (var spawner in mDoorSpawns)
        {
            if(spawner.GetComponent<Door>().id == ID)
            {
                return spawner;
            }
        }
        return null;
    }

    /// <summary>
    /// For each surviving door, hides and disables the wall tilemap on its spawn point and adds a
    /// light under the door, turned by direction: north unchanged, south 180, west 90, east -90
    /// degrees.
    /// </summary>
    public void OpenDoors()
    {
        foreach (var d in mDoors)
        {
            GameObject tile_door = null;
            if(d != null)
            {
                tile_door = FindSpawnerWithID(d.GetComponent<Door>().id);
            }
            if(tile_door != null)
            {
                tile_door.GetComponentInChildren<TilemapRenderer>().enabled = false;
                tile_door.GetComponentInChildren<TilemapCollider2D>().enabled = false;


                GameObject lighting = Instantiate(door_light, d.transform);
                lighting.transform.localScale = door_light.transform.localScale;

                if(d.GetComponent<Door>().dir == Door.door_dir.SOUTH)
                {
                    lighting.transform.Rotate(0,0,180);
                }
                else if(d.GetComponent<Door>().dir == Door.door_dir.WEST)
                {
                    lighting.transform.Rotate(0,0,90);
                }
                else if(d.GetComponent<Door>().dir == Door.door_dir.EAST)
                {
                    lighting.transform.Rotate(0,0,-90);
                }
            }
        }
    }

    /// <summary>
    /// Spawn points that have no door object yet.
    /// </summary>
    public List<GameObject> AvailableDoors()
    {
        List<GameObject> a = new List<GameObject>();
        foreach(var d in mDoorSpawns)
        {
            if(d.GetComponent<Door>().mPartner == null){
                a.Add(d);
            }
        }
        return a;
    }

    public void AddCoord(Vector2 coord)
    {
        mCoords.Add(coord);
    }

    public List<Vector2> GetCoords(){
        return mCoords;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // On each player entry into a boss room, a Necromancer is spawned as a child at the
        // position of the child named Looper.
        if(other.CompareTag("Player") && mType == RoomType.BOSS) {
                GameObject bp = (GameObject)Instantiate(Resources.Load("Prefabs/Enemies/Stage_01/Bosses/Necromancer"));
                bp.transform.parent = this.transform;
                bp.transform.position = new Vector3(this.transform.Find("Looper").transform.position.x,
                                        this.transform.Find("Looper").transform.position.y,
                                        this.transform.Find("Looper").transform.position.z); 
            }
    }
}
