/*
 * Holds a mission id plus a start-data slot that the constructor leaves empty, and passes the
 * handler to the base context.
 */
using UnityEngine;

namespace Connection
{
	public class StartMissionContext : ConnectionHandlerContext
	{
		public readonly string MissionId;
		/// <summary>
		/// This is not readonly and is not set here, so it stays at its default until other code
		/// assigns it.
		/// </summary>
		public GameLoader.StartMissionData StartMissionData;

		public StartMissionContext(string missionId, System.Action<ConnectionHandlerContext> handler): base(handler)
		{
			MissionId = missionId;
		}
	}
}
