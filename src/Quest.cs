/*
 * Holds one quest read from server JSON: its state, expiry, policy, tasks, child quest ids and
 * rewards. It counts as completed when every task is complete and every listed quest is finished
 * in the active hero's quest table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Quest {
	private const string jsonQuestIdStr = "quest_id";
	private const string jsonStateStr = "state";
	private const string jsonExpireStr = "expire";
	private const string jsonTasksStr = "tasks";
	private const string jsonPolicyStr = "policy";
	private const string jsonQuestsStr = "quests";
	private const string jsonRewardsStr = "rewards";
	private const string jsonGuidStr = "guid";

	public string QuestId { get; private set; }
	public QuestState State { get; private set; }
	public DateTime Expire { get; private set; }
	/// <summary>
	/// Stays 0 when the JSON has no "guid".
	/// </summary>
	public int Guid;
	public List<QuestBaseTask> Tasks { get; private set; }
	public QuestPolicyFlags Policy { get; private set; }
	public List<string> Quests { get; private set; }
	public List<ItemsDB.RewardItemInfo> Rewards { get; private set; }

	#region Types declaration
	public enum QuestState
	{
		active,
		failed,
		finished
	}

	/// <summary>
	/// Values are 0, 1, 2 and 4, so Momental sits on its own bit.
	/// </summary>
	public enum QuestPolicyFlags
	{
		none,
		daily,
		special,
		Momental = 4
	}
	#endregion

	/// <summary>
	/// Picks the class built for each task type; only item tasks get QuestItemTask, which counts
	/// inventory. Every class listed needs a constructor taking (TaskType, string, JArray), which
	/// Activator looks up.
	/// </summary>
	private static readonly Dictionary<QuestBaseTask.TaskType, Type> TaskTypesDict = new Dictionary<QuestBaseTask.TaskType, Type> {
		{QuestBaseTask.TaskType.item, typeof(QuestItemTask)},
		{QuestBaseTask.TaskType.mission, typeof(QuestBaseTask)},
		{QuestBaseTask.TaskType.kill, typeof(QuestBaseTask)},
		{QuestBaseTask.TaskType.bs, typeof(QuestBaseTask)},
	};

	/// <summary>
	/// 24 * 60 * 60 = 86400.
	/// </summary>
	public const int OneDaySeconds = 24 * 60 * 60;

	/// <summary>
	/// Reads a quest as the server sends it: "state" is a QuestState name, "expire" a date,
	/// "policy" the QuestPolicyFlags value, "quests" the ids of the quests this one groups,
	/// "rewards" objects with ItemId, Count and Rarity (as a number), and "tasks" an object of
	/// task type names, each an object of task keys to [count, progress, missionId].
	/// </summary>
	public Quest(JToken data)
	{
		QuestId = data[jsonQuestIdStr].Value<string>();
		State = Utility.EnumFromString(data[jsonStateStr].Value<string>(), QuestState.active);
		Expire = DateTime.Parse(data[jsonExpireStr].Value<string>());
		Policy = (QuestPolicyFlags)data[jsonPolicyStr].Value<int>();
		Guid = data[jsonGuidStr] != null ? data[jsonGuidStr].Value<int>() : 0;

		Tasks = new List<QuestBaseTask>();
		var tasks = data[jsonTasksStr] as JObject;
		if (tasks != null) {
			foreach (var typePair in tasks) {
				// Enum.Parse is case-sensitive here and throws on an unknown type name.
				var taskType = (QuestBaseTask.TaskType)Enum.Parse(typeof(QuestBaseTask.TaskType), typePair.Key);
				foreach (var taskPair in (JObject)typePair.Value) {
					// Example: "tasks": {"kill": {"boss": [5, 2, "m3"]}} yields one QuestBaseTask
					// of type kill, key "boss", Count 5 and progress 2.
					Tasks.Add((QuestBaseTask)Activator.CreateInstance(TaskTypesDict[taskType], taskType, taskPair.Key, (JArray)taskPair.Value));
				}
			}
		}

		Quests = new List<string>();
		var quests = data[jsonQuestsStr] as JArray;
		if (quests != null) {
			foreach (var quest in quests) {
				Quests.Add(quest.Value<string>());
			}
		}

		Rewards = new List<ItemsDB.RewardItemInfo>();
		var rewards = data[jsonRewardsStr] as JArray;
		if (rewards != null) {
			foreach (var reward in rewards) {
				Rewards.Add(new ItemsDB.RewardItemInfo {
					ItemId = reward["ItemId"].Value<string>(),
					Count = reward["Count"].Value<int>(),
					Rarity = (ItemsDB.Rarity)reward["Rarity"].Value<int>(),
				});
			}
		}
	}

	public void Progress()
	{
	}

	/// <summary>
	/// With no tasks and no child quests, the quest counts as completed.
	/// </summary>
	public bool IsCompleted()
	{
		foreach (var task in Tasks)
		{
			if (!task.IsCompleted()) {
				return false;
			}
		}

		foreach (var quest in Quests)
		{
			if (PlayerInfo.ActiveHero.Quests[quest].State != QuestState.finished) {
				return false;
			}
		}

		return true;
	}
}
