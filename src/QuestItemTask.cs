/*
 * Counts progress live from the inventory instead of using the stored value.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class QuestItemTask : QuestBaseTask {
	
	public QuestItemTask(TaskType tp, string key, JArray data) : base(tp, key, data) {

	}

	public override int GetProgress ()
	{
		// Recomputed on every call by summing the counts of all inventory items whose ItemId
		// equals Key, overwriting the value read from JSON.
		Progress = 0;
		foreach (var item in PlayerInfo.Inventory.Items) {
			if (item.Data.ItemId == Key) {
				Progress += item.Count;
			}
		}
		return Progress;
	}
}
