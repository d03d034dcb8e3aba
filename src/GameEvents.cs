/*
 * Static hub that lets one system raise game events and others subscribe to them; each public
 * method forwards its id to the matching event.
 */
using System;

// Just pass values from one part of system to another
public static class GameEvents {

	public static event Action<string> OnMissionCompleteDelegates;
	public static event Action<string> OnQuestClaimedDelegates;

	public static event Action<string> OnLevelUpDelegates;
	public static event Action<string> OnEnemyKilledDelegates;

	/// <summary>
	/// Skips the call when nothing is subscribed, since invoking a null delegate would throw.
	/// </summary>
	static void callHandler<T>(Action<T> handler, T value) {
		if (null != handler) {
			handler(value);
		}
	}

	public static void OnMissionComplete (string missionId) {
		callHandler<string>(OnMissionCompleteDelegates, missionId);
	}

	public static void OnQuestClaimed(string questId) {
		callHandler<string>(OnQuestClaimedDelegates, questId);
	}

	public static void OnLevelUp()
	{
		// Level-up has no id to pass, so handlers receive an empty string.
		callHandler<string>(GameEvents.OnLevelUpDelegates, string.Empty);
	}

	public static void OnEnemyKilled(string enemyId)
	{
		callHandler<string>(GameEvents.OnEnemyKilledDelegates, enemyId);
	}
}
