/*
 * Hides or shows the fog sprites over each mission. Awake groups every SpriteRenderer under a
 * piece's Parent by its MissionId, and SetCleared deactivates them for a cleared mission and
 * reactivates them otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Common.States;
using UnityEngine;

public class TierMapWarFog : MonoBehaviour
{
    [System.Serializable]
    public class WarFogPiece
    {
        public string MissionId;
        public GameObject Parent;
    }

    public List<WarFogPiece> Pieces = new List<WarFogPiece>();

    private Dictionary<string, List<SpriteRenderer>> AllMissions = new Dictionary<string, List<SpriteRenderer>>();

    private void Awake()
    {
        foreach (var p in Pieces)
        {
            // Two pieces with the same MissionId make Dictionary.Add throw here.
            AllMissions.Add(p.MissionId, new List<SpriteRenderer>(p.Parent.GetComponentsInChildren<SpriteRenderer>()));
        }
    }

    private IEnumerator SetClearedAnimated(string missionId, bool cleared)
    {
        SetCleared(missionId, cleared);
        yield return 0;
    }

    public void SetCleared(string missionId, bool cleared)
    {
        // Unknown mission ids are ignored.
        if (AllMissions.ContainsKey(missionId))
        {
            foreach (var s in AllMissions[missionId])
            {
                s.gameObject.SetActive(!cleared);
            }
        }
    }
}
