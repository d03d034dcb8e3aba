namespace ConnectionLayer.Obsavo
{
    /// <summary>
    /// The "status" field of an Obsavo server response. Status "0" and "SUCCEED" both mean OK;
    /// any other status is read by name, and a name not listed here gives UNKNOWN_STATUS.
    /// CONNECTION_ERROR is set by the client itself when no valid response arrived.
    /// </summary>
    public enum ObsavoStatus
    {
        OK = 0,
        SUCCEED = OK,

        UNKNOWN_STATUS,
        CONNECTION_ERROR,
        BAD,
        ERROR,
        FAILED,
        NO_SESSION,
        PLAYER_NOT_SYNC,
        USER_EXISTS,
        WRONG_VERSION,
        HERO_NAME_BUSY,
        HERO_NAME_TOO_SHORT,
        NOT_ENOUGH_FRIEND_SLOTS,
        HERO_HAS_TOO_MANY_INVITIONS,
    }
}
