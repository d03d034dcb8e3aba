/*
 * Tracks a hero's per-mission completion state and dungeon instances, answers unlock and
 * progression queries against MissionsDB, and converts the whole record to and from nested
 * string-keyed dictionaries. Mission progress sits in a private map keyed by mission id, and
 * dungeon instances sit in a public map keyed by dungeon id. On save, both maps are written into
 * one flat dictionary. On load, each key is looked up in MissionsDB to decide whether its entry
 * becomes a DungeonInstance or a MissionProgressInfo. Completion times are kept in local clock
 * time in memory and shifted by the server-minus-local offset on save and back on load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class HeroCampaignInfo
{
    public class MissionProgressInfo
    {
        public bool IsAccomplished = false;
        /// <summary>
        /// MinValue marks no recorded completion; Serialize writes it without applying the clock
        /// offset.
        /// </summary>
        public DateTime LastAccomplishedDateTime = DateTime.MinValue;

        /// <summary>
        /// Produces two entries, with the time written by ToString and later read back by
        /// DateTime.Parse. For example, if the server is two hours ahead, a local 10:00 completion
        /// is stored as 12:00.
        /// </summary>
        public Dictionary<string, object> Serialize()
        {
            Dictionary<string,object> serializedObj = new Dictionary<string, object>();
            serializedObj["IsAccomplished"] = IsAccomplished;
            // Stored in server clock time, matching the conversion done in Deserialize.
            DateTime storedDateTime = LastAccomplishedDateTime == DateTime.MinValue ? LastAccomplishedDateTime :
                LastAccomplishedDateTime + (Connection.ConnectionManager.Instance.GetServerTime() - DateTime.Now);
            serializedObj["LastAccomplishedDateTime"] = storedDateTime.ToString();
            return serializedObj;
        }

        /// <summary>
        /// Returns false and leaves the fields untouched if either key is absent. The offset is
        /// measured at load time, so a stored 12:00 with the server two hours ahead becomes 10:00
        /// local.
        /// </summary>
        public bool Deserialize(Dictionary<string, object> source)
        {
            if (!source.ContainsKey("IsAccomplished") || !source.ContainsKey("LastAccomplishedDateTime"))
                return false;

            IsAccomplished = (bool)source["IsAccomplished"];
            TimeSpan diff = Connection.ConnectionManager.Instance.GetServerTime() - DateTime.Now;
            var dateStr = source["LastAccomplishedDateTime"] as string;
            this.LastAccomplishedDateTime = DateTime.Parse(dateStr) - diff;

            return true;
        }
    }

    /// <summary>
    /// A mission with no entry here reads as not accomplished, with a MinValue completion time.
    /// </summary>
    Dictionary<string, MissionProgressInfo> heroProgress = new Dictionary<string, MissionProgressInfo>();
    public Dictionary<string, DungeonInstance> Dungeons = new Dictionary<string, DungeonInstance>();

    #region Get\Set
    public bool IsMissionAccomplished(string missionId)
    {
        return heroProgress.ContainsKey(missionId) ? heroProgress[missionId].IsAccomplished : false;
    }

    /// <summary>
    /// Applies the same parent rule as IsUnlocked and also requires an exact tier match. An unknown
    /// id yields false without logging.
    /// </summary>
    public bool IsMissionAvailableOnTier(string missionId, int tier)
    {
        MissionsDB.MissionInfo info = MissionsDB.Instance.GetMissionInfo(missionId);

        bool res = (info != null && info.Tier == tier && 
            (string.IsNullOrEmpty(info.ParentMissionId) || this.IsMissionAccomplished(info.ParentMissionId)));
        return res;
    }

    public DateTime LastMissionAccomplishedDateTime(string missionId)
    {
        return heroProgress.ContainsKey(missionId) ? heroProgress[missionId].LastAccomplishedDateTime : DateTime.MinValue;
    }

    /// <summary>
    /// An unknown id is logged and treated as locked. A mission with no parent is always unlocked.
    /// </summary>
    public bool IsUnlocked(string missionId)
    {
        MissionsDB.MissionInfo info = MissionsDB.Instance.GetMissionInfo(missionId);
        if (info == null)
        {
            Debug.LogError("Mission '" + missionId + "' not found in DB!");
            return false;
        }

        if (string.IsNullOrEmpty(info.ParentMissionId))
            return true;

        return IsMissionAccomplished(info.ParentMissionId);
    }

    /// <summary>
    /// Returns the highest tier among unlocked missions, or 0 when none is unlocked. For example,
    /// with tiers 1, 2 and 3 where the tier-3 mission's parent is unfinished, the result is 2.
    /// </summary>
    public int GetLastUnlockedTier()
    {
        int maxTier = 0;

         List<MissionsDB.MissionInfo> allMissions = MissionsDB.Instance.GetAllMissions();
         foreach (MissionsDB.MissionInfo mission in allMissions)
         {
             // The inner if is the body of this one, so the unlock check only runs for tiers above
             // the current maximum.
             if (mission.Tier > maxTier)
             if (string.IsNullOrEmpty(mission.ParentMissionId) || IsMissionAccomplished(mission.ParentMissionId))
             {
                 maxTier = mission.Tier;
             }
         }

        return maxTier;
    }

    /// <summary>
    /// Picks the unlocked survival mission with the highest RecommendedCp. If none is unlocked, it
    /// falls back to the survival mission with the lowest RecommendedCp. On ties, the first one met
    /// is kept.
    /// </summary>
    public string GetLastSurvivalMission()
    {
        List<MissionsDB.MissionInfo> allMissions = MissionsDB.Instance.GetAllMissions();

        MissionsDB.MissionInfo lastMission = null;
        MissionsDB.MissionInfo firstMission = null;
        foreach (MissionsDB.MissionInfo mission in allMissions)
        {
            if (mission.MissionType == MissionsDB.MissionType.Survival)
            {
                if (lastMission == null || mission.RecommendedCp > lastMission.RecommendedCp)
                {
                    if (string.IsNullOrEmpty(mission.ParentMissionId) || IsMissionAccomplished(mission.ParentMissionId))
                    {
                        lastMission = mission;
                    }
                }

                if (firstMission == null || mission.RecommendedCp < firstMission.RecommendedCp)
                {
                    firstMission = mission;
                }
            }
        }
        // With no survival missions at all, firstMission stays null and this dereference throws.
        return lastMission != null ? lastMission.MissionId : firstMission.MissionId;
    }

    /// <summary>
    /// Starts at the first start mission and, while the current mission is accomplished, steps to
    /// its first campaign-type successor. It returns the first unfinished mission, or the last one
    /// reached when no campaign successor remains.
    /// </summary>
    public string GetLastCampaignMission(int tier = -1)
    {
        if (StatsDB.StartMissions.Count < 1)
        {
            return null;
        }

        MissionsDB.MissionInfo mission = MissionsDB.Instance.GetMissionInfo(StatsDB.StartMissions[0]);

        while (true)
        {
            var isMissionAccomplished = IsMissionAccomplished(mission.MissionId);

            if (!isMissionAccomplished) break;

            var isHaveNextMission = false;

            foreach (MissionsDB.MissionInfo currInfo in mission.NextMissions)
            {
                if (currInfo.MissionType == MissionsDB.MissionType.Campaign || currInfo.MissionType == MissionsDB.MissionType.CampaignMiniboss || currInfo.MissionType == MissionsDB.MissionType.CampaignBoss)
                {
                    mission = currInfo;
                    isHaveNextMission = true;
                    break;
                }
            }

            if (!isHaveNextMission) break;
        }

        return mission.MissionId;
    }

    /// <summary>
    /// The completion event fires before the state changes, even when accomplished is false.
    /// Clearing the flag keeps the previous timestamp.
    /// </summary>
    public void HACK_SetMissionAccomplished(string missionId, bool accomplished)
    {
		GameEvents.OnMissionComplete(missionId);

        MissionProgressInfo progressInfo = heroProgress.ContainsKey(missionId) ? heroProgress[missionId] : null;
        if (progressInfo == null)
        {
            progressInfo = new MissionProgressInfo();
            heroProgress.Add(missionId, progressInfo);
        }

        progressInfo.IsAccomplished = accomplished;

        if (accomplished)
        {
            progressInfo.LastAccomplishedDateTime = DateTime.Now;
        }
    }
    #endregion

    #region Save\Load
    /// <summary>
    /// Mission and dungeon entries share one dictionary, so a dungeon id equal to a mission id
    /// makes Add throw.
    /// </summary>
    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> serializedObj = new Dictionary<string, object>();

        foreach (KeyValuePair<string, MissionProgressInfo> progress in heroProgress)
        {
            serializedObj.Add(progress.Key, progress.Value.Serialize());
        }

        foreach (DungeonInstance progress in Dungeons.Values)
        {
            serializedObj.Add(progress.DungeonInfo.DungeonId, progress.Serialize());
        }

        return serializedObj;
    }

    /// <summary>
    /// Both maps are replaced up front. A non-dictionary value ends the load with false and keeps
    /// the entries read so far. Unknown ids are skipped, and the nested Deserialize results are
    /// ignored.
    /// </summary>
    public bool Deserialize(Dictionary<string, object> serializedObject)
    {
        heroProgress = new Dictionary<string, MissionProgressInfo>();
        Dungeons = new Dictionary<string, DungeonInstance>();
        foreach (var progressPair in serializedObject)
        {
            Dictionary<string, object> source = progressPair.Value as Dictionary<string, object>;
            if (source == null)
            {
                Debug.LogWarning("Mission '" + progressPair.Key + "' progress info is broken! (skipped)");
                return false;
            }
            MissionsDB.MissionInfo mission = MissionsDB.Instance.GetMissionInfo(progressPair.Key);
            if (mission == null)
            {
                Debug.LogWarning("Mission '" + progressPair.Key + "' not found in DB! (skipped)");
                continue;
            }

            if (mission.GameType == MissionsDB.GameType.Dungeon)
            {
                    DungeonInstance info = new DungeonInstance();
                    info.Deserialize(source);
                    // The dungeon is keyed by the id it deserialized, not by the entry's key.
                    Dungeons.Add(info.DungeonInfo.DungeonId, info);
            }
            else
            {
                MissionProgressInfo mpi = new MissionProgressInfo();
                mpi.Deserialize(source);
                heroProgress.Add(progressPair.Key, mpi);
            }
        }

        return true;
    }
    #endregion
}
