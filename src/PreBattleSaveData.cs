using UnityEngine;

/// <summary>
/// Values kept across the battle scene; scene starts in NULL.
/// </summary>
public class PreBattleSaveData
{
	public int 			m_quest_id			= 0;	/* クエストID */
	public int 			u_crane_id			= 0;	/* クレーンID */
	public Param.UserUnit	friend_user_unit	= null;	/* フレンドのユニット */
	public int 			helper_user_id		= 0;	/* ヘルパーのユーザID */
	
	public string		scenario_before		= string.Empty;	/* バトル前のシナリオ (^◎^) */
	public string		scenario_after		= string.Empty;	/* バトル後のシナリオ (^◎^) */
	
	
	public Part_Battle.eState scene		= Part_Battle.eState.NULL;	/* 現在どのフェーズにいます？的なアレ (^á^) */
	
	/// <summary>
	/// Defaults to 1, unlike the other counters, which start at 0.
	/// </summary>
	public int			party_num			= 1;		/* なんか増援数(^á^)/ */
	public int			m_mine_id			= 0;		/* マインID (^á^)/ */
	public int			friend_type			= 0;		/* フレンドタイプ (^á^)/ */
	
	public string		friend_name			= string.Empty;
	
}
