/*
 * Serializable container holding one mission's identifier string.
 */
using UnityEngine;

[System.Serializable]
public class MissionInfo
{
    public string id;
}
