/*
 * Builds each dungeon level as a singleton that survives scene loads. Rooms sit on a grid of 32 by
 * 18 world-unit cells, starting from a starter room at cell (0,0) and growing outward through
 * doors. GenerateRooms is a coroutine that takes doors from doorQueue, which each new Room's Start
 * fills, tries a random prefab against each door, and records every occupied cell in
 * mRoomDictionary, which CanFit and Room's neighbour logic both read. Once the room budget is
 * spent it removes unused doors, links and opens neighbouring doors, rescans pathfinding, and
 * swaps in a sacrifice room and a boss room. Running out of doors or failing to place a boss
 * rebuilds the level through Reroll, which Loop also calls to start a level with a larger budget.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using Pathfinding;
using Cinemachine;

public class LevelGenerator : MonoBehaviour
{   
    //Number of rooms to generate
    private int roomsLeft;
    /// <summary>
    /// The room budget for the current level; roomsLeft counts down from it, one for each room
    /// placed after the starter, and the two together give each Room its room_pec_left share.
    /// </summary>
    private int roomsToBe;
    /// <summary>
    /// Maps every occupied grid cell to the room covering it, so a multi-cell room appears under
    /// several keys; Add throws on a cell that is already taken, so placement checks CanFit first.
    /// </summary>
    public Dictionary<Vector2, GameObject> mRoomDictionary = new Dictionary<Vector2, GameObject>();
    /// <summary>
    /// Every placed room in placement order; finalization walks it, and Reroll destroys everything
    /// in it.
    /// </summary>
    public List<GameObject> mRoomList = new List<GameObject>();
    /// <summary>
    /// Door objects still waiting for a room to be grown from them; Room.Start fills it and
    /// GenerateRooms drains it, and generation stops once it is empty.
    /// </summary>
    public Queue<GameObject> doorQueue = new Queue<GameObject>();

    private GameObject[] roomObjects;
    public GameObject[] mEnemyResources;
    public GameObject cam;
    public GameObject astar;
    /// <summary>
    /// Cell size in world units: grid cell (x, y) sits at world position (x*32, y*18).
    /// </summary>
    private int cell_height = 18;
    private int cell_width = 32;
    private GameObject roomObj;
    private GameObject starterRoom;
    private GameObject sacrificeRoom;
    /// <summary>
    /// Unit grid step for each door direction, filled in Start; Room reads it through Instance to
    /// find the cell just beyond a door.
    /// </summary>
    public Dictionary<Door.door_dir, Vector2> dir_values = new Dictionary<Door.door_dir, Vector2>();
    /// <summary>
    /// Set true only after a level has been finalized and set false again when Reroll starts, so
    /// CanBeRerolled blocks rebuilding while a level is still being generated.
    /// </summary>
    protected bool can_be_rerolled;
    private GameObject current_char;
    public GameObject player_ref;
    public static LevelGenerator Instance { get; private set; }

    private void Awake()
    {
        // The first instance survives scene loads and subscribes to scene changes; any later copy
        // destroys itself.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            SceneManager.activeSceneChanged += SceneChanged;
            return;
        }
        Destroy(this.gameObject);
    }
    

    //Add rooms to roomObjects
    private void Start()
    {
        starterRoom = Resources.Load("Prefabs/StarterRoom") as GameObject;
        sacrificeRoom = Resources.Load("Prefabs/SacrificeRoom") as GameObject;
        dir_values.Add(Door.door_dir.NORTH, new Vector2(0, 1));
        dir_values.Add(Door.door_dir.EAST, new Vector2(1, 0));
        dir_values.Add(Door.door_dir.SOUTH, new Vector2(0, -1));
        dir_values.Add(Door.door_dir.WEST, new Vector2(-1, 0));

        // Every prefab under this Resources path is a candidate for RerollRoom.
        roomObjects = Resources.LoadAll<GameObject>("Prefabs/Rooms");

        mEnemyResources = Resources.LoadAll<GameObject>("Prefabs/Enemies/Stage_01/Objects");

        // Random.Range with ints excludes the upper bound: at level_count 1 this is Range(8, 11),
        // giving 8 to 10 rooms; at level_count 2 it is Range(9, 13), giving 9 to 12.
        roomsToBe = UnityEngine.Random.Range(7 + level_count, 10 + (int) (level_count*1.5f));
        roomsLeft = roomsToBe;
        can_be_rerolled = false;

        // A character stored earlier in PersistentData overrides the default Miyamoto prefab.
        if(PersistentData.active_player_object != null)
        {
            current_char = PersistentData.active_player_object;
        }
        else{
            current_char = Resources.Load("Prefabs/Players/Miyamoto/Miyamoto") as GameObject;
        }

        // player_reset starts true, so the first Start spawns the player; later rebuilds clear it
        // to keep the existing player.
        if (player_reset) { SpawnPlayer(); }
        StartCoroutine(GenerateRooms());
    }

    //Initial Player Spawn
    void SpawnPlayer() {
        // Creates the camera, the pathfinding object and the player at the origin; the virtual
        // camera follows the player, and the grid mover reached through AstarPath.active tracks
        // it.
        GameObject cur_cam = Instantiate(cam);
        Instantiate(astar);
        player_ref = Instantiate(current_char);
        player_ref.transform.position = new Vector3(0,0,0);
        player_ref.GetComponent<Player>().mVirtualCam = cur_cam.GetComponent<CinemachineVirtualCamera>();
        player_ref.GetComponent<Player>().mVirtualCam.Follow = player_ref.transform;
        AstarPath.active.enabled = true;
        AstarPath.active.GetComponent<ProceduralGridMover>().target = player_ref.transform;
    }

    //Processing after a new scene is loaded based on player_ref and Player script
    private void SceneChanged(Scene arg0, Scene arg1)
    {
        //If were in the main menu end function
        if (player_ref == null){return;}
        //Else we are in the dungeon so load and prepare variables accordingly
        GameObject cur_cam = Instantiate(cam);
        // After a scene change, a fresh camera and pathfinding object are created and aimed at the
        // surviving player, who is moved back to the origin; unlike SpawnPlayer, this also enables
        // the grid mover component explicitly.
        Instantiate(astar);
        player_ref.transform.position = new Vector3(0,0,0);
        player_ref.GetComponent<Player>().mVirtualCam = cur_cam.GetComponent<CinemachineVirtualCamera>();
        player_ref.GetComponent<Player>().mVirtualCam.Follow = player_ref.transform;
        AstarPath.active.enabled = true;
        AstarPath.active.GetComponent<ProceduralGridMover>().target = player_ref.transform;
        AstarPath.active.GetComponent<ProceduralGridMover>().enabled = true;
        player_ref.GetComponent<Player>().reload = true;
    }

    /// <summary>
    /// Coroutine that builds one level: it places the starter room, then keeps taking a door from
    /// doorQueue and trying to attach a random prefab to it until the budget is spent or no doors
    /// remain.
    /// </summary>
    private IEnumerator GenerateRooms()
    {
        bool room_spawned = false;
        GameObject d = null;
        Door.door_dir partner_dir = Door.door_dir.NONE;
        Vector2 cur_pos = new Vector2(0, 0);
        if (roomsToBe > 0)
        {
            roomObj = starterRoom;
            // The starter room goes at cell (0,0) and the world origin with no offset, so its
            // upper-left cell is (0,0).
            InstanceRoom(roomObj, cur_pos, cur_pos, cur_pos).GetComponent<Room>().mType = Room.RoomType.STARTER;
            room_spawned = true;
        }

        // Without this frame the starter room's Start has not yet queued its doors, the queue
        // would be empty, and the loop would never run.
        yield return null;
        while(doorQueue.Count > 0 && roomsLeft > 0)
        {
            // d is replaced only after a placement or a failed fit; if the chosen prefab has no
            // door facing back, room_spawned stays false and the same door is tried again on the
            // next pass with another random prefab.
            if(room_spawned)
            {
                d = doorQueue.Dequeue();
                room_spawned = false;
            }
            // A fresh random prefab is drawn on every pass, including retries of the same door.
            RerollRoom();
            Vector2 t_pos = new Vector2(0,0);
            Door.door_dir td_pos = Door.door_dir.NONE;
            // A null door is skipped by asking for the next one on the following pass.
            if(d != null)
            {
                t_pos = d.GetComponent<Door>().mCoord;
                td_pos = d.GetComponent<Door>().dir;
            }
            else
            {
                //Recalculate a new d
                room_spawned = true;
                continue;
            }
            // Moves t_pos one cell through the door and picks the direction the new room's door
            // must face; for example, a door at (2,0) facing EAST gives t_pos (3,0) and
            // partner_dir WEST.
            switch(td_pos)
            {
                case Door.door_dir.NORTH:
                    partner_dir = Door.door_dir.SOUTH;
                    t_pos += dir_values[td_pos];
                    break;
                case Door.door_dir.SOUTH:
                    partner_dir = Door.door_dir.NORTH;
                    t_pos += dir_values[td_pos];
                    break;
                case Door.door_dir.EAST:
                    partner_dir = Door.door_dir.WEST;
                    t_pos += dir_values[td_pos];
                    break;
                case Door.door_dir.WEST:
                    partner_dir = Door.door_dir.EAST;
                    t_pos += dir_values[td_pos];
                    break;
            }

            cur_pos += d.GetComponent<Door>().mLocalCoord;
            // World position of the target cell: t_pos (3,-1) gives (96, -18).
            cur_pos = new Vector2(t_pos.x*cell_width, t_pos.y*cell_height);

            // Called on the prefab asset, not on an instance: each of the prefab's door spawn
            // points that faces back toward d is a possible way to attach.
            List<GameObject> list = roomObj.GetComponent<Room>().PartnerDoorList(partner_dir);
            if(list.Count > 0)
            {
                foreach(GameObject door in list)
                {
                    Vector2 o = door.GetComponent<Door>().mLocalCoord;
                    // Negating the spawn point's local cell shifts the prefab so that this door
                    // lands on t_pos: a spawn at local (1,0) gives offset (-1,0), so the
                    // upper-left cell becomes t_pos minus (1,0) and the door cell is t_pos itself.
                    o *= -1;
                    if(CanFit(roomObj, t_pos, o))
                    {
                        // The first spawn point that fits wins; the room records d and that spawn
                        // point so its Start can build the matching door and link the pair.
                        GameObject gO = InstanceRoom(roomObj, t_pos, cur_pos, o);
                        gO.GetComponent<Room>().mTargetDoor = d;
                        gO.GetComponent<Room>().mPartnerDoor = door;
                        room_spawned = true;
                        roomsLeft -= 1;
                        // The yield lets the new room's Start run and queue its doors before the
                        // loop tests the queue again.
                        yield return null;
                        break;
                    }
                    else
                    {
                        room_spawned = true;
                        // A failed fit puts the door back at the end of the queue, so it is
                        // retried later, possibly once per non-fitting partner door. A door whose
                        // target cell is taken can never fit, so it leaves the queue, tagged Dud
                        // unless it has a partner; else the loop would never end.
                        if (!mRoomDictionary.ContainsKey(t_pos))
                        {
                            doorQueue.Enqueue(d);
                        }
                        else if (d.GetComponent<Door>().mPartner == null)
                        {
                            d.tag = "Dud";
                        }
                    }
                }
            }
            // With the budget spent, the level is finished in this same pass, and the while
            // condition then ends the loop.
            if(roomsLeft <= 0)
            {
                // No door still waiting will ever get a room, so each one without a partner is
                // tagged Dud for removal.
                while(doorQueue.Count > 0)
                {
                    d = doorQueue.Dequeue();
                    if(d.GetComponent<Door>().mPartner == null)
                    {
                        d.tag = "Dud";
                    }
                }

                foreach (GameObject room in mRoomList)
                {
                    if (room != null)
                    {
                        // RemoveDuds searches the whole scene, so the first room's call destroys
                        // every Dud; the yield lets those deferred Destroy calls complete before
                        // neighbours are counted and connected.
                        room.GetComponent<Room>().RemoveDuds();
                        yield return null;
                        room.GetComponent<Room>().UpdateNeighborCount();
                        room.GetComponent<Room>().ConnectNeighbors();
                        room.GetComponent<Room>().OpenDoors();

                        if(AstarPath.active)
                        {
                            // The graph is rescanned after each room opens its doors, so
                            // pathfinding sees the wall tiles that OpenDoors disables.
                            AstarPath.active.Scan();
                        }

                        if (room.GetComponent<Room>().mType != Room.RoomType.STARTER) 
                        {
                            // Deactivates every direct child of each room except the starter.
                            foreach(Transform enemy in room.transform)
                            {
                                enemy.gameObject.SetActive(false);
                            }
                        }
                    }
                }

                PickSacrificeRoom();
                // PickBossRoom runs synchronously up to its first yield, so if no boss room was
                // made it still sees can_be_rerolled as false, waits a frame, and rerolls once the
                // next statement has set the flag.
                StartCoroutine(PickBossRoom());
                can_be_rerolled = true;
            }
        }

        // The queue ran out before the budget, so the whole level is rebuilt; destroy_astar and
        // player_reset are cleared so this retry keeps the current player, grid and camera.
        if(roomsLeft > 0)
        {
            Debug.Log("Failed to Generate Requested Number of Rooms.");
            destroy_astar = false;
            player_reset = false;
            Reroll();
        }
    

        // Runs at the end of every pass, including one that called Reroll, because the nested
        // GenerateRooms hands back control at its first yield.
        if(player_ref)
        {
            player_ref.SetActive(true);
        }
  
    }
    
    /// <summary>
    /// Places a prefab so that its chosen door lands on room_coord's cell: room_coord + offset
    /// becomes the upper-left cell, and the object is created at cur_pos and then shifted by offset
    /// cells, so offset (-1,0) moves it 32 units left. room_pec_left is the share of the budget
    /// left at placement, for example 6 of 8 gives 0.75; the starter gets 1 because roomsLeft drops
    /// only after this returns.
    /// </summary>
    protected GameObject InstanceRoom(GameObject roomObj, Vector2 room_coord, Vector2 cur_pos, Vector2 offset)
    {
        room_coord += offset;
        var ret = Instantiate(roomObj, cur_pos, Quaternion.identity);
        ret.GetComponent<Transform>().position += new Vector3(offset.x * cell_width, offset.y * cell_height);
        ret.GetComponent<Room>().room_pec_left = roomsLeft/(float)roomsToBe;
        ret.GetComponent<Room>().mUpperLeftCoord = room_coord;
        UpdateRoomCoords(ret, room_coord, offset);
        mRoomList.Add(ret);
        return ret;
    }

    /// <summary>
    /// Picks uniformly among the loaded room prefabs; the int Range excludes Length, so every index
    /// is in bounds, while an empty array yields index 0 and the lookup throws.
    /// </summary>
    private void RerollRoom()
    {
        roomObj = roomObjects[UnityEngine.Random.Range(0, roomObjects.Length)];
    }

    /// <summary>
    /// True only when none of the prefab's cells, moved to globalCoord + offset, is already taken;
    /// for example, local cells (0,0) and (1,0) at global (3,0) with offset (-1,0) test cells (2,0)
    /// and (3,0).
    /// </summary>
    private bool CanFit(GameObject room, Vector2 globalCoord, Vector2 offset)
    {
        Vector2[] mLocalCoords = room.GetComponent<Room>().mLocalCoords;
        foreach (var c in mLocalCoords)
        {
            Vector2 worldCoord = globalCoord + c + offset;
            if (mRoomDictionary.ContainsKey(worldCoord))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Registers each cell on the room itself, which RemoveRoom later reads, and in
    /// mRoomDictionary; Dictionary.Add throws if a cell is already taken.
    /// </summary>
    private void UpdateRoomCoords(GameObject room, Vector2 globalCoord, Vector2 offset)
    {
        Vector2[] mLocalCoords = room.GetComponent<Room>().mLocalCoords;
        foreach (var c in mLocalCoords)
        {
            Vector2 worldCoord = globalCoord + c;
            room.GetComponent<Room>().AddCoord(worldCoord);
            mRoomDictionary.Add(worldCoord, room);
        }
    }
    
    /// <summary>
    /// Walks the map cell by cell, so a room covering several cells is listed once per cell, keeps
    /// rooms that are not large and not the starter, and replaces a random one of them.
    /// </summary>
    private void PickSacrificeRoom()
    {
        if(UnityEngine.Random.Range(0f, 1f) > 0f)
        {
            List<GameObject> possibleRooms = new List<GameObject>();

            foreach(KeyValuePair<Vector2, GameObject> p in mRoomDictionary)
            {
                Room cur = p.Value.GetComponent<Room>();

                if(!cur.is_large && cur.mType != Room.RoomType.STARTER)
                {
                    possibleRooms.Add(p.Value);
                }
            }

            if(possibleRooms.Count > 0)
            {
                PlaceSacrificeRoom(possibleRooms[UnityEngine.Random.Range(0, possibleRooms.Count)]);
            }
            else
            {
                Debug.Log("No Suitable Sacrifice Room Slots Found.");
            }

        }
        else
        {
            Debug.Log("Roll for Sacrifice Room Failed.");
        }

    }

    /// <summary>
    /// The old room is removed first so that its cells are free for CanFit; its transform can still
    /// be read this frame because Destroy is deferred. If the sacrifice prefab does not fit, the
    /// old room stays removed and its slot stays empty.
    /// </summary>
    private void PlaceSacrificeRoom(GameObject room_to_replace)
    {
        Room room_to_replace_c = room_to_replace.GetComponent<Room>();
        Transform parent = room_to_replace_c.transform;
        RemoveRoom(room_to_replace);

        GameObject room = sacrificeRoom;

        if(CanFit(room, room_to_replace_c.mUpperLeftCoord, new Vector2(0, 0)))
        {
            GameObject placed = InstanceRoom(room, room_to_replace_c.mUpperLeftCoord, parent.position, new Vector2(0, 0));
            placed.transform.parent = null;
            // The type is set before the new room's Start runs, so Start creates no chance doors
            // and only ConnectNeighbors gives it doors toward adjacent rooms.
            placed.GetComponent<Room>().mType = Room.RoomType.SACRIFICE;
            placed.GetComponent<Room>().ConnectNeighbors();
            foreach(Transform enemy in placed.transform)
            {
                enemy.gameObject.SetActive(false);
            }
            mRoomList.Add(placed);
        }
        else{
            Debug.Log("Can't Fit Sacrifice Room.");
        }
    }

    /// <summary>
    /// Prefers a random dead-end room, one with exactly one neighbouring cell as counted by
    /// UpdateNeighborCount. Otherwise it falls back to the room whose upper-left cell has the
    /// largest x + y: (3,1), summing to 4, beats (0,2), summing to 2. If no BOSS room ends up in
    /// mRoomList, the player is hidden and the coroutine waits frame by frame until a reroll is
    /// allowed.
    /// </summary>
    protected IEnumerator PickBossRoom()
    {
        Vector2 fallback_pos = new Vector2(0, 0);
        List<GameObject> possibleRooms = new List<GameObject>();
        int cur_max = int.MinValue;
        foreach(KeyValuePair<Vector2, GameObject> p in mRoomDictionary)
        {
            Room cur = p.Value.GetComponent<Room>();
            

            // cur_max starts below every x + y, and the fallback leaves out the starter and
            // sacrifice rooms as the dead-end choice does.
            if(cur.mUpperLeftCoord.x + cur.mUpperLeftCoord.y > cur_max && cur.mType != Room.RoomType.STARTER && cur.mType != Room.RoomType.SACRIFICE)
            {
                cur_max = (int) (cur.mUpperLeftCoord.x + cur.mUpperLeftCoord.y);
                fallback_pos = p.Key;
            }

            if(cur.neighbor_count == 1 && cur.mType != Room.RoomType.STARTER && cur.mType != Room.RoomType.SACRIFICE)
            {
                possibleRooms.Add(p.Value);
            }

        }

         if(possibleRooms.Count > 0)
            {
                PlaceBossRoom(possibleRooms[UnityEngine.Random.Range(0, possibleRooms.Count)]);
            }
            else
            {
                Debug.Log("Using Fallback Choice.");
                PlaceBossRoom(mRoomDictionary[fallback_pos]);
            }

        // Only rooms still in mRoomList count; the room replaced by PlaceBossRoom has already been
        // removed from it.
        bool isFound = false;
        foreach(GameObject room in mRoomList)
        {
            if(room.GetComponent<Room>().mType == Room.RoomType.BOSS)
            {
                 isFound = true;
            }
        }


        if(!isFound)
        {
            Debug.Log("Boss Room Not Generated.");
            if(player_ref)
            {
                player_ref.SetActive(false);
            }
        // Polls once per frame; player_reset is cleared so the rebuild keeps the current player.
        while(true)
            {   
           
                if(Instance.CanBeRerolled())
                {
                    player_reset = false;
                    Instance.Reroll();
                    break;
                }
                else
                {
                    Debug.Log("Cannot yet reroll.");
                    yield return null;
                }
            }
        }

    }

    /// <summary>
    /// Loads the boss prefab by path, removes the old room to free its cells, and places the boss
    /// room on the same upper-left cell if it fits.
    /// </summary>
    protected void PlaceBossRoom(GameObject room_to_replace)
    {

        Room room_to_replace_c = room_to_replace.GetComponent<Room>();
        Transform parent = room_to_replace_c.transform;
        RemoveRoom(room_to_replace);

        GameObject room = Resources.Load("prefabs/BossRooms/Big Slime Boss") as GameObject;
        if(CanFit(room, room_to_replace_c.mUpperLeftCoord, new Vector2(0,0)))
        {
            // Creating it under the old room puts it at that room's position; detaching it at once
            // keeps it alive when the old room is destroyed at the end of the frame, since
            // destroying a parent destroys its children.
            GameObject placed = Instantiate(room,parent);
            placed.transform.parent = null;
            // The boss room takes the old room's cells, so neighbours are wired from its own.
            placed.GetComponent<Room>().mUpperLeftCoord = room_to_replace_c.mUpperLeftCoord;
            UpdateRoomCoords(placed, room_to_replace_c.mUpperLeftCoord, new Vector2(0, 0));
            placed.GetComponent<Room>().mType = Room.RoomType.BOSS;
            placed.GetComponent<Room>().ConnectNeighbors();
            foreach(Transform enemy in placed.transform)
            {
                enemy.gameObject.SetActive(false);
            }
            mRoomList.Add(placed);
        }
        else
        {
            Debug.Log("Can't Fit.");
            room_to_replace_c.mType = Room.RoomType.BOSS;
        }
    }

    /// <summary>
    /// Frees every cell the room registered through AddCoord, drops the room from mRoomList and
    /// destroys it.
    /// </summary>
    protected void RemoveRoom(GameObject room)
    {
        Room rScript = room.GetComponent<Room>();
        for(int i = 0; i < rScript.mCoords.Count; i++)
        {
            mRoomDictionary.Remove(rScript.mCoords[i]);
        }
        mRoomList.Remove(room);
        Destroy(room);
    }

    /// <summary>
    /// Tears the level down and regenerates it: destroy_astar removes the camera and pathfinding
    /// clones found by name, and player_reset replaces the player. In every case cooldowns reset,
    /// all rooms, cells and queued doors are cleared, and a new budget is drawn before
    /// GenerateRooms starts again.
    /// </summary>
    public void Reroll()
    {
        if (destroy_astar)
        {
            Destroy(GameObject.Find("A_(Clone)"));
            Destroy(GameObject.Find("CM vcam1(Clone)"));
        
        }
        if (player_reset)
        {
            Destroy(player_ref);
            Player.instance = null;
            SpawnPlayer();
        }

        can_be_rerolled = false;
        CooldownManager.Instance.Reset();
        
        foreach (GameObject room in mRoomList)
        {
            Destroy(room);
        }
        mRoomDictionary.Clear();
        mRoomList.Clear();
        doorQueue.Clear();
        roomsToBe = UnityEngine.Random.Range(7 + level_count, 10 + (int) (level_count*1.5f));
        roomsLeft = roomsToBe;
        // Restored so that later rebuilds clean up the camera and pathfinding again, unless a
        // caller clears it first, as GenerateRooms does when it runs out of doors.
        destroy_astar = true;
        StartCoroutine(GenerateRooms());

    }

    /// <summary>
    /// True only between the end of a level's finalization and the next Reroll.
    /// </summary>
    public bool CanBeRerolled()
    {
        return can_be_rerolled;
    }
    /// <summary>
    /// Starts at 1, is raised only by Loop, and feeds the room budget formula.
    /// </summary>
    protected int level_count = 1;
    public bool player_reset = true;

    protected bool destroy_astar = true;

    /// <summary>
    /// Advances to the next level: it keeps the player, raises level_count, opens the gates, and
    /// rebuilds if allowed; if not, only a message is logged, but level_count stays raised.
    /// </summary>
    public void Loop()
    {

        player_reset = false;
        level_count += 1;
        player_ref.GetComponent<Player>().gate.GetComponent<GateAnimations>().open_gates();
        if (Instance.CanBeRerolled())
            {
                Instance.Reroll();
            }
            else
            {
                Debug.Log("Cannot yet reroll.");
            }
    }

    /// <summary>
    /// Holds whatever PlayerSave.Instance refers to when this component is created.
    /// </summary>
    public PlayerSave save = PlayerSave.Instance;
}
