namespace CommonDefine {
    /**
     * マスタ定義.
     */

    public enum General_Event_Type {
        General_Event_Type_None = 0,
        General_Event_Type_Gacha_Unit_Special = 1,
        General_Event_Type_Gacha_Crane_Special = 2,
        General_Event_Type_Quest_Guerrilla = 11,
        General_Event_Type_Quest_Spaned = 12,
        General_Event_Type_Quest_Present = 13,
        General_Event_Type_Quest_Weekly = 14,
        General_Event_Type_Quest_Dropup = 15,
        General_Event_Type_Powerup_Greatsccess = 21,
        General_Event_Type_Cranelab_Scrapdown = 31,
        General_Event_Type_Cranelab_Belldown = 32,
        General_Event_Type_Cranelab_Mix_Belldown = 33,
        General_Event_Type_Mine_Costdown = 41,
        General_Event_Type_Mine_Dropup = 42,
        General_Event_Type_Mine_Spaned = 43,
        General_Event_Type_Mine_Present = 44,
        General_Event_Type_Mine_Daily = 45,
        General_Event_Type_Shop_Corestone_Bonus = 51,
        General_Event_Type_Colosseum_Ranking = 61,
        General_Event_Type_Colosseum_Ranking_Guerrilla = 62
    }

	/// <summary>
	/// Values run 1 through 17 with no zero, so a default-initialised field of this type matches no
	/// banner.
	/// </summary>
	public enum Home_Banner_Type 
	{
		/// <summary>
		/// These are stored numbers, so an existing value must never be renumbered; add new banners
		/// at the end.
		/// </summary>
		Home_Banner_Type_Gacha_Monster				= 1, // ガチャ(モンスター)
		Home_Banner_Type_Gacha_Crane				= 2, // ガチャ(クレーン)
		Home_Banner_Type_Dungeon_New_Event			= 3, // 期間限定ダンジョン（新規）
		Home_Banner_Type_Dungeon_Day				= 4, // 期間限定ダンジョン（曜日）
		Home_Banner_Type_Dungeon_Present			= 5, // 期間限定ダンジョン（プレゼント）
		Home_Banner_Type_Unit_Upgrade				= 6, // モンスター強化
		Home_Banner_Type_Mine_Costdown				= 7, // 鉱山おねだりキャンペーン
		Home_Banner_Type_Mine_Itemup				= 8, // 鉱山重複キャンペーン
		Home_Banner_Type_Mine_Limit_Areaup			= 9, // 鉱山天井キャンペーン
		Home_Banner_Type_Labo_Scrap_Usedown			= 10, // ラボ(初級者クエスト)
		Home_Banner_Type_Labo_Bell_Usedown			= 11, // ラボ(中級者クエスト)
		Home_Banner_Type_Labo_Scrap_Bell_Usedown	= 12, // ラボ(上級者クエスト)
		Home_Banner_Type_Gacha_Battle_Monster 		= 13, // ガチャ(バトルで使えるモンスター)
		Home_Banner_Type_Open_Ranking				= 14, // コロシアム期間中お知らせ
		Home_Banner_Type_Shop_On_Sale				= 15, // ショップ
        Home_Banner_Type_Gacha_Stepup_Monster       = 16, // ガチャ引けば引くほど(モンスター)
		Home_Banner_Type_Gacha_Stepup_Crane         = 17, // ガチャ引けば引くほど(クレーン)
    }

