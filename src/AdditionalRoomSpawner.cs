/*
 * Holds a spawner's settings and a room index on a scene object.
 */
using UnityEngine;

public class AdditionalRoomSpawner : MonoBehaviour
{
    public SpawnerInfo Info;
    public int RoomIdx;
}
