namespace CommonDefine
{
	/// <summary>
	/// Keys for CraneSkill.IsShield: each enemy skill that a crane shield can block owns one decimal
	/// digit of the crane skill value (1 poison, 10 poison ball, 100 puni ball, 1000 weight down,
	/// 10000 power down, 100000 fever down, 1000000 fever stop, 10000000 skill reset), as the
	/// Enemy_Skill_* classes pass them.
	/// </summary>
	public enum SkillMiss
	{
		Poison		= 1,			// 毒
		BanFdown	= 100000,		// フィーバーダウン無効
		BanFstop	= 1000000,		// フィーバーストップ無効
		BanReset	= 10000000,		// スキルリセット無効
	}
}
