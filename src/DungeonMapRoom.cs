/*
 * Sets up one room marker on the dungeon map from a room record and forwards clicks to the popup.
 * Init works out a status of cleared, available or locked, then turns on only the icons that match
 * both that status and the room kind: start cell, last room, checkpoint or plain room.
 * OnButtonClick reports the callback and branch index that Init stored, so Init must run first.
 */
using UnityEngine;
using System;

public class DungeonMapRoom : MonoBehaviour
{
    /// <summary>
    /// Picks which icon variant shows; start rooms have no locked icon, so a locked start room
    /// shows none.
    /// </summary>
    private enum RoomStatus
    {
        Cleared = 0,
        Available,
        Locked
    }

    public UILabel DifficultyLabel;
    public GameObject AvailableRoomButton;
    public GameObject ClearedStartIcon;
    public GameObject AvailableStartIcon;
    public GameObject ClearedRoomIcon;
    public GameObject AvailableRoomIcon;
    public GameObject DisabledRoomIcon;
    public GameObject ClearedCheckpointIcon;
    public GameObject AvailableCheckpointIcon;
    public GameObject DisabledCheckpointIcon;
    public GameObject ClearedLastRoomIcon;
    public GameObject AvailableLastRoomIcon;
    public GameObject DisabledLastRoomIcon;

    private Action<int> OnClickDelegate;
    /// <summary>
    /// Reported on click in place of the room's own index, so every room of a branch selects the
    /// same branch.
    /// </summary>
    private int BranchIndex;

    public void Init(DungeonInstance.Room room, Action<int> onClickDelegate)
    {
        BranchIndex = room.BranchIdx;
        DifficultyLabel.text = room.RoomInfo.Difficulty.ToString();
        OnClickDelegate = onClickDelegate;

        // Cleared takes precedence; an uncleared room is available when it has no parent
        // checkpoint or that checkpoint is cleared, and locked otherwise.
        RoomStatus status = room.IsCleared ? RoomStatus.Cleared : (room.ParentCheckpoint == null || room.ParentCheckpoint.IsCleared ? RoomStatus.Available : RoomStatus.Locked);

        // The kind checks run in order, so cell (0, 0) counts as the start even if it is also
        // flagged as last room or checkpoint. Every branch writes all eleven icons, so only those
        // for this kind and status stay on.
        if (room.Coords.X == 0 && room.Coords.Y == 0)
        {
            ClearedStartIcon.SetActive(status == RoomStatus.Cleared);
            AvailableStartIcon.SetActive(status == RoomStatus.Available);
            ClearedRoomIcon.SetActive(false);
            AvailableRoomIcon.SetActive(false);
            DisabledRoomIcon.SetActive(false);
            ClearedCheckpointIcon.SetActive(false);
            AvailableCheckpointIcon.SetActive(false);
            DisabledCheckpointIcon.SetActive(false);
            ClearedLastRoomIcon.SetActive(false);
            AvailableLastRoomIcon.SetActive(false);
            DisabledLastRoomIcon.SetActive(false);
        }
        else if (room.IsLastRoom)
        {
            ClearedStartIcon.SetActive(false);
            AvailableStartIcon.SetActive(false);
            ClearedRoomIcon.SetActive(false);
            AvailableRoomIcon.SetActive(false);
            DisabledRoomIcon.SetActive(false);
            ClearedCheckpointIcon.SetActive(false);
            AvailableCheckpointIcon.SetActive(false);
            DisabledCheckpointIcon.SetActive(false);
            ClearedLastRoomIcon.SetActive(status == RoomStatus.Cleared);
            AvailableLastRoomIcon.SetActive(status == RoomStatus.Available);
            DisabledLastRoomIcon.SetActive(status == RoomStatus.Locked);
        }
        else if (room.IsCheckpoint)
        {
            ClearedStartIcon.SetActive(false);
            AvailableStartIcon.SetActive(false);
            ClearedRoomIcon.SetActive(false);
            AvailableRoomIcon.SetActive(false);
            DisabledRoomIcon.SetActive(false);
            ClearedCheckpointIcon.SetActive(status == RoomStatus.Cleared);
            AvailableCheckpointIcon.SetActive(status == RoomStatus.Available);
            DisabledCheckpointIcon.SetActive(status == RoomStatus.Locked);
            ClearedLastRoomIcon.SetActive(false);
            AvailableLastRoomIcon.SetActive(false);
            DisabledLastRoomIcon.SetActive(false);
        }
        else
        {
            ClearedStartIcon.SetActive(false);
            AvailableStartIcon.SetActive(false);
            ClearedRoomIcon.SetActive(status == RoomStatus.Cleared);
            AvailableRoomIcon.SetActive(status == RoomStatus.Available);
            DisabledRoomIcon.SetActive(status == RoomStatus.Locked);
            ClearedCheckpointIcon.SetActive(false);
            AvailableCheckpointIcon.SetActive(false);
            DisabledCheckpointIcon.SetActive(false);
            ClearedLastRoomIcon.SetActive(false);
            AvailableLastRoomIcon.SetActive(false);
            DisabledLastRoomIcon.SetActive(false);
        }

        // The clickable button appears only on an available room whose RoomIdx is 0, so a branch
        // can be picked only there.
        AvailableRoomButton.SetActive(status == RoomStatus.Available && room.RoomIdx == 0);
    }

    public void OnButtonClick()
    {
        // Does nothing if Init never supplied a callback.
        if (OnClickDelegate != null)
            OnClickDelegate(BranchIndex);
    }
}
