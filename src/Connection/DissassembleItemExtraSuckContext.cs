/*
 * Holds a disassembly guid string for a follow-up request, and passes the handler to the base
 * context.
 */
using UnityEngine;

namespace Connection
{
	public class DissassembleItemExtraSuckContext : ConnectionHandlerContext
	{
		/// <summary>
		/// The same kind of string as DisassembleItemContext.DisassembleGuid, passed in here at
		/// construction.
		/// </summary>
		public readonly string DisassembleGuid;

		public DissassembleItemExtraSuckContext(string disassembleGuid, System.Action<ConnectionHandlerContext> handler) : base(handler)
		{
			DisassembleGuid = disassembleGuid;
		}
	}
}
