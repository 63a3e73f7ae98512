namespace CommonDefine
{
	/// <summary>
	/// Photon player property "phase" during colosseum matching: 0 while matching, 1 once matched
	/// (the numbers MenuScreen_Colosseum writes).
	/// </summary>
	public enum MatchingPhase
	{
		startMatching	= 0,	// マッチング中
		matched			= 1,	// マッチング成立
	}
}
