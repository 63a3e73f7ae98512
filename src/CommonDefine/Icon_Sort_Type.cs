namespace CommonDefine
{
	/// <summary>
	/// Ids given to icon-only user units that are not owned units. Negative, so they never meet a
	/// server-issued id and are skipped where real units are listed.
	/// </summary>
	public enum Icon_Sort_Type
	{
		Egg = -1,	// 卵（ボーナス報酬の表示用）
	}
}
