namespace CommonDefine
{
	/// <summary>
	/// Value of the room's "Step" property: 1 while players gather, 2 once the host has closed the
	/// room for battle (the numbers MenuScreen_GroupBattleEventStart writes).
	/// </summary>
	public enum Room_Prop_Step
	{
		Client	= 1,	// マッチング中
		Host	= 2,	// 入室締め切り、戦闘へ
	}
}
