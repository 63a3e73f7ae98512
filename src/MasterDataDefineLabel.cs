/// <summary>
/// Labels for master data values that the server sends as plain ints (Param.EventData.event_type,
/// Param.EvRankingInfo.status); compared with those ints directly, so they are int constants.
/// </summary>
public class MasterDataDefineLabel
{
	// イベント種別
	public static class EventType
	{
		public const int OPEN_RANKING = 61;		// コロシアムランキング開催
	}

	// ランキング状態 (Ev_Ranking_Status_* と同じ値)
	public static class EvRankingStatus
	{
		public const int NONE			= 0;	// ランキングなし
		public const int CAN_PLAY		= 1;	// 挑戦可能
		public const int PLAYED			= 2;	// 挑戦済み(集計中)
		public const int CAN_INCENTIVE	= 3;	// 報酬期限前の集計中
		public const int INCENTIVE		= 4;	// 集計完了、報酬
	}
}
