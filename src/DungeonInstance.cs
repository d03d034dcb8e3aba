/*
 * Holds one player's dungeon: its level, a state that moves from Generated or Upgrading to
 * Collapsed once a deadline passes, and a grid of rooms split into branches. Mutating methods
 * change rooms, state or level and then call HACK_UpdateCachedValues, which rebuilds Branches,
 * LastRoom, the cleared-branch count and whether an upgrade is allowed. Serialize and Deserialize
 * convert the instance to and from a dictionary. Stored times are shifted into server clock time,
 * and room links are saved as directions that are turned back into room references from the cell
 * coordinates.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class DungeonInstance
{
    public enum Direction
    {
        Up,
        Right,
        Down,
        Left,
    }

    public struct CellCoord
    {
        public int X;
        public int Y;

        public CellCoord(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Builds the cell one step from (x, y): Right and Left change X, and Up and Down change Y.
        /// Up adds one to Y. For example, (2, 3) moved Left gives (1, 3).
        /// </summary>
        public CellCoord(int x, int y, Direction dir)
        {
            X = dir == Direction.Left ? x - 1 : dir == Direction.Right ? x + 1 : x;
            Y = dir == Direction.Down ? y - 1 : dir == Direction.Up ? y + 1 : y;
        }

        public CellCoord Move(Direction dir)
        {
            return new CellCoord(X, Y, dir);
        }

        public int Hash
        {
            // Shifts take precedence over &, so X fills the high 16 bits and Y the low 16. For
            // example, (2, 3) gives 0x00020003, and a negative Y keeps only its low 16 bits.
            get { return (X << 16 & 0xffff << 16) | (Y & 0xffff); }
        }

        /// <summary>
        /// Returns the direction that leads from this cell to other. If this cell is at (0, 1) and
        /// other is at (0, 0), the result is Down.
        /// </summary>
        public Direction GetNeighboringCellDirection(CellCoord other)
        {
            if (X == other.X)
            {
                if (Y == other.Y + 1)
                    return Direction.Down;
                else if (Y == other.Y - 1)
                    return Direction.Up;
            }
            else if (Y == other.Y)
            {
                if (X == other.X + 1)
                    return Direction.Left;
                else if (X == other.X - 1)
                    return Direction.Right;
            }

            UnityEngine.Debug.LogError("Cells were not neighboring!");
            // Cells that are not neighbors get an error log and a value outside the defined
            // directions.
            return (Direction)(-1);
        }
    }

    public class Room
    {
        public CellCoord Coords;
        public DungeonsDB.RoomInfo RoomInfo;
        public bool IsCheckpoint;
        public bool IsLastRoom;
        public bool IsCleared;
        /// <summary>
        /// The room's checkpoint parent, or null if it has none. Serialize stores it as an index
        /// into Rooms.
        /// </summary>
        public Room ParentCheckpoint;
        public int BranchIdx;
        public int RoomIdx;
        /// <summary>
        /// Keyed by the direction that leads from this room's cell to the next room's cell.
        /// Deserialize rebuilds it from coordinates.
        /// </summary>
        public Dictionary<Direction, Room> NextRooms;
    }

    public int Level { get; private set; }

    public DungeonState CurrentState { get; private set; }

    public List<Room> Rooms { get; private set; }

    public DateTime DungeonCollapseTime { get; private set; }

    public DateTime DungeonUpgradeFinishTime { get; private set; }

    public DungeonsDB.DungeonInfo DungeonInfo { get; private set; }

    /// <summary>
    /// Requires Rooms to be set. Rooms is null while the dungeon is collapsed or upgrading.
    /// </summary>
    public Room FirstRoom { get { return Rooms[0]; } }

    public Room LastRoom { get; private set; }

    /// <summary>
    /// Maps each branch index to the room with RoomIdx 0 in that branch. The map is null whenever
    /// Rooms is null.
    /// </summary>
    public Dictionary<int, Room> Branches { get; private set; }

    /// <summary>
    /// Counts the branches whose first room is cleared, and is recomputed on every cache update.
    /// </summary>
    public int ClearedBrunchesCount { get; private set; }

    public Room GetBranchFirstRoom(int branchIdx)
    {
        return Branches.ContainsKey(branchIdx) ? Branches[branchIdx] : null;
    }

    /// <summary>
    /// Walks from the branch's first room through rooms that have exactly one exit, stopping when
    /// the walk leaves the branch, reaches roomIdx or hits a fork. For example, a branch chained 0,
    /// 1, 2 reaches room 2 in two steps. The branch must exist, because a missing branch gives a
    /// null start room.
    /// </summary>
    public Room GetRoom(int branchIdx, int roomIdx)
    {
        var room = GetBranchFirstRoom(branchIdx);
        while (room.BranchIdx == branchIdx && room.RoomIdx < roomIdx && room.NextRooms.Count == 1)
        {
            room = room.NextRooms.First().Value;
        }
        return (room.RoomIdx == roomIdx && room.BranchIdx == branchIdx) ? room : null;
    }

    /// <summary>
    /// Cached by HACK_UpdateCachedValues, so it can become stale once a deadline passes.
    /// </summary>
    private bool IsUpgradeAllowed;

    public enum DungeonState
    {
        Collapsed,
        Generated,
        Upgrading,
    }

    private const string jsonDungeonIdKeyString = "Id";
    private const string jsonLevelKeyString = "Level";
    private const string jsonCurrentStateKeyString = "State";
    private const string jsonDungeonCollapseTimeKeyString = "CollapseTime";
    private const string jsonDungeonUpgradeFinishTimeKeyString = "UpgradeFinishTime";
    private const string jsonRoomsKeyString = "Rooms";
    private const string jsonRoomCoordsXKeyString = "X";
    private const string jsonRoomCoordsYKeyString = "Y";
    private const string jsonRoomIdKeyString = "Id";
    private const string jsonRoomIndexKeyString = "RoomIdx";
    private const string jsonBranchIndexKeyString = "BranchIdx";
    private const string jsonRoomClearedKeyString = "Cleared";
    private const string jsonParentCheckpointRoomIdxKeyString = "Parent";
    private const string jsonRoomIsCheckpointKeyString = "IsCheckpoint";
    private const string jsonRoomIsLastKeyString = "IsLast";
    private const string jsonNextRoomsDirsArrayKeyString = "NextDirs";

    public bool CanUpgradeDungeon()
    {
        // Rechecks state and collapse time because the cached flag does not follow the clock.
        return IsUpgradeAllowed && CurrentState == DungeonState.Generated && DungeonCollapseTime > DateTime.Now;
    }

    public DungeonState GetCurrentState()
    {
        // Reports Collapsed once the relevant deadline has passed, even before HACK_Update has
        // actually collapsed the dungeon.
        return (CurrentState == DungeonState.Generated && DungeonCollapseTime <= DateTime.Now || CurrentState == DungeonState.Upgrading && DungeonUpgradeFinishTime <= DateTime.Now) ? DungeonState.Collapsed : CurrentState;
    }

    public int FinishUpgradingCost()
    {
        var timeLeft = UnityEngine.Mathf.CeilToInt((float)((DungeonUpgradeFinishTime - DateTime.Now).TotalSeconds));
        // Uses Level - 1 because HACK_UpgradeDungeon raises Level after taking the upgrade time
        // from the previous level.
        var fullTime = DungeonInfo.Levels[Level - 1].UpgradeTime;
        var proportion = 1f - UnityEngine.Mathf.Clamp01((float)timeLeft / (float)fullTime);
        // The cost scales with the share of time left. With a full time of 100 s, 25 s left and a
        // cost of 40, the proportion is 0.75 and the result is ceil(40 × 0.25) = 10.
        return UnityEngine.Mathf.CeilToInt(DungeonInfo.Levels[Level - 1].UpgradeCrystalsCost * (1f - proportion));
    }

    private void HACK_CollapseDungeon()
    {
        Rooms = null;
        CurrentState = DungeonState.Collapsed;
        HACK_UpdateCachedValues();
    }

    public DungeonInstance()
    {
    }

    /// <summary>
    /// A new dungeon starts collapsed with both deadlines set to now, and it has no rooms until
    /// HACK_ResetDungeon generates them.
    /// </summary>
    public static DungeonInstance HACK_CreateDungeonInstance(string dungeonId, int level = 0)
    {
        var inst = new DungeonInstance();
        inst.DungeonInfo = DungeonsDB.GetDungeonInfo(dungeonId);
        inst.CurrentState = DungeonState.Collapsed;
        inst.Rooms = null;
        inst.DungeonCollapseTime = DateTime.Now;
        inst.DungeonUpgradeFinishTime = DateTime.Now;
        inst.HACK_SetLevel(level);

        return inst;
    }

    public void HACK_SetLevel(int newLevel)
    {
        Level = newLevel;
        HACK_UpdateCachedValues();
    }

    /// <summary>
    /// Rebuilds all cached values from Rooms, Level and CurrentState, and must run after any of
    /// them changes. DungeonInfo must already be set.
    /// </summary>
    private void HACK_UpdateCachedValues()
    {
        Branches = null;
        LastRoom = null;
        ClearedBrunchesCount = 0;
        if (Rooms != null)
        {
            Branches = new Dictionary<int, Room>();
            foreach (var room in Rooms)
            {
                if (room.RoomIdx == 0)
                {
                    if(room.IsCleared)
                        ClearedBrunchesCount ++;
                    Branches.Add(room.BranchIdx, room);
                }
                if (room.IsLastRoom)
                {
                    LastRoom = room;
                }
            }
            // If no room is flagged last, the error is logged and upgrading stays disallowed.
            if (LastRoom == null)
            {
                UnityEngine.Debug.LogError("Can't find last room!");
            }
        }

        // An upgrade is allowed only when a next level exists, the dungeon is generated, not yet
        // past collapse time and has rooms, the last room exists and is cleared, and the current
        // level's required mission is empty or accomplished. Short-circuiting ensures LastRoom and
        // Levels[Level] are read only once the earlier checks pass.
        IsUpgradeAllowed = !(Level >= DungeonInfo.Levels.Count - 1 || !(CurrentState == DungeonState.Generated && DungeonCollapseTime > DateTime.Now && Rooms != null) || LastRoom == null) && LastRoom.IsCleared &&
            (String.IsNullOrEmpty(DungeonInfo.Levels[Level].RequiredMissionId) ||
             PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(DungeonInfo.Levels[Level].RequiredMissionId));
    }

    public void HACK_SetRooms(List<Room> rooms)
    {
        Rooms = rooms;
        HACK_UpdateCachedValues();
    }

    /// <summary>
    /// Applies expired deadlines by collapsing the dungeon. It changes state only when called.
    /// </summary>
    public void HACK_Update()
    {
        if (CurrentState == DungeonState.Generated)
        {
            if (DungeonCollapseTime <= DateTime.Now)
            {
                HACK_CollapseDungeon();
            }
        }
        else if (CurrentState == DungeonState.Upgrading)
        {
            if(DungeonUpgradeFinishTime <= DateTime.Now)
                HACK_CollapseDungeon();
        }
    }

    public void HACK_ResetDungeon()
    {
        HACK_CollapseDungeon();
        // If generation fails, the dungeon stays collapsed and has no new deadline.
        if (DungeonsGenerator.Instance.Generate(this))
        {
            CurrentState = DungeonState.Generated;
            // The collapse deadline is the current level's TimeToCollapse, counted in seconds from
            // now.
            DungeonCollapseTime = DateTime.Now.AddSeconds(DungeonInfo.Levels[Level].TimeToCollapse);
            HACK_UpdateCachedValues();
        }
    }

    /// <summary>
    /// Marks every room of the branch as cleared. The cache update that follows recounts the
    /// cleared branches from the rooms.
    /// </summary>
    public void HACK_SetBranchCleared(int branchIdx)
    {
        ClearedBrunchesCount++;
        foreach (var room in Rooms)
        {
            if(room.BranchIdx == branchIdx)
                room.IsCleared = true;
        }
        HACK_UpdateCachedValues();
    }

    public void HACK_UpgradeDungeon()
    {
        Rooms = null;
        CurrentState = DungeonState.Upgrading;
        // Reads the upgrade time of the current level before raising Level, and drops the rooms so
        // that no room is usable while upgrading.
        DungeonUpgradeFinishTime = DateTime.Now + TimeSpan.FromSeconds(DungeonInfo.Levels[Level].UpgradeTime);
        ++Level;
        HACK_UpdateCachedValues();
    }

    public void HACK_FinishUpgradingDungeon()
    {
        // Moves the deadline to now and collapses the dungeon at the new level, leaving no rooms
        // until it is reset.
        DungeonUpgradeFinishTime = DateTime.Now;
        HACK_CollapseDungeon();
        HACK_UpdateCachedValues();
    }

    public Dictionary<string, object> Serialize()
    {
        // Times are stored in server clock time, matching the conversion done in Deserialize.
        var serverTimeDiff = Connection.ConnectionManager.Instance.GetServerTime() - DateTime.Now;
        var result = new Dictionary<string, object>
        {
            {jsonDungeonIdKeyString, DungeonInfo.DungeonId}, 
            {jsonLevelKeyString, Level}, 
            {jsonCurrentStateKeyString, CurrentState.ToString()}, 
            {jsonDungeonCollapseTimeKeyString, (DungeonCollapseTime + serverTimeDiff).ToString()}, 
            {jsonDungeonUpgradeFinishTimeKeyString, (DungeonUpgradeFinishTime + serverTimeDiff).ToString()}, 
        };

        var roomsList = new List<Dictionary<string, object>>();
        if (Rooms != null)
        {
            foreach (var room in Rooms)
            {
                var roomDict = new Dictionary<string, object>
                {
                    {jsonRoomIdKeyString, room.RoomInfo.RoomId}, 
                    {jsonRoomIndexKeyString, room.RoomIdx}, 
                    {jsonBranchIndexKeyString, room.BranchIdx}, 
                    {jsonRoomCoordsXKeyString, room.Coords.X}, 
                    {jsonRoomCoordsYKeyString, room.Coords.Y}, 
                    {jsonRoomClearedKeyString, room.IsCleared}, 
                    {jsonRoomIsCheckpointKeyString, room.IsCheckpoint}, 
                    {jsonRoomIsLastKeyString, room.IsLastRoom}, 
                    {jsonParentCheckpointRoomIdxKeyString, room.ParentCheckpoint != null ? Rooms.IndexOf(room.ParentCheckpoint) : -1},
                };
                var dirsArray = new List<object>();
                // Only directions are saved. Deserialize finds the neighbor room from the
                // direction and this room's coordinates.
                foreach (var p in room.NextRooms.Keys)
                {
                    dirsArray.Add(p.ToString());
                }
                roomDict.Add(jsonNextRoomsDirsArrayKeyString, dirsArray);

                roomsList.Add(roomDict);
            }
        }
        result.Add(jsonRoomsKeyString, roomsList);

        return result;
    }

    public bool Deserialize(Dictionary<string, object> serializedObject)
    {
        // Rooms are cleared first so that the HACK_Update below runs without any old rooms.
        Rooms = null;

        var idStr = serializedObject[jsonDungeonIdKeyString] as string;
        DungeonInfo = DungeonsDB.GetDungeonInfo(idStr);
        Level = Utility.jsonReadInt(serializedObject, jsonLevelKeyString);
        CurrentState = Utility.jsonReadEnum<DungeonState>(serializedObject, jsonCurrentStateKeyString);
        var serverTimeDiff = Connection.ConnectionManager.Instance.GetServerTime() - DateTime.Now;
        // Each deadline is read only for the state that uses it, and otherwise set to now.
        if (CurrentState == DungeonState.Generated)
        {
            var collapseTimeStr = serializedObject[jsonDungeonCollapseTimeKeyString] as string;
            DungeonCollapseTime = DateTime.Parse(collapseTimeStr) - serverTimeDiff;
        }
        else
        {
            DungeonCollapseTime = DateTime.Now;
        }
        if (CurrentState == DungeonState.Upgrading)
        {
            var upgradeFinishTimeStr = serializedObject[jsonDungeonUpgradeFinishTimeKeyString] as string;
            DungeonUpgradeFinishTime = DateTime.Parse(upgradeFinishTimeStr) - serverTimeDiff;
        }
        else
        {
            DungeonUpgradeFinishTime = DateTime.Now;
        }
        // Collapses the dungeon now if the loaded deadline has already passed.
        HACK_Update();

        var rooms = new List<Room>();
        var serializedRooms = serializedObject[jsonRoomsKeyString] as List<object>;
        if (serializedRooms != null)
        {
            var nextRooms = new Dictionary<int, List<Direction>>();
            // The loop index is the room's position in the saved list, which is the index that
            // parent references use.
            for (int roomId = 0, roomsCount = serializedRooms.Count; roomId < roomsCount; roomId++)
            {
                var serializedRoom = serializedRooms[roomId] as Dictionary<string, object>;
                var roomInfoId = serializedRoom[jsonRoomIdKeyString] as string;
                var room = new Room();
                room.RoomInfo = DungeonInfo.Rooms[roomInfoId];
                room.RoomIdx = Utility.jsonReadInt(serializedRoom, jsonRoomIndexKeyString);
                room.BranchIdx = Utility.jsonReadInt(serializedRoom, jsonBranchIndexKeyString);
                room.Coords.X = Utility.jsonReadInt(serializedRoom, jsonRoomCoordsXKeyString, 0);
                room.Coords.Y = Utility.jsonReadInt(serializedRoom, jsonRoomCoordsYKeyString, 0);
                room.IsCleared = (bool)serializedRoom[jsonRoomClearedKeyString];
                room.IsCheckpoint = (bool)serializedRoom[jsonRoomIsCheckpointKeyString];
                room.IsLastRoom = (bool)serializedRoom[jsonRoomIsLastKeyString];
                var parentRoomId = Utility.jsonReadInt(serializedRoom, jsonParentCheckpointRoomIdxKeyString);
                // The parent is stored as its place in the room list, -1 for none, and must be a
                // room already read, since it looks into the list built so far.
                if (parentRoomId >= 0)
                {
                    room.ParentCheckpoint = rooms[parentRoomId];
                }
                rooms.Add(room);

                var nextRoomsDirsArray = serializedRoom[jsonNextRoomsDirsArrayKeyString] as List<object>;
                var nextRoomsDirs = new List<Direction>(nextRoomsDirsArray.Count);
                nextRoomsDirsArray.ForEach((str) => nextRoomsDirs.Add((Direction)Enum.Parse(typeof(Direction), str as string)));
                // Links are stored by list position and resolved only after every room exists,
                // since a neighbor can appear later in the list.
                nextRooms.Add(roomId, nextRoomsDirs);
            }

            foreach (var pair in nextRooms)
            {
                var room = rooms[pair.Key];
                room.NextRooms = new Dictionary<Direction, Room>();
                foreach (var dir in pair.Value)
                {
                    room.NextRooms.Add(dir, FindRoomAtCell(rooms, room.Coords.Move(dir)));
                }
            }
        }
        // With no saved rooms, Rooms stays null and the cached values reflect a dungeon without
        // rooms.
        if (rooms.Count > 0)
            HACK_SetRooms(rooms);

        // The method always returns true. Malformed input fails through exceptions instead.
        return true;
    }

    /// <summary>
    /// Finds a room by a linear search over its coordinates, and logs an error and returns null
    /// when no room occupies the cell.
    /// </summary>
    static private Room FindRoomAtCell(List<Room> rooms, CellCoord cell)
    {
        foreach (var room in rooms)
        {
            if (room.Coords.X == cell.X && room.Coords.Y == cell.Y)
                return room;
        }
        UnityEngine.Debug.LogError("Room not found at cell '" + cell.X + ":" + cell.Y + "'!");
        return null;
    }
}
