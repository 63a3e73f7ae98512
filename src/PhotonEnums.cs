/// <summary>
/// Options for the matchmaking rules of a random join.
/// </summary>
public enum MatchmakingMode : byte
{
    /// <summary>
    /// Fills up rooms (oldest first) to get players together as fast as possible. Default.
    /// </summary>
    /// <remarks>
    /// Makes most sense with MaxPlayers > 0 and games that can only start with a certain minimum player count.
    /// </remarks>
    FillRoom,

    /// <summary>
    /// Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.
    /// </summary>
    SerialMatching,

    /// <summary>
    /// Joins a (fully) random room. Expected properties must match but aside from this, any available room might be selected.
    /// </summary>
    RandomMatching
};

/// <summary>
/// Order of members sets their implicit values 0..4; inserting one shifts every later value.
/// </summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication,
}

/// <summary>
/// Byte-backed values are sent as-is; None uses 255 so it can never clash with a real provider
/// code.
/// </summary>
public enum CustomAuthenticationType : byte
{
	Custom = 0,
	Steam = 1,
	Facebook = 2,
	None = byte.MaxValue,
}

/// <summary>
/// Value 1 is deliberately absent; only 0 and 2 are defined, so a cast from an unknown byte gives
/// an unnamed value.
/// </summary>
public enum LobbyType : byte
{
	Default = 0,
	SqlLobby = 2,
}

public static class GUIPrefabName {
    public const string CRANE_DETAIL = "Prefabs/GUI/Menu/Panel_Crane_Detail";
}

/// <summary>
/// Implicit values 0..3 follow declaration order; keep new members at the end.
/// </summary>
internal enum JoinType
{
	CreateGame,
	JoinGame,
	JoinRandomGame,
    JoinOrCreateOnDemand,
}