	/// <summary>
	/// Ids 1 and 2 are single stones. From 3 on, each tier has five attribute variants, so id = 3 +
	/// (tier - 3) * 5 + (attribute - 1). For example, tier 4 with attribute 3 gives 3 + 5 + 2 = 10.
	/// </summary>
	public enum Item_Data 
	{
		Evolution_Stone_1_Id = 1, // 強化石1
		Evolution_Stone_2_Id = 2, // 強化石2
		Evolution_Stone_3_1_Id = 3, // 強化石3_1属性
		Evolution_Stone_3_2_Id = 4, // 強化石3_2属性
		Evolution_Stone_3_3_Id = 5, // 強化石3_3属性
		Evolution_Stone_3_4_Id = 6, // 強化石3_4属性
		Evolution_Stone_3_5_Id = 7, // 強化石3_5属性
		Evolution_Stone_4_1_Id = 8, // 強化石4_1属性
		Evolution_Stone_4_2_Id = 9, // 強化石4_2属性
		Evolution_Stone_4_3_Id = 10, // 強化石4_3属性
		Evolution_Stone_4_4_Id = 11, // 強化石4_4属性
		Evolution_Stone_4_5_Id = 12, // 強化石4_5属性
		Evolution_Stone_5_1_Id = 13, // 強化石5_1属性
		Evolution_Stone_5_2_Id = 14, // 強化石5_2属性
		Evolution_Stone_5_3_Id = 15, // 強化石5_3属性
		Evolution_Stone_5_4_Id = 16, // 強化石5_4属性
		Evolution_Stone_5_5_Id = 17 // 強化石5_5属性
    }

    // Leader_Skill.
	public enum Leader_Skill
	{
		/// <summary>
		/// Zero means no skill, so a default value is already a valid empty skill.
		/// </summary>
		Leader_Skill_None = 0, // スキル無し.
		Leader_Skill_Attackup = 1, // 属性攻撃アップ.
		Leader_Skill_Attackup_Upper = 2, // 属性攻撃アップ_優.
		Leader_Skill_Attackup_Downer = 3, // 属性攻撃アップ_劣.
		Leader_Skill_Feverattackup = 4, // フィーバー属性攻撃アッ.
		Leader_Skill_Feverattackup_Upper = 5, // フィーバー攻撃_優.
		Leader_Skill_Feverattackup_Downer = 6 , // フィーバー攻撃_劣.
		Leader_Skill_Deffup = 7, // DEFアップ.
		Leader_Skill_Deffup_Upper = 8, // 防御力アップ_優.
		Leader_Skill_Deffup_Downer = 9, // 防御力アップ_劣.
		Leader_Skill_Hpup = 10, // HPアップ.
		Leader_Skill_Weakdamageup = 11, // 弱点属性ダメージアップ.
		Leader_Skill_Powerdownheal = 12, // 与えたダメージ回復.
		Leader_Skill_Healtoattack = 13, // 回復した分の属性攻撃.
		Leader_Skill_Chaintoattack = 14, // 連鎖数分の属性攻撃力アップ.
		Leader_Skill_Feverpromotion = 15, // フィーバー確率上昇.
		Leader_Skill_Bellup = 16, // ベルドロップUP.
		Leader_Skill_Experienceup = 17, // 経験値アップ.
		Leader_Skill_Healup = 18, // 回復力アップ.
		Leader_Skill_Cranepowerup = 19, // クレーン攻撃力アップ.
		Leader_Skill_Craneweightup = 20, // クレーン重量アップ.
		Leader_Skill_Menu_Powerup = 21, // メニュー攻撃力アップ.
        Leader_Skill_Weakdamageup_Upper = 22, // 弱点属性ダメージ_優
		Leader_Skill_Weakdamageup_Downer = 23, // 弱点属性ダメージ_劣
		Leader_Skill_Healup_Upper = 24, // 回復力アップ_優
		Leader_Skill_Healup_Downer = 25, // 回復力アップ_劣
		Leader_Skill_Cranepowerup_Upper = 26, // クレーン攻撃力アップ_優
		Leader_Skill_Cranepowerup_Downer = 27, // クレーン攻撃力アップ_劣
		Leader_Skill_Craneweightup_Upper = 28, // クレーン重量アップ_優
		Leader_Skill_Craneweightup_Downer = 29, // クレーン重量アップ_劣
		Leader_Skill_Feverpromotion_Upper = 30, // フィーバー確率_優
		Leader_Skill_Feverpromotion_Downer = 31, // フィーバー確率_劣
		/// <summary>
		/// This one entry combines two effects, so code that switches on single effects must handle
		/// it separately.
		/// </summary>
		Leader_Skill_Mix_Skill = 32, // 攻撃力UP&回復力UP(別定義)
	};

