/// <summary>
/// シナリオコマンドの種類
/// </summary>
public enum eScenarioCommand
{
	// 画面制御
	CreateBG		= 0,
	WaitFadeIn		= 1,
	WaitTap			= 2,
	WaitTime		= 3,
	ShakeAll		= 4,
	ShakeBG			= 5,
	PlayBGM			= 6,
	StopBGM			= 7,
	PlaySE			= 8,
	StopSE			= 9,
	FadeScreen		= 10,
	SetLayer		= 11,
	SetText			= 12,
	ScalingBG		= 13,

	// キャラクター制御
	CreateCharacter = 100,
	/// <summary>
	/// Character commands start at 100, leaving 14 to 99 unused. A value below 100 is therefore a
	/// screen command and 100 or above a character command.
	/// </summary>
	SpeakCharacter	= 101,
	MoveCharacter	= 102,
	ShakeCharacter	= 103,
	JumpCharacter	= 104,
	ChangeMien		= 105,
	ScalingCharacter	= 106,
	FadeCharacter	= 107,
	DisplayEffect	= 108,
	CreateEnemy		= 109,
	SwitchShadow	= 110,
	CreateImage		= 111,
}

/// <summary>
/// BGM
/// </summary>
public enum eBgm
{
	/// <summary>
	/// BGM names take implicit values from 0 in listed order, so inserting a name shifts every
	/// later value.
	/// </summary>
	b_bgm1 = 0,
	b_bgm2,
	b_bgm3,
	b_bgm4,
	b_bgm5,
	b_bgm6,
	b_bgm7,
	b_bgm8,
	s_bgm1,
	s_bgm2,
	s_bgm3,
	s_bgm4,
	s_bgm5,
	m_bgm1,
	/// <summary>
	/// Max equals the number of BGM entries (14), since the values run from 0 to 13 before it. It
	/// is not a track.
	/// </summary>
	Max,
}

/// <summary>
/// SE
/// </summary>
public enum eSe
{
	/// <summary>
	/// Sound names count up implicitly from 0, so reordering or inserting an entry renumbers
	/// everything after it.
	/// </summary>
	b_jg1 = 0,
	b_jg1_gameover,
	b_jg2,
	b_jg3,
	b_jg4,
	b_se1,
	b_se2,
	b_se3,
	b_se4,
	b_se5,
	b_se6,
	b_se7,
	b_se8,
	b_se9,
	b_se10,
	b_se11,
	b_se12,
	b_se13,
	b_se14,
	b_se15,
	b_se16,
	b_se17,
	b_se18,
	b_se19,
	b_se20,
	b_se21,
	b_se22,
	b_se23,
	b_se24,
	b_se25,
	b_se26,
	b_se27,
	b_se28,
	b_se29,
	b_se30,
	b_se31,
	b_se32,
	b_se33,
	b_se34,
	b_se35,
	b_se36,
	b_se37,
	b_se38,
	b_se39,
	b_se40,
	b_se41,
	b_se42,
	b_se43,
	b_se44,
	b_se45,
	b_se46,
	b_se47,
	b_se48,
	b_se49,
	b_se50,
	b_se51,
	b_se52,
	b_se53,
	b_se54,
	c_jg1,
	c_jg2,
	c_se1,
	c_se2,
	c_se3,
	c_se4,
	g_jg1,
	g_jg2,
	g_se1,
	g_se2,
	g_se3,
	h_jg1,
	h_jg2,
	h_jg3,
	k_jg1,
	k_jg2,
	k_jg3,
	k_jg4,
	r_jg1,
	s_se1,
	s_se3,
	s_se4,
	s_se5,
	/// <summary>
	/// Max equals the number of sound entries (82), since the values run from 0 to 81 before it.
	/// </summary>
	Max,
}
