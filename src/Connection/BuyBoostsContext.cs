/*
 * Holds a set of boost scroll types and a friend profile for one boost purchase, and passes the
 * handler to the base context.
 */
using System;
using System.Collections.Generic;

namespace Connection
{
	public class BuyBoostsContext : ConnectionHandlerContext
	{
		/// <summary>
		/// The caller's set is stored by reference, so later changes to it show here.
		/// </summary>
		public readonly HashSet<HeroStats.ScrollType> Boosts;
		public readonly FriendProfile Henchman;

		public BuyBoostsContext(HashSet<HeroStats.ScrollType> boosts, FriendProfile hench, Action<ConnectionHandlerContext> handler)
			: base(handler)
		{
			Boosts = boosts;
			Henchman = hench;
		}
	}
}