	// Mail状態.
	public enum Mail_Status
	{
		/// <summary>
		/// Zero marks deletion, so a default-initialised status reads as deleted rather than
		/// unread.
		/// </summary>
		Mail_Status_Delete = 0, // 削除.
		Mail_Status_No_Read = 1, // 未開封.
		Mail_Status_Read = 2, // 開封済み.
		Mail_Status_No_Recieve = 3, // 未取得.
		Mail_Status_Recieve = 4, // 取得済み.
		Mail_Status_No_Protect = 5, // プレゼント・アイテム未保護.
		Mail_Status_Protect = 6, // プレゼント・アイテム保護中.
	}
	
	// Mail種別.
	public enum Mail_Type 
	{
		/// <summary>
		/// Zero is the trash state, not a real type, so a default value places a mail in the trash.
		/// </summary>
		Mail_Type_None = 0, // ゴミ箱内.
		Mail_Type_Present = 1, // プレゼント.
		Mail_Type_Message = 2, // メッセージ.
	}

	// Mine_Define.
	public enum Mine_Define 
    {
		// マス状態.
		Mine_Status_Null = 0, // 未取得.
		/// <summary>
		/// The members below reuse values from other groups. Mine_Status_New,
		/// Mine_Log_Status_Fullclear, Mine_Event_Type_Special_Point and Mine_Type_Normal all equal
		/// 1, so casting a number back to this enum cannot tell the groups apart.
		/// </summary>
		Mine_Status_New = 1, // 取得直後.

		// ログステータス.
		Mine_Log_Status_Not_Clear = 0, // ゴールしていない.
    	Mine_Log_Status_Fullclear = 1, // ゴール 重複した場合
		Mine_Log_Status_Dropout = 2, // ゴール 取得した場合
		Mine_Log_Status_Non_Item = 3, // ゴール アイテムが無かった場合
		Mine_Log_Status_Not_Open_Point = -1, // 解放していないポイントの取得
		Mine_Log_Status_Not_Found_Logs_From_Result = -2, // Resultのログデータ
		Mine_Log_Status_Invalid_Item = -3, // 無効なアイテムかどうか
		Mine_Log_Status_Invalid_Item_Pattern_Num = -4, // 0 or 1のアイテムパターンかどうか
		Mine_Log_Status_Logs_Data_Difference = -5, // ログデータに不正なデータがある
		/// <summary>
		/// The value -127 sits apart from the run -1 to -5 and matches Quest_Log_Status_Error_Skip.
		/// </summary>
		Mine_Log_Status_Error_Skip = -127, // クリアしてなくて、鉱脈を使ってスキップをしようとしたログ

		// イベント種別.
		Mine_Event_Type_None = 0, // 無し.
		Mine_Event_Type_Special_Point = 1, // 特別ポイント.
		Mine_Event_Type_Reserve_Up = 2, // 重複率アップ.
		Mine_Event_Type_Cost_Down = 3, // キーアチーブメント確率アップ.
		Mine_Event_Type_Daily = 4, // デイリーボーナスイベント.
		/// <summary>
		/// Mine_Type_Normal and Mine_Type_Unit equal Mine_Event_Type_Special_Point and
		/// Mine_Event_Type_Reserve_Up.
		/// </summary>
		Mine_Type_Normal = 1, // 鉱山
		Mine_Type_Unit = 2 // 育成場所
	}

