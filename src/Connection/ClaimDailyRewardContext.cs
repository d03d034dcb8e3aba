/*
 * Carries no data of its own; it only forwards the handler to the base context.
 */
using UnityEngine;
using System;

namespace Connection
{
	public class ClaimDailyRewardContext : ConnectionHandlerContext
	{
		public ClaimDailyRewardContext(Action<ConnectionHandlerContext> handler) : base(handler)
		{
		}
	}
}
