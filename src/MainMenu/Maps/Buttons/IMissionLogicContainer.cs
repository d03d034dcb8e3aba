namespace MainMenu.Maps.Buttons
{
    /// <summary>
    /// The state of one mission on the map, as its button shows it.
    /// </summary>
    public interface IMissionLogicContainer
    {
        string MissionId { get; }

        /// <summary>
        /// The mission's record in MissionsDB.
        /// </summary>
        MissionsDB.MissionInfo Source { get; }

        bool Avaible { get; }

        bool Completed { get; }

        /// <summary>
        /// Seconds until the mission can be played again; 0 when there is no wait.
        /// </summary>
        int TimeToRepeat { get; }
    }
}