	// Mission_Define.
	public enum Mission_Define
	{
		/// <summary>
		/// Zero means no mission, so a default value is treated as empty.
		/// </summary>
		Mission_Type_Null = 0, // 無い
		Mission_Type_Tutorial_Clear = 1, // チュートリアルクエストクリア
		Mission_Type_Quest_Clear = 2, // メインクエストクリア
		Mission_Type_Total_Login_Count = 3, // 通算ログイン回数
		Mission_Type_Login_Bonus = 4, // ログインボーナス(通算日数)
		Mission_Type_Colosseum_Win_Count = 5, // コロシアム勝利回数
		Mission_Type_Invitation_Count = 6, // 招待完了数
		Mission_Type_Rank = 7, // ランク到達
		Mission_Type_Hq_Lv = 8, // 本部Lv到達
		Mission_Type_Crane_Lab_Lv = 9, // ラボ(クレーン)Lv到達
		Mission_Type_Mine_Lv = 10, // 鉱石Lv到達
		Mission_Type_Material_Lab_Lv = 11, // ラボ(進化)Lv到達
		Mission_Type_Colosseum_Lv = 12, // コロシアムLv到達
		Mission_Type_Inherit_Code_Make = 13, // 引き継ぎコード作成
		Mission_Type_Bonus_Challenge_Complete = 14, //ボーナスチャレンジ 完了回数～回
		Mission_Type_MultiPartyPlayDays = 15, // 協力プレイ日数
	}


    // Normal_Skill.
	public enum Normal_Skill
	{
		Battleunitskill_None = 0, // 無し.
		Battleunitskill_Powerupunit = 1, // 生存ユニットの攻撃力アップ.
		Battleunitskill_Powerupelement = 2, // 属性攻撃力アップ.
		Battleunitskill_Powerupbydefeatenemy = 3, // 倒される度に攻撃力(Hp)アップ.
		Battleunitskill_Supportelement = 4, // 加入後属性与攻撃UP.
		Battleunitskill_Heal = 5, // 時間経過で回復.
		Battleunitskill_Defenseup = 6, // 生存ユニットの防御力アップ.
		Battleunitskill_Supporthealing = 7, // 加入後回復UP.
		Battleunitskill_Dietunit = 8, // 死亡したら加入から退場させるスキル.
		Battleunitskill_Scaledownunit = 9, // 渦判定縮小スキル.
		Battleunitskill_Poison = 10, // 毒スキル.
		Battleunitskill_Connective = 11, // 自然回復スキル.
		Battleunitskill_Displaycatchpoint = 12, // キャッチ範囲表示スキル.
		Battleunitskill_Spreadattack = 13, // 限界せずに全員攻撃できるスキル.
		Battleunitskill_Suicideattack = 14, // 自分のHPを削って属性攻撃補正をかけるスキル.
		Battleunitskill_Hpreferenceattack = 15, // 現在HPによって属性攻撃補正をかけるスキル.上が1種で通常下が5種の計6種定義
		Battleunitskill_Hpabsorb = 16, // ダメージを吸収して与えた属性ダメージの分のHPを回復するスキル.
		Battleunitskill_Summonbomb = 17, // 爆弾ボールを落とすボール(ユニット)を召喚するスキル.
		Battleunitskill_Summonhealball = 18, // 回復ボールを落とすボール(ユニット)を召喚するスキル.
		Battleunitskill_Summonconnectionball = 19, // 接続ボールを落とすボール(ユニット)を召喚するスキル.
		Battleunitskill_Summonpowerstone = 20, // クレーンパワーストーンボールを落とすボール(ユニット)を召喚するスキル.
		Battleunitskill_Summonweightstone = 21, // クレーン耐久値ストーンボールを落とすボール(ユニット)を召喚するスキル.
		Battleunitskill_Summonshuffleball = 22, // ボールを入れ替えるスキル.
		Battleunitskill_Summongiantball = 23, // でかくなるボールの出現.
		Battleunitskill_Summoncontrollball = 24, // 操作できるボールの出現.
		Battleunitskill_Percentageattack = 25, // 倒した相手の残りHPの最大Nパーセントを攻撃力に加算する
		Battleunitskill_Feverpromotion = 26, // フィーバー発生率UP.
		Battleunitskill_Enemyturnextension = 27, // 相手ターン延長.
		Battleunitskill_Penetration = 28, // 属性攻撃貫通.
		Battleunitskill_Perfectshield = 29, // 完全ガード.
		Battleunitskill_Summonweightdown = 30, // クレーン重量低下ストーン.
		Battleunitskill_Summonscaledown = 31, // ユニットの判定縮小ストーン.
		Battleunitskill_Summonconnective = 32, // 自然系回復低下球.
		Battleunitskill_Suicidegravity = 33 // 属性攻撃後引力ボール.(中宙撃自爆フェス用)
	}

