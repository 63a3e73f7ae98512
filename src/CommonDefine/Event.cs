/*
 * Declares event ranking status codes and ranking type codes in one enum, plus the event cost
 * type, whose only member is stamina (1).
 */
namespace CommonDefine
{
	public enum Ev_Ranking_Define
	{

         Ev_Ranking_Status_Close                     = 0                 //ランキング終了
        ,Ev_Ranking_Status_Open                      = 1                 //ランキング順位表示中
        ,Ev_Ranking_Status_Updating                  = 2                 //ランキング集計中
        ,Ev_Ranking_Status_Last_Updating             = 3                 //ランキング集計中（報酬期限前ランキング集計中）
        ,Ev_Ranking_Status_Result                    = 4                 //ランキング集計完了

        ,Ev_Ranking_Type_Colosseum_Pvp               = 1    //コロシアム
        ,Ev_Ranking_Type_Group_Battle                = 2    //団体戦
	}

	/// <summary>
	/// イベント消費コストタイプ
	/// </summary>
	public enum Ev_Consume_Cost_Type
	{
		Ev_Consume_Cost_Type_Stamina		= 1
	}

}
