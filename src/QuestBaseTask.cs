/*
 * Holds one quest task with a target count and stored progress. Completion compares progress with
 * the count, and subclasses may compute progress themselves.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

public class QuestBaseTask {
	public TaskType Type;
	public string Key;
	public int Count;
	public string MissionId;
	protected int Progress;

	public QuestBaseTask(TaskType tp, string key, JArray data) {
		Type = tp;
		Key = key;
		Count = data [0].Value<int>();
		Progress = data [1].Value<int>();
		MissionId = data [2].Value<string>();
	}

	public enum TaskType
	{
		item,
		mission,
		kill,
		bs,
	}

	/// <summary>
	/// A Count of 0 or less is complete at once.
	/// </summary>
	public virtual bool IsCompleted ()
	{
		return (GetProgress () >= Count);
	}

	public virtual int GetProgress ()
	{
		return Progress;
	}

}
