// Stand-in for Photon's PhotonPlayer, Room, RoomOptions and TypedLobby (Photon networking): the
// local player and the room it made on this machine, keeping the custom properties that are set.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    /// <summary>-1 outside a room; the actor number (1, the first) inside one.</summary>
    public int ID { get; internal set; } = -1;
    public Hashtable customProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet) { customProperties.Merge(propertiesToSet); }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public string name { get; internal set; }
    public bool open { get; set; } = true;
    public int playerCount { get { return players.Count; } }
    public Hashtable customProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet) { customProperties.Merge(propertiesToSet); }
}

public class RoomOptions
{
    public int maxPlayers;
    public Hashtable customRoomProperties;
    /// <summary>Kept for a lobby listing; alone, no one lists rooms.</summary>
    public string[] customRoomPropertiesForLobby;
}

/// <summary>The lobby a room is listed in; only the default lobby is used (its LobbyType is src's own enum).</summary>
public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
