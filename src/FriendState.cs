using System;

/// <summary>
/// User connection state.
/// </summary>
[Flags]
[Serializable]
public enum FriendState
{
    /// <summary>
    /// Flags combine by OR: incoming with outcoming gives 0x06.
    /// </summary>
    unknown = 0x00,   // Default state, we are not sure whether we are friends. 

    mutual = 0x01,    // Mutual friendship.

    incoming = 0x02,  // This user has invited us to be a friend.

    outcoming = 0x04, // We invited this user to be a friend.

    recommended = 0x08// This user is recommended for invitation.
}
