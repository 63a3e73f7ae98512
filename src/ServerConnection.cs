/// <summary>
/// Enum of "well known" server connections used in PUN.
/// </summary>
public enum ServerConnection
{
    /// <summary>Using this server (address) connects you to the Photon Master Server which in turn redirects to Game Servers.</summary>
	MasterServer,
    GameServer,
    NameServer };

/// <summary>
/// Values are not in declaration order: au is 5 and none is 4, so value 4 is none rather than the
/// fifth region.
/// </summary>
public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp,
    au = 5,
    none = 4,
}
