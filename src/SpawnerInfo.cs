using UnityEngine;

/// <summary>
/// A spawn point of a room, matched by Name against a pack member's spawner ids. An enemy appears at
/// Position, may play a spawn animation there and, with a Target, walks in to it.
/// </summary>
[System.Serializable]
public class SpawnerInfo
{
    public string Name;
    public Transform Position;
    public Transform Target;

    public string SpawnAnimationName;
    public string SpawnAnimationSortingLayer;
    public int SpawnAnimationOrderInLayer;
    public CharacterDirection SpawnAminationDirection = CharacterDirection.Right;

    /// <summary>
    /// Time.timeSinceLevelLoad of the last spawn here; the spawn controller keeps a second between
    /// two spawns at one point.
    /// </summary>
    [System.NonSerialized]
    public float LastSpawnedTime = float.MinValue;
}