	// Object_Create_Reason_Type 所持個数増加理由.
	public enum Object_Create_Reason_Type
	{
		/// <summary>
		/// Codes 100 and 200 are far from the 0-11 run, which keeps room for ordinary reasons to
		/// grow without colliding with them.
		/// </summary>
		Create_Reason_Unknown = 0, // ベルド.
		Create_Reason_Init = 1, // createして取ってきた時.
		Create_Reason_Drop = 2, // モンスタードロップ.
		Create_Reason_Evolution = 3, // 進化.
        Create_Reason_Gacha = 4, // ガチャ.
        Create_Reason_Present = 5, // プレゼントボックス.
        Create_Reason_Mission_Clear = 6, // ミッションクリア.
        Create_Reason_Material_Lab = 7, // 素材研究所で出る進化石
        Create_Reason_Mine_Drop = 8, // ユニットドロップ所持数増加先.
        Create_Reason_Bonus_Challenge = 9, // ボーナスチャレンジ.
        Create_Reason_Exchange_Item = 10, // ドロップ交換所で出る進化石.
        Create_Reason_Daily_Mission_Clear = 11, // デイリーミッションクリア.
        // 事前登録アプリ.
        Create_Reason_Pre_Regist_App = 100,
		// チュートリアル.
		Create_Reason_Tutorial = 200
	}
	
	// 所持数減少理由.
	public enum Object_Delete_Reason_Type
	{
		/// <summary>
		/// This enum uses the same 100 and 200 spacing as Object_Create_Reason_Type, so matching
		/// create and delete reasons share a number.
		/// </summary>
		Delete_Reason_Unknown = 0, // ベルド.
		Delete_Reason_Sell = 1, // 売却.
		Delete_Reason_Evolution = 2, // 進化.
		Delete_Reason_Use_Upgrade = 3, // 素材研究所で使用する進化石
		// 事前登録.
		Delete_Reason_Pre_Regist_App_Unselect = 100,
		// チュートリアル.
		Delete_Reason_Tutorial_Unselect = 200
	}

	// プレゼントBOX_Type.
	public enum Object_Type_Data
	{
		/// <summary>
		/// Values start at 1, so zero never names an object type.
		/// </summary>
		Object_Type_Core_Stone = 1,
		Object_Type_Evolution_Stone = 2,
		Object_Type_Bell = 3,
		Object_Type_Friend_Point = 4,
		Object_Type_Scrap = 5,
		Object_Type_Unit = 6,
		Object_Type_Crane = 7,
		Object_Type_Ticket = 8,
		Object_Type_Unit_Egg = 9,
        Object_Type_Crane_Capsule = 10
	}

	// PeriodType_Define.
	public enum Period_Type
	{
		/// <summary>
		/// Values 1 to 7 run Monday to Sunday, which does not match System.DayOfWeek, where Sunday
		/// is 0. Converting between them needs an explicit mapping: Sunday gives 7, and every other
		/// day keeps its own number.
		/// </summary>
		Period_Type_All = 0,		// 常時
		Period_Type_Repeat_Monday = 1, // 毎週月曜日
		Period_Type_Repeat_Tuesday = 2, // 毎週火曜日
		Period_Type_Repeat_Wednesday = 3, // 毎週水曜日
		Period_Type_Repeat_Thursday = 4, // 毎週木曜日
		Period_Type_Repeat_Friday = 5, // 毎週金曜日
		Period_Type_Repeat_Saturday = 6, // 毎週土曜日
		Period_Type_Repeat_Sunday = 7, // 毎週日曜日
		/// <summary>
		/// Values 10 to 12 are fixed time windows. 11000 stands far outside both runs.
		/// </summary>
		Period_Type_Guerrilla_07_09 = 10, // ゲリラ 07-09
		Period_Type_Guerrilla_12_14 = 11, // ゲリラ 12-14
		Period_Type_Guerrilla_18_20 = 12, // ゲリラ 18-20
		Period_Type_Ranking_Play_Open = 11000, // ランキング的なイベントの結果発表までの待ち受けなどを出す用
	}

