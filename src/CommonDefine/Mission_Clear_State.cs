namespace CommonDefine
{
	/// <summary>
	/// MissionData.is_clear as the server sends it: 0 not cleared, 1 cleared.
	/// </summary>
	public enum Mission_Clear_State
	{
		Is_Clear = 1,	// クリア済み
	}
}
