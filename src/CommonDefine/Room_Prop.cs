namespace CommonDefine
{
	/// <summary>
	/// Photon room property keys; the member names are the keys, sent with ToString().
	/// </summary>
	public enum Room_Prop
	{
		Type,	// コロシアム タイプ
		Value,	// 用途
		Step,	// ルームの状態 (Room_Prop_Step)
	}
}
