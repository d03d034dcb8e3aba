/*
 * Holds the numeric id of the mail to claim, and passes the handler to the base context.
 */
using UnityEngine;
using System;

namespace Connection
{
	public class ClaimMailContext : ConnectionHandlerContext
	{
		public readonly long MailId;

		public ClaimMailContext(long mailId, Action<ConnectionHandlerContext> handler): base(handler)
		{
			MailId = mailId;
		}
	}
}