	// Quest_Battle_Item.
	public enum Quest_Battle_Item
	{
		Quest_Battle_Item_Heal = 1, // 回復.
		Quest_Battle_Item_Chain = 2, // 連鎖.
		Quest_Battle_Item_Weightdown = 3, // 重量ダウン.
		Quest_Battle_Item_Scaledown = 4, // 縮小.
		Quest_Battle_Item_Connective = 5, // 自然回復.
		Quest_Battle_Item_Bomb_N = 6, // 爆撃_N
		Quest_Battle_Item_Cranepower = 7, // クレーン強化.
		Quest_Battle_Item_Craneweight = 8, // クレーン重さ増.
		Quest_Battle_Item_Shuffle = 9, // ボール入れ替え
		Quest_Battle_Item_Touchmove = 10, // 長押し移動
		Quest_Battle_Item_Unitgiant = 11, // ユニット巨大化
		Quest_Battle_Item_Noaction = 12, // 行動停止
		Quest_Battle_Item_Poison = 13, // 毒状態.
		Quest_Battle_Item_Bomb_F = 14, // 爆撃_F(六法)
		Quest_Battle_Item_Bomb_G = 15, // 爆撃_G(ガリレオ)
		Quest_Battle_Item_Bomb_W = 16, // 爆撃_W(歯車)
        Quest_Battle_Item_Bomb_L = 17, // 爆撃_L(スライム)
        Quest_Battle_Item_Bomb_D = 18, // 爆撃_D(伯爵)
    }

	// Quest_Event_Type.
	public enum Quest_Event_Type
	{
		Quest_Event_Type_Normal = 0,		// 通常時
		Quest_Event_Type_Droprate_Up = 1, // ドロップ率アップ
		Quest_Event_Type_Present = 2,
	}
	
	// クエストログステータス.
	public enum Quest_Log_Status 
	{
		/// <summary>
		/// Start is zero, so a log with no status set reads as started, not as an error.
		/// </summary>
		Quest_Log_Status_Start = 0, // スタート(精算は終了しているが、ゲーム開始はしていない場合).
		Quest_Log_Status_Clear = 1, // クリア.
		Quest_Log_Status_Continue = 2, // コンティニュー.
		Quest_Log_Status_Gameover = 3, // ゲームオーバー.
		Quest_Log_Status_Giveup = 4, // リトライ.
		/// <summary>
		/// Negative values are rejections. -1 to -4 are checks before play, and -10 to -14 are
		/// checks on the result.
		/// </summary>
		Quest_Log_Status_Not_Found_Start_Log = -1, // スタートログが見つからない.
		Quest_Log_Status_Invalid_Quest = -2, // 未解放のクエストで来た.
		Quest_Log_Status_Unclear_Pre_Quest = -3, // 前提クエストをクリアしていなくて来た.
		Quest_Log_Status_Stamina_Not_Enough = -4, // スタミナが足りないのに来た.
		
		Quest_Log_Status_Invalid_Exp = -10, // リザルトの獲得経験値が無効.
		Quest_Log_Status_Invalid_Bell = -11, // リザルトの獲得ベルドが無効.
		Quest_Log_Status_Invalid_Item_Num = -12, // リザルトの獲得アイテム数が無効.
		Quest_Log_Status_Invalid_Item = -13, // リザルトの獲得アイテムが無効.
		Quest_Log_Status_Diff_Item_From_Start = -14, // リザルトの獲得したアイテムが抽選結果と違う.
		
		Quest_Log_Status_Error_Skip = -127 // クリアしてないのにスキップをしようとしたログ
	}
	
	// クエストステータス.
	public enum Quest_Status 
	{
		/// <summary>
		/// Values increase with progress, so a comparison such as "status at least Clear" covers
		/// both Clear and Complete.
		/// </summary>
		Quest_Status_Not_Open = 0, // 未開放.
		Quest_Status_New = 1, // 開封直後.
		Quest_Status_Lose = 2, // 負けた.
		Quest_Status_Clear = 3, // 勝った.
		Quest_Status_Complete = 4 // 完全勝利.
	}

