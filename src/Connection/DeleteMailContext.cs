/*
 * Holds the numeric id of the mail to delete, and passes the handler to the base context.
 */
using UnityEngine;
using System;

namespace Connection
{
	public class DeleteMailContext : ConnectionHandlerContext
	{
		public readonly long MailId;

		public DeleteMailContext(long mailId, Action<ConnectionHandlerContext> handler): base(handler)
		{
			MailId = mailId;
		}
	}
}
