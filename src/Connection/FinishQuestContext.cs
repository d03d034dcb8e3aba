/*
 * Holds the quest id string for one quest request, and passes the handler to the base context.
 */
using System;
using UnityEngine;

namespace Connection
{
	public class FinishQuestContext : ConnectionHandlerContext
	{
		public readonly string QuestId;
		
		public FinishQuestContext(string questId, Action<ConnectionHandlerContext> handler): base(handler)
		{
			QuestId = questId;
		}
	}
}