	// Race_Type.
	public enum Race_Type
	{
		/// <summary>
		/// Zero means none, and 99 is set apart from the regular races 1 to 10.
		/// </summary>
		Race_Type_None = 0,			// 無し
		Race_Type_Beast = 1,			// 獣
		Race_Type_Plant = 2,			// 植物
		Race_Type_Bard = 3,			// 音楽
		Race_Type_Aquatic = 4,		// 水族
		Race_Type_Machine = 5,		// 機械
		Race_Type_Matter = 6,			// 物質
		Race_Type_Undead = 7,			// アンデット
		Race_Type_Dragon = 8,			// 竜
		Race_Type_God = 9,				// 神
		Race_Type_Devil = 10,			// 悪魔

		Race_Type_Special = 99
	}

	// Slayer_Define.
	public enum Slayer_Define
	{
		/// <summary>
		/// Unit values 1 to 3 and crane values 1 to 2 overlap. Crane_Hp equals Unit_Attack and
		/// Crane_Deff equals Unit_Rankingpoint, so the target kind must be known separately.
		/// </summary>
		Slayer_Define_Type_Unit_Attack = 1,
		Slayer_Define_Type_Unit_Rankingpoint = 2,
		Slayer_Define_Type_Unit_Droprate = 3,	// 交換アイテムの発生率補正
		Slayer_Define_Type_Crane_Hp = 1,
		Slayer_Define_Type_Crane_Deff = 2
	}

	// 卵種別.
	public enum Unit_Egg_Type
	{
		/// <summary>
		/// Values rise with rarity, starting at 1.
		/// </summary>
		Unit_Egg_Type_Normal = 1,		// 通常
		Unit_Egg_Type_Rare = 2,			// レア
		Unit_Egg_Type_High_Rare = 3,		// 高レア
		Unit_Egg_Type_Super_Rare = 4		// 超レア
	}

	// ユニットサイズ.
	public enum Unit_Size
	{
		/// <summary>
		/// Sizes 0 to 3 are in ascending order and can be used as an index. None is 99, so it lies
		/// outside any four-entry range.
		/// </summary>
		Unit_Size_S = 0, // 小.
		Unit_Size_M = 1, // 中.
		Unit_Size_L = 2, // 大.
		Unit_Size_Xl = 3, // 超大.
		Unit_Size_None	 = 99 // 無し.
	}

	// Unit状態.
	public enum Unit_Status
	{
		/// <summary>
		/// Status values are spaced apart, so 100 and 127 stay clear of the ordinary states 0 to 2.
		/// </summary>
		Unit_Status_Nomal	= 0, // 何もしていない.
		Unit_Status_New	= 1, // 開封直後.
		Unit_Status_Used	= 2, // 使われている.
		Unit_Status_Pre_Regist_App_Select	= 100, // 事前登録.
		Unit_Status_Delete	= 127 // 削除.
	}

	// Unit種別.
	public enum Unit_Type
	{
		/// <summary>
		/// Zero is the normal unit, so a default value reads as Normal.
		/// </summary>
		Unit_Type_Normal = 0, // 通常.
		Unit_Type_Powerup = 1, // 強化.
		Unit_Type_Levelup = 2, // レベル上げ.
		Unit_Type_Bell = 3, // ベルド紹介.
		Unit_Type_Limit_Break = 4 // 限界突破.
	}

	// Webview_Type.
	public enum Webview_Type
	{
		/// <summary>
		/// Values run from 0 to 11 with no gaps, so they can index a twelve-entry table.
		/// </summary>
		Webview_Support = 0, // サポート用.
		Webview_Terms = 1,
		Webview_Policy = 2,
		Webview_Settlement = 3,
		Webview_Law = 4,
		Webview_Credit = 5,
		Webview_Copyright = 6,
		Webview_Info = 7,
		Webview_Mini_Tutorial_1 = 8,
		Webview_Mini_Tutorial_2 = 9,
		Webview_Mini_Tutorial_3 = 10,
		Webview_Mini_Tutorial_4 = 11,
	}
	
}
