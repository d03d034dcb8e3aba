/*
 * Adds a target item guid and a crystals flag to the item-guid context, which here holds the
 * source item.
 */
using UnityEngine;

namespace Connection
{
	public class InheritItemsContext : ItemOperationContext
	{
		public readonly int TargetItemGuid;
		public readonly bool WithCristalls;
		
		/// <summary>
		/// sourceItemGuid becomes the inherited ItemGuid; targetItemGuid is stored separately in
		/// TargetItemGuid.
		/// </summary>
		public InheritItemsContext(int sourceItemGuid, int targetItemGuid, bool withCristalls, System.Action<ConnectionHandlerContext> handler): base(sourceItemGuid, handler)
		{
			TargetItemGuid = targetItemGuid;
			WithCristalls = withCristalls;
		}
	}
}
