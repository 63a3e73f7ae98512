namespace CommonDefine
{
    /// <summary>
    /// コロシアム結果
    /// </summary>
    public enum Colosseum_Define
    {
        //通常の対戦

        //引き分け（両者の与ダメが同点かつ、1撃破も0）
        Colosseum_Battle_Result_None            = 0

        //勝ち
        ,Colosseum_Battle_Result_Win            = 1
        //負け
        ,Colosseum_Battle_Result_Lose           = 2
        //引き分け（両者の与ダメが同点
        ,Colosseum_Battle_Result_Draw           = 3
        //ランクが自分より高い対戦相手に勝利
        ,Colosseum_Battle_Result_Upper_Rank_Win = 4

        //団体戦

        //1位勝利
        ,Colosseum_Battle_Result_Group_Win_1St = 101
        //2位勝利
        ,Colosseum_Battle_Result_Group_Win_2Nd = 102
        //3位勝利
        ,Colosseum_Battle_Result_Group_Win_3Rd = 103
        //1位敗北
        ,Colosseum_Battle_Result_Group_Lose_1St = 111
        //2位敗北
        ,Colosseum_Battle_Result_Group_Lose_2Nd = 112
        //3位敗北
        ,Colosseum_Battle_Result_Group_Lose_3Rd = 113

        //マッチング種類

        //ランダム
        ,Matching_Type_Collation_Order_Avg_Party_Lv = 1
        //パスワード
        ,Matching_Type_Private_Word                = 2
        //団体戦パスワード
        ,Matching_Type_Group_Battle_Private_Word   = 3
        ,Matching_Type_From_Server_Ids             = 4
        ,Matching_Type_Group_Battle_From_Server_Ids    = 5
        ,Matching_Type_Event_From_Server_Ids       = 6
        ,Matching_Type_Event_Group_Battle_From_Server_Ids  = 7
        ,Matching_Type_Event_Private_Word          = 8
        ,Matching_Type_Event_Group_Battle_Private_Word = 9

        //マッチングステップ
        ,Matching_Step_Matching    = 1
        ,Matching_Step_Confirming   = 2
        ,Matching_Step_Agreed       = 3

        //コロシアムマッチングメニュー
        ,Colosseum_Matching_Menu_Random     = 0
        ,Colosseum_Matching_Menu_Keyword    = 1
    }
}
