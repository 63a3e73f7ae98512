/*
 * Holds the game's master tables in static fields and serves them to the rest of the program.
 * load() is a coroutine that asks the Loader singleton for each JSON text file in one folder,
 * yielding on each request in turn, and each callback parses the text straight into its table
 * field. The static getters then read those shared tables, mostly by linear search. When a table
 * is not loaded or no row matches, they return null, a built-in default record, an empty array, 0
 * or false. Several getters compare server time from WWWManager with a release schedule or event
 * window, so content that has not started is hidden. Every table stays null until its own file is
 * parsed, so lookups only give real answers once load() has run to the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// All tables and methods are static, so every caller shares one copy of each table. Running load()
/// again replaces each table reference as its file is parsed again.
/// </summary>
public class MasterData
{
	/// <summary>
	/// m_tutorial ids that screens check by name (CheckTutorialPlayed / UpdateTutorialPlayed); the
	/// numbers are the ones other screens pass as literals for the same steps.
	/// </summary>
	public enum Tutorial_Ids
	{
		Welcome				= 1,	// 最初のチュートリアル
		MoveScreen_Quest	= 2,	// ホームからクエストへ
		Leave_Helper		= 7,	// ガチャ（本編チュートリアル終了）
		EQUIP				= 8,	// クエスト3
		BuildingUpgrade		= 12,	// 本部
		MINE				= 14,	// 鉱山
		COLOSSEUM			= 16,	// コロシアム
		RECOMMEND			= 23,	// クレーン強化
	}

	// jsonのパス
	private const string jsonPath_ = "_Outside/Text/Parameter/MasterData/";

	// 各データパス

	// ユニットマスターデータ
	static private Param_m_unit[] m_unit_;
	// 希少度保持
	static private Param_m_unit_rarity[] m_unit_rarity_;
	// 希少度でのレベル上がり具合
	static private Param_m_unit_rarity_lv[] m_unit_rarity_lv_;
	// ユニットスキル
	static private Param_m_unit_skill[] m_unit_skill_;
	// リーダースキル
	static private Param_m_leader_skill[] m_leader_skill_;
	// 進化アイテムデータ
	static private Param_m_evolution_stone[] m_evolution_stone_;
	// 進化レアリティデータ
	static private Param_m_evolution_rarity[] m_evolution_rarity_;
	// 採掘
	static private List<Param_m_mine_detail> m_mine_detail_;
	// 採掘アイテム
	static private Param_m_incentive[] m_incentive;
	// 素材研究場掛け合わせリスト
	static private Param_m_material_combine_list[] m_mat_lab_combine_list_;
	// 素材研究場掛け合わせリスト情報
	static private Param_m_material_combine_list_detail[] m_mat_lab_combine_list_detail_;
	// 素材研究場掛け合わせリチャ
	static private Param_m_material_combine_recipe[] m_mat_lab_combine_recipe_;
	// 報酬配布データ
	static private Param_m_incentive[] m_incentive_;
	// たまごデータ
	static private Param_m_unit_egg[] m_unit_egg_;
	// クレーンカプセルデータ
	static private Param_m_crane_capsule[] m_crane_capsule_;
	// リージョンデータ
	static private Param_m_region[] m_region_;
	// エリアカテゴリチップ
	static private Param_m_event_category_tip_select[] m_event_category_tip_select_;
	// エリアデータ
	static private Param_m_area[] m_area_;
	// ダンジョンデータ
	static private Param_m_dungeon[] m_dunegon_;
	// クエストデータ
	static private Param_m_quest[] m_quest_;
	// ボーナスチャレンジマスター
	static private Param_m_bonus_challenge[] m_quest_bonus_challenge;
	// ギミックから名称へ変換する用
	static private Param_m_gimmick[] m_gimmick_filename;
	// クエストアイテムデータ
	static private Param_m_quest_item[] m_quest_item_;
	// クエスト敵データ
	static private Param_m_quest_enemy[] m_quest_enemy_;
	// クエスト敵アクションパターンデータ
	static private Param_m_quest_enemy_action_ptn[] m_quest_enemy_action_ptn_;
	// クエスト敵アクションコンディションデータ
	static private Param_m_quest_enemy_action_condition[] m_quest_enemy_action_condition_;
	// クエスト敵アクションデータ
	static private Param_m_quest_enemy_action[] m_quest_enemy_action_;
	// ミッションデータ
	static private Param_m_mission[] m_mission_;
	// ミッション報酬データ
	static private Param_m_mission_incentive[] m_mission_incentive_;
	// クレーンデータ
	static private Param_m_crane[] m_crane_;
	// クレーンレベルデータ
	static private Param_m_crane_lv[] m_crane_lv_;
	// クレーンレアリティデータ
	static private Param_m_crane_rarity[] m_crane_rarity_;
	// クレーンスキル
	static private Param_m_crane_skill[] m_crane_skill_;
	// リリーススケジュールデータ
	static private Param_m_release_schedule[] m_release_schedule_;
	// ユーザレベルデータ
	static private Param_m_user_lv[] m_user_lv_;
	// 採掘所データ
	static private Param_m_mine[] m_mine_;
	// クレーン研究所データ
	static private Param_m_crane_lab[] m_crane_lab_;
	// コロシアムデータ
	static private Param_m_colosseum[] m_colosseum_;
	// 素材研究所データ
	static private Param_m_material_lab[] m_material_lab_;
	// チュートリアルデータ
	static private Param_m_tutorial[] m_tutorial_;
	// 複数戦闘敵データ
	static private Param_m_group_battle_enemy[] m_group_battle_enemy_;
	// 複数戦闘敵アクションパターン
	static private Param_m_group_battle_enemy_action_ptn[] m_group_battle_enemy_action_ptn_;
	// 複数戦闘敵アクションコンディション
	static private Param_m_group_battle_enemy_action_condition[] m_group_battle_enemy_action_condition_;
	// 複数戦闘敵アクション
	static private Param_m_group_battle_enemy_action[] m_group_battle_enemy_action_;
	// 複数戦闘戦闘情報データ
	static private Param_m_battle_infomation[] m_battle_infomation_;
	// 参加条件データ
	static private Param_m_join_condition[] m_join_condition_;
	// コロシアムイベントデータ
	static private Param_m_colosseum_ev[] m_colosseum_ev_;
	// コロシアムイベントグループデータ
	static private Param_m_colosseum_ev_group[] m_colosseum_ev_group_;
	// コロシアムイベントボーナス（報酬）データ
	static private Param_m_colosseum_ev_incentive[] m_colosseum_ev_incentive_;
	// ユニットスレイヤーデータ
	static private Param_m_unit_slayer[] m_unit_slayer_;
	// クレーンスレイヤーデータ
	static private Param_m_crane_slayer[] m_crane_slayer_;
	// スレイヤースケジュールデータ
	static private Param_m_slayer_schedule[] m_slayer_schedule_;
	// コロシアム戦闘中に使用するアイテムボックス
	static private Param_m_colosseum_battle_item[] m_colosseum_battle_item_;
	// コロシアム戦勝利報酬交換リスト
	static private Param_m_exchange_item[] m_exchange_item_;




	// ロード
	static public IEnumerator load()
	{
		// Common folder prefix. Each request appends a bare table name to it, so the first request
		// asks for "_Outside/Text/Parameter/MasterData/" + "m_unit".
		string path = jsonPath_;

		// The singleton is fetched once and reused for every request here, including starting the
		// separate tutorial coroutine further down.
		Loader loader = Loader.Instance;

		// Each block yields on its request, so the next table is only requested after this one is
		// done. The callback writes the parsed result into the static field through the out
		// argument, replacing the previous reference rather than merging rows into it.
		yield return loader.load<TextResource>( path + "m_unit", 
			( TextResource t ) =>
			{
				// The third argument repeats the table name used in the file path; in every block
				// here the two match, so keep them in step when adding a table.
				JsonParamBase.parce_basic<Param_m_unit>( out m_unit_, t.text, "m_unit" );
			}
		);

		yield return loader.load<TextResource>( path + "m_unit_rarity", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_unit_rarity>( out m_unit_rarity_, t.text, "m_unit_rarity" );
			}
		);

		yield return loader.load<TextResource>( path + "m_unit_rarity_lv", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_unit_rarity_lv>( out m_unit_rarity_lv_, t.text, "m_unit_rarity_lv" );
			}
		);

		yield return loader.load<TextResource>( path + "m_unit_skill", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_unit_skill>( out m_unit_skill_, t.text, "m_unit_skill" );
			}
		);

		yield return loader.load<TextResource>( path + "m_leader_skill", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_leader_skill>( out m_leader_skill_, t.text, "m_leader_skill" );
			}
		);

		yield return loader.load<TextResource>( path + "m_evolution_stone", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_evolution_stone>( out m_evolution_stone_, t.text, "m_evolution_stone" );
			}
		);

		yield return loader.load<TextResource>( path + "m_evolution_rarity", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_evolution_rarity>( out m_evolution_rarity_, t.text, "m_evolution_rarity" );
			}
		);

		yield return loader.load<TextResource>( path + "m_mine_detail", 
			( TextResource t ) =>
			{
				// m_mine_detail_ is the one table held as a List instead of an array, which is why
				// getMineDetailData searches it with List.Find.
				JsonParamBase.parce_basic<Param_m_mine_detail>( out m_mine_detail_, t.text, "m_mine_detail" );
			}
		);

		yield return loader.load<TextResource>( path + "m_incentive", 
			( TextResource t ) =>
			{
				// The rows parsed into m_incentive here are what getMineItemData hands out whole.
				JsonParamBase.parce_basic<Param_m_incentive>( out m_incentive, t.text, "m_incentive" );
			}
		);

		yield return loader.load<TextResource>( path + "m_material_combine_list", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_material_combine_list>( out m_mat_lab_combine_list_, t.text, "m_material_combine_list" );
			}
		);

		yield return loader.load<TextResource>( path + "m_material_combine_list_detail", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_material_combine_list_detail>( out m_mat_lab_combine_list_detail_, t.text, "m_material_combine_list_detail" );
			}
		);

		yield return loader.load<TextResource>( path + "m_material_combine_recipe", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_material_combine_recipe>( out m_mat_lab_combine_recipe_, t.text, "m_material_combine_recipe" );
			}
		);

		yield return loader.load<TextResource>( path + "m_incentive", 
			( TextResource t ) =>
			{
				// The same m_incentive file is parsed a second time here into m_incentive_, which
				// getIncentiveFromId and isAvailableIncentive search, so both fields are built
				// from the same source rows.
				JsonParamBase.parce_basic<Param_m_incentive>( out m_incentive_, t.text, "m_incentive" );
			}
		);

		yield return loader.load<TextResource>( path + "m_unit_egg", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_unit_egg>( out m_unit_egg_, t.text, "m_unit_egg" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_capsule", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_capsule>( out m_crane_capsule_, t.text, "m_crane_capsule" );
			}
		);

		yield return loader.load<TextResource>( path + "m_quest", 
			( TextResource t ) =>
			{
				// The quest, area and dungeon tables are independent arrays; getters link them
				// only through id columns such as m_area_id and m_region_id.
				JsonParamBase.parce_basic<Param_m_quest>( out m_quest_, t.text, "m_quest" );
			}
		);

		yield return loader.load<TextResource>( path + "m_area", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_area>( out m_area_, t.text, "m_area" );
			}
		);

		yield return loader.load<TextResource>( path + "m_dungeon", 
			( TextResource t ) =>
			{
				// The dungeon rows go into the field spelled m_dunegon_, which getDungeonData and
				// getDungeonDataFromAreaId read.
				JsonParamBase.parce_basic<Param_m_dungeon>( out m_dunegon_, t.text, "m_dungeon" );
			}
		);

		yield return loader.load<TextResource>( path + "m_bonus_challenge", 
			( TextResource t ) =>
			{
				// The m_bonus_challenge rows go into m_quest_bonus_challenge, which is searched by
				// m_quest_id in getGimmickIdFromQuest and getExistBonusChallengeFromQuestId.
				JsonParamBase.parce_basic<Param_m_bonus_challenge>( out m_quest_bonus_challenge, t.text, "m_bonus_challenge" );
			}
		);

		yield return loader.load<TextResource>( path + "m_gimmick", 
			( TextResource t ) =>
			{
				// The gimmick rows go into m_gimmick_filename, which getGimmickFilename uses to
				// map a gimmick id to its resource_code.
				JsonParamBase.parce_basic<Param_m_gimmick>( out m_gimmick_filename, t.text, "m_gimmick" );
			}
		);


		yield return loader.load<TextResource>( path + "m_quest_item", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_quest_item>( out m_quest_item_, t.text, "m_quest_item" );
			}
		);

		yield return loader.load<TextResource>( path + "m_quest_enemy", 
			( TextResource t ) =>
			{
				// The quest enemy tables are looked up as a chain: enemy row by id, then its
				// action patterns by m_quest_enemy_id, then conditions and actions by their own
				// ids.
				JsonParamBase.parce_basic<Param_m_quest_enemy>( out m_quest_enemy_, t.text, "m_quest_enemy" );
			}
		);

		yield return loader.load<TextResource>( path + "m_quest_enemy_action_ptn", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_quest_enemy_action_ptn>( out m_quest_enemy_action_ptn_, t.text, "m_quest_enemy_action_ptn" );
			}
		);

		yield return loader.load<TextResource>( path + "m_quest_enemy_action_condition", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_quest_enemy_action_condition>( out m_quest_enemy_action_condition_, t.text, "m_quest_enemy_action_condition" );
			}
		);

		yield return loader.load<TextResource>( path + "m_quest_enemy_action", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_quest_enemy_action>( out m_quest_enemy_action_, t.text, "m_quest_enemy_action" );
			}
		);

		yield return loader.load<TextResource>( path + "m_mission", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_mission>( out m_mission_, t.text, "m_mission" );
			}
		);

		yield return loader.load<TextResource>( path + "m_mission_incentive", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_mission_incentive>( out m_mission_incentive_, t.text, "m_mission_incentive" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane", 
			( TextResource t ) =>
			{
				// Crane getters that search by id pass through craneReleaseFilter. That filter
				// also needs m_release_schedule_, so a crane only resolves after both tables are
				// parsed.
				JsonParamBase.parce_basic<Param_m_crane>( out m_crane_, t.text, "m_crane" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_lv", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_lv>( out m_crane_lv_, t.text, "m_crane_lv" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_rarity", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_rarity>( out m_crane_rarity_, t.text, "m_crane_rarity" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_skill", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_skill>( out m_crane_skill_, t.text, "m_crane_skill" );
			}
		);

		yield return loader.load<TextResource>( path + "m_mine", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_mine>( out m_mine_, t.text, "m_mine" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_lab", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_lab>( out m_crane_lab_, t.text, "m_crane_lab" );
			}
		);

		yield return loader.load<TextResource>( path + "m_colosseum", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_colosseum>( out m_colosseum_, t.text, "m_colosseum" );
			}
		);

		yield return loader.load<TextResource>( path + "m_material_lab", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_material_lab>( out m_material_lab_, t.text, "m_material_lab" );
			}
		);

		yield return loader.load<TextResource>( path + "m_release_schedule", 
			( TextResource t ) =>
			{
				// The release schedule table is consulted by craneReleaseFilter and
				// getIsReleaseUnit. Until it is parsed, getReleaseScheduleDataFromId returns null,
				// so those paths hide every crane and unit.
				JsonParamBase.parce_basic<Param_m_release_schedule>( out m_release_schedule_, t.text, "m_release_schedule" );
			}
		);


		yield return loader.load<TextResource>( path + "m_user_lv", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_user_lv>( out m_user_lv_, t.text, "m_user_lv" );
			}
		);


		yield return loader.load<TextResource>( path + "m_region", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_region>( out m_region_, t.text, "m_region" );
			}
		);


		yield return loader.load<TextResource>( path + "m_event_category_tip_select", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_event_category_tip_select>( out m_event_category_tip_select_, t.text, "m_event_category_tip_select" );
			}
		);


		// m_tutorial は別コルーチンで読み込む
		yield return loader.StartCoroutine(loadTutorial());

		// The four group battle tables feed getters with no null guard. System.Array.Find and
		// FindAll throw on a null array, so those getters need these loads to have finished first.
		yield return loader.load<TextResource>( path + "m_group_battle_enemy", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_group_battle_enemy>( out m_group_battle_enemy_, t.text, "m_group_battle_enemy" );
			}
		);

		yield return loader.load<TextResource>( path + "m_group_battle_enemy_action_ptn", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_group_battle_enemy_action_ptn>( out m_group_battle_enemy_action_ptn_, t.text, "m_group_battle_enemy_action_ptn" );
			}
		);

		yield return loader.load<TextResource>( path + "m_group_battle_enemy_action_condition", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_group_battle_enemy_action_condition>( out m_group_battle_enemy_action_condition_, t.text, "m_group_battle_enemy_action_condition" );
			}
		);

		yield return loader.load<TextResource>( path + "m_group_battle_enemy_action", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_group_battle_enemy_action>( out m_group_battle_enemy_action_, t.text, "m_group_battle_enemy_action" );
			}
		);

		yield return loader.load<TextResource>( path + "m_battle_infomation", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_battle_infomation>( out m_battle_infomation_, t.text, "m_battle_infomation" );
			}
		);

		yield return loader.load<TextResource>( path + "m_join_condition", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_join_condition>( out m_join_condition_, t.text, "m_join_condition" );
			}
		);

		yield return loader.load<TextResource>( path + "m_colosseum_ev", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_colosseum_ev>( out m_colosseum_ev_, t.text, "m_colosseum_ev" );
			}
		);

		yield return loader.load<TextResource>( path + "m_colosseum_ev_group", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_colosseum_ev_group>( out m_colosseum_ev_group_, t.text, "m_colosseum_ev_group" );
			}
		);

		yield return loader.load<TextResource>( path + "m_colosseum_ev_incentive", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_colosseum_ev_incentive>( out m_colosseum_ev_incentive_, t.text, "m_colosseum_ev_incentive" );
			}
		);

		// The unit and crane slayer rows are only returned when their m_slayer_schedule_id is
		// currently active, which needs the schedule table loaded below.
		yield return loader.load<TextResource>( path + "m_unit_slayer", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_unit_slayer>( out m_unit_slayer_, t.text, "m_unit_slayer" );
			}
		);

		yield return loader.load<TextResource>( path + "m_crane_slayer", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_crane_slayer>( out m_crane_slayer_, t.text, "m_crane_slayer" );
			}
		);

		yield return loader.load<TextResource>( path + "m_slayer_schedule", 
			( TextResource t ) =>
			{
				JsonParamBase.parce_basic<Param_m_slayer_schedule>( out m_slayer_schedule_, t.text, "m_slayer_schedule" );
			}
		);

		yield return loader.load<TextResource>( path + "m_colosseum_battle_item", 
            ( TextResource t ) =>
			{
               // getColosseumBattleItemFromEvId returns an empty array rather than null while this
               // table is missing.
               JsonParamBase.parce_basic<Param_m_colosseum_battle_item>(out m_colosseum_battle_item_, t.text, "m_colosseum_battle_item");
			}
		);

        yield return loader.load<TextResource>(path + "m_exchange_item",
            (TextResource t) =>
            {
                // The exchange item table is the last one loaded, so it is the last to become
                // non-null during load().
                JsonParamBase.parce_basic<Param_m_exchange_item>(out m_exchange_item_, t.text, "m_exchange_item");
            }
        );
    }



	// チュートリアル
	static public IEnumerator loadTutorial()
	{
		// The folder is written out as a literal here instead of using jsonPath_, so both must be
		// changed together if the folder moves. As a separate public coroutine, it can reparse the
		// tutorial table on its own; load() starts it through loader.StartCoroutine and waits for
		// it.
		yield return Loader.Instance.load<TextResource>( "_Outside/Text/Parameter/MasterData/m_tutorial",
			( TextResource t ) =>
			{
				// Replaces m_tutorial_, which getTutorialDataFromTutorialId and getTutorialData
				// search.
				JsonParamBase.parce_basic<Param_m_tutorial>( out m_tutorial_, t.text, "m_tutorial" );
			}
		);

	}




	// ユニットデータ取得
	static public Param_m_unit getUnitData( int unitId )
	{
		// マスターデータがなければnull
		if( m_unit_ == null )
		{
			// Array.Find also returns null when no row matches, so a caller cannot tell "not
			// loaded" from "no such id".
			return null;
		}

		// 検索
		Param_m_unit result = System.Array.Find( m_unit_, ( Param_m_unit mUnit ) =>
			{
				// Only the first row with this id is ever returned; any later row with the same id
				// is never found.
				return mUnit.id == unitId;
			}
		);

		return result;
	}

	// ユニットデータ取得
	static public Param_m_unit[] getUnitAllData()
	{
		// マスターデータがなければnull
		if( m_unit_ == null )
		{
			return null;
		}
		// Returns the shared array itself, not a copy, so writing into it changes the table for
		// every caller.
		return m_unit_;
	}

	// ユニットレアリティデータ取得
	static public Param_m_unit_rarity getUnitRarityData( int rarityid )
	{
		// マスターデータがなければnull
		if( m_unit_rarity_ == null )
		{
			return null;
		}

		// 検索
		Param_m_unit_rarity result = System.Array.Find( m_unit_rarity_, ( Param_m_unit_rarity mRarity ) =>
			{
				return mRarity.id == rarityid;
			}
		);

		return result;
	}

	// ユニットの進化やレアリティのレンジ取得
	static public void getUnitEvolutionRarityRange( int m_unit_id , out int min_rarity , out int max_rarity )
	{
		// Precondition: the id, and every next_unit_id along the chain, must exist in m_unit_, and
		// the chain must end at a unit whose next_unit_id is 0. getUnitData's result is
		// dereferenced at once, and the loop only stops at 0.
		Param_m_unit m_unit = MasterData.getUnitData( m_unit_id );
		while( m_unit.next_unit_id != 0 )
		{
			m_unit = MasterData.getUnitData( m_unit.next_unit_id );
		}

		// min_rarity is taken from the last unit reached by following next_unit_id forward, not
		// from the unit that was passed in.
		min_rarity = m_unit.rarity;
		// max_rarity is the highest rarity found by walking backwards from that last unit over
		// every unit that evolves into it, directly or through other units.
		max_rarity = getMaxEvolutionRarity( m_unit );
	}

	// ユニットの系統図レアリティ最大値取得
	static int getMaxEvolutionRarity( Param_m_unit target_unit )
	{
		// Collects every unit whose next_unit_id points at the target, then recurses into each, so
		// the search covers the whole tree of predecessors. The links formed by next_unit_id must
		// contain no loop, or the recursion never ends.
		Param_m_unit[] m_units = System.Array.FindAll( m_unit_ , ( Param_m_unit m_u ) =>
			{
				return ( m_u.next_unit_id == target_unit.id );
			}
		);

		// FindAll returns an empty array rather than null when nothing matches, so the Length test
		// is what detects a unit with no predecessors; such a unit contributes only its own
		// rarity.
		if( m_units == null || m_units.Length <= 0 )
		{
			return target_unit.rarity;
		}

		int ret_val = target_unit.rarity;
		foreach(Param_m_unit m_unit in m_units )
		{
			// Example: target rarity 5 with one predecessor of rarity 4, which itself has a
			// predecessor of rarity 3, gives Max(5, Max(4, 3)) = 5.
			ret_val = Mathf.Max( ret_val , getMaxEvolutionRarity( m_unit ) );
		}

		return ret_val;
	}

	// 限界突破最大値の配列を返す
	static public int[] getUnitCanAddOverAttackRarityArray( int m_unit_id )
	{
		// m_unit_ids receives the unit ids filled in by the genealogy call below; ret_val collects
		// distinct rarities.
		List<int> m_unit_ids = new List<int>();
		List<int> ret_val = new List<int>();

		// レアリティは配列にして返す
		Param_m_unit chk_unit = MasterData.getUnitData( m_unit_id );

		if( chk_unit == null )
		{
			// For an unknown id, m_unit_ids is still empty at this point, so the caller gets an
			// empty array rather than null.
			return m_unit_ids.ToArray();
		}

		// すべての系統図を取る
		GetServer_UserUnitMng.EvoUnitGenealogy( m_unit_ids , chk_unit.id );

		for(int i = 0 ; i < m_unit_ids.Count ; i++ )
		{
			// Ids from the genealogy that do not resolve in m_unit_ are skipped, not treated as
			// errors.
			chk_unit = MasterData.getUnitData( m_unit_ids[i] );
			if( chk_unit == null )
			{
				continue;
			}

			if( !ret_val.Contains( chk_unit.rarity ) && chk_unit.rarity > 2 ) 	// ２は固定のため、格納しない
			{
				ret_val.Add( chk_unit.rarity );
			}
		}

		// 増絶もチェック
		Param_m_unit[] m_units = System.Array.FindAll( m_unit_ , ( Param_m_unit m_u ) =>
			{
				// Every unit with unit_kind 4 is added regardless of the genealogy, so their
				// rarities above 2 join the result for any unit id passed in.
				return m_u.unit_kind == 4;
			}
		);
		foreach( Param_m_unit m_unit in m_units )
		{
			if( !ret_val.Contains( m_unit.rarity ) && m_unit.rarity > 2 )
			{
				ret_val.Add( m_unit.rarity );
			}
		}

		// 昇順の配列にして返す
		ret_val.Sort( ( a , b ) => 
			{
				// Ascending order. Example: genealogy rarities 2, 3, 4 and unit_kind 4 rarities 6
				// and 4 give 3, 4, 6, because the 2 is dropped and the repeated 4 is kept once.
				return a - b;
			}
		);

		return ret_val.ToArray();
	}

	// ユニットスキルデータ取得 ( スキルIDから )
	static public Param_m_unit_skill getUnitSkillData( int m_skill_id )
	{
		// 検索
		Param_m_unit_skill result = System.Array.Find( m_unit_skill_, ( Param_m_unit_skill mData ) =>
			{
				// There is no null guard on m_unit_skill_ here; Array.Find throws on a null array,
				// so this must not be called before the skill table is loaded.
				return mData.id == m_skill_id;
			}
		);

		// 無ければ空のスキルを返す
		if( result == null )
		{
			// A missing id yields a new record on every call, with id 1, "なし" as name and
			// description, turn 99999 and skill_type 0, plus a warning in the log. Callers always
			// get a non-null skill, but that record is not part of the table.
			result = new Param_m_unit_skill();
			result.id = 1;
			result.name = "なし";
			result.description = "なし";
			result.turn = 99999;
			result.skill_type = 0;
			Debug.LogWarning( "no unit skill!!  normal skill m_id = " + m_skill_id );
			return result;
		}

		return result;
	}

	// ユニットスキルデータすべて取得
	static public Param_m_unit_skill[] getUnitSkillDataAll()
	{
		// マスターデータがなければnull
		if( m_unit_skill_ == null )
		{
			return null;
		}
		return m_unit_skill_;
	}

	// リーダースキル取得
	static public Param_m_leader_skill getLeaderSkillData( int m_skill_id )
	{
		// 検索
		Param_m_leader_skill result = System.Array.Find( m_leader_skill_, ( Param_m_leader_skill mData ) =>
			{
				// Same search with no null guard as getUnitSkillData; it throws if m_leader_skill_
				// is not loaded.
				return mData.id == m_skill_id;
			}
		);

		// 無ければ空の
		if( result == null )
		{
			// The fallback leader skill is built fresh on each call. Unlike the unit skill
			// fallback, it logs nothing and sets no turn.
			result = new Param_m_leader_skill();
			result.id = 1;
			result.name = "なし";
			result.description = "なし";
			result.skill_type = 0;

			return result;
		}

		return result;
	}

	// ユニットの前進化のユニットを取得(ユニットIDから)
	static public Param_m_unit[] getUnitPrevEvoFromId( int id )
	{
		// マスターデータがなければnull
		if( m_unit_ == null )
		{
			return null;
		}


		// A unit can have several units that evolve into it, so every row whose next_unit_id
		// equals id is kept, in table order. The result is an empty array if there are none.
		List<Param_m_unit> list = new List<Param_m_unit>();

		// 全種のユニットを探す
		for( int i = 0; i < m_unit_.Length; i ++ )
		{
			// 次IDが、渡されたIDのユニットを格納
			if(m_unit_[i].next_unit_id == id )
			{
				list.Add( m_unit_[i] );
			}
		}

		return list.ToArray();
	}

	// ユニット希少度レベルデータ取得
	static public Param_m_unit_rarity_lv[] getUnitRarityLevelDataArray( int rarityid )
	{
		// マスターデータがなければnull
		if( m_unit_rarity_lv_ == null )
		{
			return null;
		}

		// Rarity ids below 1 are rejected with the same null as an unloaded table.
		if( rarityid < 1 )
		{
			return null;
		}

		List<Param_m_unit_rarity_lv> list = new List<Param_m_unit_rarity_lv>();

		// 渡されたレアリティからなら、返す
		for(int i = 0 ; i < m_unit_rarity_lv_.Length ; i++ )
		{
			// Gathers every level row for one rarity, in table order.
			if( m_unit_rarity_lv_[i].m_unit_rarity_id == rarityid )
			{
				list.Add( m_unit_rarity_lv_[i] );
			}
		}
		return list.ToArray();
	}

	// ユニット希少度レベルデータ取得
	static public Param_m_unit_rarity_lv[] getUnitRarityLevelDataLevelArray( int rarityid , int now_level )
	{
		// マスターデータがなければnull
		if( m_unit_rarity_lv_ == null )
		{
			return null;
		}

		if( rarityid < 1 )
		{
			return null;
		}

		List<Param_m_unit_rarity_lv> list = new List<Param_m_unit_rarity_lv>();

		// 渡されたレアリティからなら、返す
		for(int i = 0 ; i < m_unit_rarity_lv_.Length ; i++ )
		{
			// Only levels strictly above now_level are kept. Example: rarity 3 with now_level 10
			// returns the rarity 3 rows for lv 11 and up, and never the row for lv 10.
			if( m_unit_rarity_lv_[i].m_unit_rarity_id == rarityid && m_unit_rarity_lv_[i].lv > now_level )
			{
				list.Add( m_unit_rarity_lv_[i] );
			}
		}
		return list.ToArray();
	}
	// ユニット希少度レベルデータ取得
	static public Param_m_unit_rarity_lv getUnitRarityLevelData( int rarityid , int level )
	{
		// マスターデータがなければnull
		if( m_unit_rarity_lv_ == null )
		{
			return null;
		}

		if( rarityid < 1 )
		{
			return null;
		}

		// 渡されたレアリティからなら、返す
		for(int i = 0 ; i < m_unit_rarity_lv_.Length ; i++ )
		{
			// Both the rarity and the exact level must match. The first such row is returned, and
			// null is returned if that level has no row.
			if( m_unit_rarity_lv_[i].m_unit_rarity_id == rarityid && m_unit_rarity_lv_[i].lv == level )
			{
				return m_unit_rarity_lv_[i];
			}
		}
		return null;
	}

	// 進化レアリティデータ取得
	static public Param_m_evolution_rarity[] getEvolutionRarityData( int rarityId , int elementId )
	{
		// マスターデータがなければnull
		if( m_evolution_rarity_ == null )
		{
			return null;
		}

		List<Param_m_evolution_rarity> list = new List<Param_m_evolution_rarity>();

		// 検索
		foreach( Param_m_evolution_rarity m_evolution_rarity in m_evolution_rarity_ )
		{
			// A row must match both attribute_type and rarity_id; rows that pass keep their table
			// order.
			if( m_evolution_rarity.attribute_type != elementId )
			{
				continue;
			}
			if( m_evolution_rarity.rarity_id != rarityId )
			{
				continue;
			}
			list.Add( m_evolution_rarity );
		}

		return list.ToArray();
	}

	// 採掲所詳細データを返す
	static public Param_m_mine_detail getMineDetailData( int mineId )
	{
		if( m_mine_detail_ == null )
		{
			return null;
		}

		// List.Find returns null when no mine detail has this id.
		return m_mine_detail_.Find( ( Param_m_mine_detail mine ) => mine.id == mineId );
	}

	// マイニングアイテム情報取得
	static public Param_m_incentive[] getMineItemData()
	{
		// マスターデータがなければnull
		if(m_incentive == null )
		{
			return null;
		}

		// Returns the whole m_incentive array rather than filtering it for mining rows.
		return m_incentive;
	}

	//===============================
	// 素材研究施設(Labo ⇒ Lab)
	//===============================
	static public Param_m_material_combine_list[] getMatLabCombineList()
	{
		// マスターデータがなければnull
		if( m_mat_lab_combine_list_ == null )
		{
			return null;
		}

		return m_mat_lab_combine_list_;
	}





	// 報酬配布データ取得
	static public Param_m_incentive getIncentiveFromId( int id )
	{
		// マスターデータがなければnull
		if( m_incentive_ == null )
		{
			return null;
		}

		// 探して返す
		for(int i = 0 ; i < m_incentive_.Length ; i++ )
		{
			if( m_incentive_[i].id == id )
			{
				return m_incentive_[i];
			}
		}

		return null;
	}

	// 卵データ取得
	static public Param_m_unit_egg getUnitEgg( int unit_egg_id )
	{
		// マスターデータがなければnull
		if( m_unit_egg_ == null )
		{
			return null;
		}

		Param_m_unit_egg find = System.Array.Find( m_unit_egg_ , ( Param_m_unit_egg a )=>
			{
				return a.id == unit_egg_id;
			}
		);

		return find;
	}

	static public Param_m_crane_capsule getCraneCapsule(int crane_capsule_id)
	{
		if(m_crane_capsule_ == null )
		{
			return null;
		}
		// Linear scan; null when the capsule id is absent or the table is not loaded.
		for(int i = 0; i < m_crane_capsule_.Length; i++)
		{
			if(m_crane_capsule_[i].id == crane_capsule_id)
			{
				return m_crane_capsule_[i];
			}
		}
		return null;
	}

	// 素材研究場掛け合わせ情報を取得(Labo ⇒ Lab)
	static public Param_m_material_combine_list_detail[] getMatLabListDitail( int combineListId)
	{
		if( m_mat_lab_combine_list_detail_ == null )
		{
			return null;
		}

		List<Param_m_material_combine_list_detail> labDetail = new List<Param_m_material_combine_list_detail>();

		// Collects every detail row belonging to one combine list id, in table order.
		for( int i = 0 ; i < m_mat_lab_combine_list_detail_.Length ; i++ )
		{
			if( combineListId == m_mat_lab_combine_list_detail_[i].m_material_combine_list_id )
			{
				labDetail.Add( m_mat_lab_combine_list_detail_[i] );
			}
		}

		return labDetail.ToArray();
	}

	// 素材研究場掛け合わせリチャプールデータ取得(Labo ⇒ Lab)
	static public Param_m_material_combine_recipe[] getMatLabCombineRecipe(Param_m_material_combine_list_detail comb_list_detail)
	{
		if( m_mat_lab_combine_recipe_ == null )
		{
			return null;
		}

		List<Param_m_material_combine_recipe> recipe = new List<Param_m_material_combine_recipe>();

		for( int i = 0 ; i < m_mat_lab_combine_recipe_.Length ; i++ )
		{
			// comb_list_detail is dereferenced with no check, so callers must pass a non-null
			// detail. The recipes are those whose m_material_combine_list_detail_id equals that
			// detail's id.
			if( comb_list_detail.id == m_mat_lab_combine_recipe_[i].m_material_combine_list_detail_id )
			{
				recipe.Add( m_mat_lab_combine_recipe_[i] );
			}
		}

		return recipe.ToArray();
	}

	// レシピから掛け合わせ情報取得(Labo ⇒ Lab)
	static public Param_m_material_combine_list_detail getMatLabRecipeToDitail(Param_m_material_combine_recipe recipe)
	{
		if( m_mat_lab_combine_list_detail_ == null )
		{
			return null;
		}

		for( int i = 0 ; i < m_mat_lab_combine_list_detail_.Length ; i++ )
		{
			// Reverse of getMatLabCombineRecipe: maps a recipe back to the detail row it points
			// at, by id.
			if( m_mat_lab_combine_list_detail_[i].id == recipe.m_material_combine_list_detail_id )
			{
				return m_mat_lab_combine_list_detail_[i];
			}
		}

		return null;
	}

	static public Param_m_evolution_stone getEvoStoneData( int id )
	{
		// マスターデータがなければnull
		if( m_evolution_stone_ == null )
		{
			return null;
		}

		for( int i = 0 ; i < m_evolution_stone_.Length ; i ++ )
		{
			if( id == m_evolution_stone_[i].id )
			{
				return m_evolution_stone_[i];
			}
		}

		return null;
	}

	static public Param_m_evolution_stone[] getEvoStoneDataAll()
	{
		// Has no guard of its own; it simply returns whatever the field holds, which is null
		// before loading.
		return m_evolution_stone_;
	}

	// クエスト情報全数
	static public Param_m_quest[] getQuestAllData()
	{
		if( m_quest_ == null )
		{
			return null;
		}
		return m_quest_;
	}

	// クエスト情報
	static public Param_m_quest getQuestData( int quest_id )
	{
		if( m_quest_ == null )
		{
			return null;
		}

		// Linear scan by quest id; null when absent.
		for( int i = 0 ; i < m_quest_.Length ; i++ )
		{
			if( m_quest_[i].id == quest_id )
			{
				return m_quest_[i];
			}
		}
		return null;
	}

	// ダンジョン情報
	static public Param_m_dungeon getDungeonData( int dungeon_id )
	{
		if( m_dunegon_ == null )
		{
			return null;
		}

		for( int i = 0 ; i < m_dunegon_.Length ; i++ )
		{
			if( m_dunegon_[i].id == dungeon_id )
			{
				return m_dunegon_[i];
			}
		}
		return null;
	}

	// ダンジョン情報取得　エリアID検索版
	static public Param_m_dungeon[] getDungeonDataFromAreaId( int areaId )
	{
		if( m_dunegon_ == null )
		{
			return null;
		}

		List<Param_m_dungeon> data = new List<Param_m_dungeon>();
		// Every dungeon whose m_area_id equals areaId is collected. An empty array means the area
		// has no dungeons, while null means the table is not loaded.
		for( int i = 0 ; i < m_dunegon_.Length ; i++ )
		{
			if( m_dunegon_[i].m_area_id == areaId )
			{
				data.Add( m_dunegon_[i] );
			}
		}
		return data.ToArray();
	}


	// エリア情報取得
	static public Param_m_area getAreaData( int area_id )
	{
		if( m_area_ == null )
		{
			return null;
		}

		for( int i = 0 ; i < m_area_.Length ; i++ )
		{
			if( m_area_[i].id ==area_id )
			{
				return m_area_[i];
			}
		}
		return null;
	}

	// エリア群取得：リージョンIDで検索
	static public Param_m_area[] getAreaDataFromRegionId( int region_id)
	{
		if( m_area_ == null )
		{
			return null;
		}

		List<Param_m_area> areas = new List<Param_m_area>();
		// Every area whose m_region_id matches is collected; an empty array is returned when the
		// region has none.
		foreach( Param_m_area area in m_area_ )
		{
			if( area.m_region_id == region_id )
			{
				areas.Add( area );
			}
		}

		return areas.ToArray();
	}



	// クエストのアイテムリストを取得
	static public Param_m_quest_item[] getQuestItems( int quest_id )
	{
		if( m_quest_item_ == null )
		{
			return null;
		}

		// FindAll returns an empty array, not null, for a quest with no items.
		return System.Array.FindAll( m_quest_item_ , ( Param_m_quest_item a )=>
			{
				return a.m_quest_id == quest_id;
			}
		);
	}

	// クエストの敵たちを取得
	static public Param_m_quest_enemy getQuestEnemies(int quest_enemy_id)
	{
		if(m_quest_enemy_ == null)
		{
			return null;
		}
		// Returns the single enemy row whose id matches, or null.
		for(int i = 0; i < m_quest_enemy_.Length; i++)
		{
			if(m_quest_enemy_[i].id == quest_enemy_id)
			{
				return m_quest_enemy_[i];
			}
		}
		return null;
	}

	// クエスト敵のアクションパターンを取得
	static public Param_m_quest_enemy_action_ptn[] getQuestEnemyActionPtn(int quest_enemy_id)
	{
		if(m_quest_enemy_action_ptn_ == null)
		{
			return null;
		}
		List<Param_m_quest_enemy_action_ptn> action_ptn_list = new List<Param_m_quest_enemy_action_ptn>();
		// All pattern rows for one enemy, in table order; an empty array if it has none.
		for(int i = 0; i < m_quest_enemy_action_ptn_.Length; i++)
		{
			if(m_quest_enemy_action_ptn_[i].m_quest_enemy_id == quest_enemy_id)
			{
				action_ptn_list.Add(m_quest_enemy_action_ptn_[i]);
			}
		}
		return action_ptn_list.ToArray();
	}

	// クエスト敵の条件取得
	static public Param_m_quest_enemy_action_condition getQuestEnemyCondition(int condition_id)
	{
		if(m_quest_enemy_action_condition_ == null)
		{
			return null;
		}
		// Conditions are looked up by their own id, as referenced from the action pattern rows.
		for(int i = 0; i < m_quest_enemy_action_condition_.Length; i++)
		{
			if(m_quest_enemy_action_condition_[i].id == condition_id)
			{
				return m_quest_enemy_action_condition_[i];
			}
		}
		return null;
	}

	// クエスト敵のアクション取得
	static public Param_m_quest_enemy_action getQuestEnemyAction(int action_id)
	{
		if(m_quest_enemy_action_ == null)
		{
			return null;
		}
		for(int i = 0; i < m_quest_enemy_action_.Length; i++)
		{
			if(m_quest_enemy_action_[i].id == action_id)
			{
				return m_quest_enemy_action_[i];
			}
		}
		return null;
	}

	// クレーン情報取得
	static public Param_m_crane getCraneData( int craneId )
	{
		// マスターデータがなければnull
		if( m_crane_ == null )
		{
			return null;
		}
		// 検索
		Param_m_crane result = System.Array.Find( m_crane_, ( Param_m_crane craneData ) =>
			{
				return craneData.id == craneId;
			}
		);

		// 配信中でなければ返さない
		return craneReleaseFilter( result );
	}

	public static Param_m_crane getCraneDataFromPrevId( int prevId )
	{
		// マスターデータがなければnull
		if( m_crane_ == null )
		{
			return null;
		}
		// 検索
		Param_m_crane result = System.Array.Find( m_crane_, ( Param_m_crane craneData ) =>
			{
				return craneData.prev_crane_id == prevId;
			}
		);

		// 配信中でなければ返さない
		return craneReleaseFilter( result );
	}

	static Param_m_crane craneReleaseFilter( Param_m_crane m_crane )
	{
		if( m_crane == null )
		{
			return null;
		}

		// Current time is WWWManager.lastServerTime converted with
		// Utility.unixTimeToDateTime_Japan. A crane with no matching schedule row is hidden.
		// Example: with a release at 12:00, a server time of 11:59 gives null and 12:00 returns
		// the crane, since only an earlier time rejects it.
		System.DateTime nowTime = Utility.unixTimeToDateTime_Japan( WWWManager.lastServerTime );
		Param_m_release_schedule m_release_schedule = getReleaseScheduleDataFromId( m_crane.m_release_schedule_id );
		if( m_release_schedule == null )
		{
			return null;
		}
		System.DateTime releaseTime = m_release_schedule.GetDateTime();
		if( nowTime < releaseTime )
		{
			// そもそも配信中でない
			return null;
		}

		return m_crane;
	}

	// クレーン情報全取得
	static public Param_m_crane[] getCraneAllData()
	{
		// マスターデータがなければnull
		if( m_crane_ == null )
		{
			return null;
		}
		// Returns the full crane array unfiltered, so unreleased cranes are included here, unlike
		// getCraneData.
		return m_crane_;
	}

	// クレタースキルデータ取得 ( スキルIDから )
	static public Param_m_crane_skill getCraneSkillData( int m_skill_id )
	{
		// 検索
		Param_m_crane_skill result = System.Array.Find( m_crane_skill_, ( Param_m_crane_skill mData ) =>
			{
				return mData.id == m_skill_id;
			}
		);

		// 無ければ空のスキルを返す
		if( result == null )
		{
			result = new Param_m_crane_skill();
			result.id = 1;
			result.name = "なし";
			result.description = "なし";
			result.skill_type = 0;
			Debug.LogWarning( "no unit skill!!  normal skill m_id = " + m_skill_id );
			return result;
		}

		return result;
	}

	// クレーンレアリティデータ取得
	static public Param_m_crane_rarity getCraneRarityData( int craneRarityId )
	{
		// マスターデータがなければnull
		if( m_crane_rarity_ == null )
		{
			return null;
		}

		// Array.Find returns null when no rarity row has this id.
		return System.Array.Find( m_crane_rarity_ , (Param_m_crane_rarity craneRarityData )=>
			{
				return craneRarityData.id == craneRarityId;
			}
		);
	}
	// クエストIDからギミックIDを取得
	static public int getGimmickIdFromQuest(int quest_id)
	{
		if(m_quest_bonus_challenge == null)
		{
			return 0;
		}
		// The first bonus challenge row for the quest supplies the gimmick id. The result is 0
		// both when the quest has none and when the table is not loaded.
		for(int i = 0; i < m_quest_bonus_challenge.Length; i++)
		{
			if(m_quest_bonus_challenge[i].m_quest_id == quest_id)
			{
				return m_quest_bonus_challenge[i].m_gimmick_id;
			}
		}
		return 0;
	}

	static public bool getExistBonusChallengeFromQuestId(int quest_id)
	{
		if(m_quest_bonus_challenge == null)
		{
			return false;
		}
		Param_m_bonus_challenge m_bonus = System.Array.Find(m_quest_bonus_challenge, (Param_m_bonus_challenge bonus)=>
		{
			return bonus.m_quest_id == quest_id;
		});
		// Returns true as soon as any bonus challenge row references the quest.
		return m_bonus == null ? false : true;
	}

	// ギミックからステージの名前を取得
	static public string getGimmickFilename(int gimmickId)
	{
		if(m_gimmick_filename == null)
		{
			return null;
		}
		// Maps a gimmick id to its resource_code, or null when the gimmick is missing.
		foreach(Param_m_gimmick gimmick in m_gimmick_filename)
		{
			if(gimmick.id == gimmickId)
			{
				return gimmick.resource_code;
			}
		}
		return null;
	}

	// クレーン売却金額取得
	static public int getCraneSellingPrice( Param.UserCrane crane )
	{
		// The lookup goes through getCraneData, so an unreleased crane sells for 0. The price row
		// must match both the crane's crane_rarity and the user crane's lv, and m_crane_lv_ must
		// already be loaded because Find is called on it without a check.
		Param_m_crane m_crane = getCraneData( crane.m_crane_id );
		if( m_crane == null )
		{
			return 0;
		}
		Param_m_crane_lv m_crane_lv = System.Array.Find( m_crane_lv_ , ( Param_m_crane_lv crane_lv )=>
			{
				return crane_lv.crane_rarity == m_crane.crane_rarity && crane_lv.lv == crane.lv;
			}
		);
		if(m_crane_lv == null)
		{
			return 0;
		}
		return m_crane_lv.selling_price;
	}

	// ミッションの取得
	static public Param_m_mission getMissionFromId( int id )
	{
		if( m_mission_ == null )
		{
			return null;
		}
		// Array.Find returns null when no mission has this id.
		return System.Array.Find( m_mission_ , ( Param_m_mission mission )=>
			{
				return mission.id == id;
			}
		);
	}

	// ミッションの取得
	static public Param_m_mission[] getMissionsFromMissionType( int mission_type )
	{
		if( m_mission_ == null )
		{
			return null;
		}
		// Every mission of one mission_type is returned, as an empty array when there are none.
		return System.Array.FindAll( m_mission_ , ( Param_m_mission data )=>
			{
				return data.mission_type == mission_type;
			}
		);
	}

	// ミッション報酬の取得
	static public Param_m_mission_incentive getMissionIncentiveFromId( int mission_id )
	{
		if( m_mission_incentive_ == null )
		{
			return null;
		}
		// Looks up by m_mission_id, not by the incentive's own id; only the first reward row for
		// the mission is returned.
		return System.Array.Find( m_mission_incentive_ , ( Param_m_mission_incentive mission_incentive )=>
			{
				return mission_incentive.m_mission_id == mission_id;
			}
		);
	}

	// 前のミッションの取得
	static public Param_m_mission getPrevMissionFromMissionId(int m_mission_id , CommonDefine.Mission_Define missionDef )
	{
		if( m_mission_ == null )
		{
			return null;
		}
		// Returns the mission whose prev_mission_id equals the given id and whose type equals
		// (int)missionDef, so the result is the mission that lists the given one as its
		// predecessor.
		return System.Array.Find( m_mission_, (Param_m_mission mission) =>
			{
				return mission.prev_mission_id == m_mission_id && mission.mission_type == (int)missionDef;
			}
		);
	}

	// 採掘所レベルから値取得
	static public Param_m_mine getMineData( int lv )
	{
		// This getter and the three that follow have no null guard; Find throws if the table is
		// not loaded, and returns null when no row has the level.
		return System.Array.Find( m_mine_ , ( Param_m_mine data )=>
			{
				return data.lv == lv;
			}
		);
	}

	// クレーン研究所レベルから値取得
	static public Param_m_crane_lab getCraneLabData( int lv )
	{
		return System.Array.Find( m_crane_lab_ , ( Param_m_crane_lab data )=>
			{
				return data.lv == lv;
			}
		);
	}

	// ホロシアムレベルから値取得
	static public Param_m_colosseum getColosseumData( int lv )
	{
		return System.Array.Find( m_colosseum_ , ( Param_m_colosseum data )=>
			{
				return data.lv == lv;
			}
		);
	}

	// 素材研究所レベルから値取得
	static public Param_m_material_lab getMaterialLabData( int lv )
	{
		return System.Array.Find( m_material_lab_ , ( Param_m_material_lab data )=>
			{
				return data.lv == lv;
			}
		);
	}

	// 配信スケジュールデータ 1データ取得
	static public Param_m_release_schedule getReleaseScheduleDataFromId( int id )
	{
		if( m_release_schedule_ == null )
		{
			return null;
		}
		// The schedule row is looked up by id, as referenced by m_release_schedule_id on unit and
		// crane rows.
		return System.Array.Find( m_release_schedule_ , ( Param_m_release_schedule data )=>
			{
				return data.id == id;
			}
		);
	}
	// レベルからユーザデータ取得
	static public Param_m_user_lv getUserLvFromLevel( int lv )
	{
		if( m_user_lv_ == null )
		{
			return null;
		}
		// Returns null for a level with no row, for example one above the table's highest level.
		return System.Array.Find( m_user_lv_ , ( Param_m_user_lv data )=>
			{
				return data.lv == lv;
			}
		);
	}

	// チュートリアルIdからチュートリアル進行状況取得
	static public Param_m_tutorial getTutorialDataFromTutorialId( int tutorialId )
	{
		if( m_tutorial_ == null )
		{
			return null;
		}
		// Matches on the tutorial_id column, while getTutorialData below matches on the row's id
		// column; the two are different keys.
		return System.Array.Find( m_tutorial_ , ( Param_m_tutorial data )=>
			{
				return data.tutorial_id == tutorialId;
			}
		);
	}

	// IDからチュートリアル取得
	static public Param_m_tutorial getTutorialData( int Id )
	{
		if( m_tutorial_ == null )
		{
			return null;
		}
		return System.Array.Find( m_tutorial_ , ( Param_m_tutorial data )=>
			{
				return data.id == Id;
			}
		);
	}

	/// <summary>
	/// Uses the same server time source as craneReleaseFilter. An unknown unit or a missing
	/// schedule row gives false, and the release time itself counts as released.
	/// </summary>
	static public bool getIsReleaseUnit(int m_unit_id)
	{
		// いま
		System.DateTime nowTime = Utility.unixTimeToDateTime_Japan( WWWManager.lastServerTime );

		// ユニットIdかれ配信時間取得
		Param_m_unit m_unit = getUnitData( m_unit_id );
		if( m_unit == null )
		{
			return false;
		}

		// 配信データを取得する
		Param_m_release_schedule m_release_schedule = getReleaseScheduleDataFromId(m_unit.m_release_schedule_id);
		if( m_release_schedule == null )
		{
			return false;
		}
		System.DateTime releaseTime = m_release_schedule.GetDateTime();
		if( releaseTime <= nowTime )
		{
			// 配信されているので対象
			return true;
		}
		return false;
	}

	// この報酬が室内にあるかどうか(奇妙な卵とかは、存在しない可能性あり)
	static public bool isAvailableIncentive(int m_incentive_id )
	{
		// Ids of 0 or below are rejected before any lookup is made.
		if( m_incentive_id <= 0 )
		{
			// 報酬に存在しない
			return false;
		}

		Param_m_incentive m_incentive = getIncentiveFromId( m_incentive_id );
		if( m_incentive == null )
		{
			// 報酬が無い
			return false;
		}

		// Each case confirms that the master rows the reward points at exist. Cranes are checked
		// through getCraneData, so unreleased cranes count as missing, and units are checked with
		// getIsReleaseUnit. Any object_type without a case is rejected.
		switch(m_incentive.object_type)
		{
			// クレーンカプセル
			case 10:
			{
				// A capsule counts only when the capsule row exists and the crane it holds
				// resolves through the release filter.
				Param_m_crane_capsule m_crane_capsule = getCraneCapsule( m_incentive.object_id );
				if( m_crane_capsule == null )
				{
					return false;
				}
				Param_m_crane m_crane = getCraneData( m_crane_capsule.m_crane_id );
				if( m_crane == null )
				{
					return false;
				}
			}
			break;

			// クレーン
			case 7:
			{
				Param_m_crane m_crane = getCraneData( m_incentive.object_id );
				if( m_crane == null )
				{
					return false;
				}
			}
			break;

			// たまご
			case 9:
			{
				// An egg counts only when the egg row exists, its m_unit_id resolves, and that
				// unit is already released.
				Param_m_unit_egg m_unit_egg = getUnitEgg( m_incentive.object_id );
				if( m_unit_egg == null )
				{
					return false;
				}

				// ユニットデータ取得
				Param_m_unit m_unit = getUnitData( m_unit_egg.m_unit_id );
				if( m_unit == null )
				{
					return false;
				}

				if( !getIsReleaseUnit( m_unit.id ) )
				{
					return false;
				}
			}
			break;

			// ユニット
			case 6:
			{
				// ユニットデータ取得
				Param_m_unit m_unit = getUnitData( m_incentive.object_id );
				if( m_unit == null )
				{
					return false;
				}

				if( !getIsReleaseUnit( m_unit.id ) )
				{
					return false;
				}
			}
			break;

			// 進化石
			case 2:
			{
				// アイテム情報が無い
				Param_m_evolution_stone m_evolution_stone = getEvoStoneData( m_incentive.object_id );
				if( m_evolution_stone == null )
				{
					return false;
				}
			}
			break;

			// These object types are accepted with no lookup at all.
			case 1:
			case 3:
			case 4:
			case 5:
			case 8:
			{
				// 検証なし
			}
			break;

			default:
			{
				// Unlisted object types are treated as unavailable.
				return false;
			}
		}

		// Reached only when the matching case found every row it looked for.
		return true;
	}

	// リージョンマスター情報全取得
	static public Param_m_region[] getRegionAllData()
	{
		if( m_region_ == null )
		{
			return null;
		}
		return m_region_;
	}

	// エリアカテゴリチップ取得
	static public Param_m_event_category_tip_select getEventCategoryTipDataFromDungeonId( int dungeon_id )
	{
		if( m_event_category_tip_select_ == null )
		{
			return null;
		}
		// Returns the first tip row whose m_dungeon_id matches, or null.
		return System.Array.Find( m_event_category_tip_select_ , ( Param_m_event_category_tip_select data ) =>
			{
				return data.m_dungeon_id == dungeon_id;
			}
		);
	}

	// エリアカテゴリチップ取得
	static public Param_m_event_category_tip_select[] getEventCategoryTipAllData()
	{
		if( m_event_category_tip_select_ == null )
		{
			return null;
		}
		return m_event_category_tip_select_;
	}

	// 複数バトルの戦闘情報データを返す( enemy_group_id )
	static public Param_m_group_battle_enemy getGroupBattleEnemy( int m_group_battle_enemy_id )
	{
		// Like the three getters after it, this has no null guard, so it throws before the group
		// battle tables are loaded.
		return System.Array.Find( m_group_battle_enemy_ , ( Param_m_group_battle_enemy a ) => a.id == m_group_battle_enemy_id );
	}

	static public Param_m_group_battle_enemy_action_ptn[] getGroupBattleEnemyActionPtn( int m_group_battle_enemy_id )
	{
		// All action patterns for one group battle enemy, as an empty array when it has none.
		return System.Array.FindAll( m_group_battle_enemy_action_ptn_ , ( Param_m_group_battle_enemy_action_ptn a ) => a.m_group_battle_enemy_id == m_group_battle_enemy_id );
	}

	static public Param_m_group_battle_enemy_action_condition getGroupBattleEnemyActionCondition( int m_group_battle_enemy_action_condition_id )
	{
		return System.Array.Find( m_group_battle_enemy_action_condition_ , ( Param_m_group_battle_enemy_action_condition a ) => a.id == m_group_battle_enemy_action_condition_id );
	}

	static public Param_m_group_battle_enemy_action getGroupBattleEnemyAction( int m_group_battle_enemy_action_id )
	{
		return System.Array.Find( m_group_battle_enemy_action_ , ( Param_m_group_battle_enemy_action a ) => a.id == m_group_battle_enemy_action_id );
	}





	// 複数バトルの戦闘情報データを返す( quest_id )
	static public Param_m_battle_infomation getBattleInfomationFromQuestId( int quest_id )
	{
		if( m_battle_infomation_ == null )
		{
			return null;
		}
		// Returns the first battle information row for the quest, or null.
		return System.Array.Find( m_battle_infomation_ , ( Param_m_battle_infomation a ) => a.m_quest_id == quest_id );
	}


	// 参加条件から最小値取得
	static public int getMinJoinCondition( int join_condition_type )
	{
		// m_join_condition_ has no guard here, so this throws before that table is loaded.
		Param_m_join_condition[] conds = System.Array.FindAll( m_join_condition_, ( Param_m_join_condition m )=>
			{
				return m.join_condition_type == join_condition_type;
			}
		);

		// Starting value returned when no row has the type. Example: rows with minimums 10 and 5
		// give 5, and no rows give 999999.
		int minVal = 999999;
		foreach( Param_m_join_condition cond in conds )
		{
			if( minVal > cond.join_condition_value_min )
			{
				minVal = cond.join_condition_value_min;
			}
		}

		return minVal;
	}

	// IDからコロシアムイベント取得
	static public Param_m_colosseum_ev getColosseumEvDataFromId( int id )
	{
		if( m_colosseum_ev_ == null )
		{
			return null;
		}
		// Null when the event id is absent or the table is not loaded.
		return System.Array.Find( m_colosseum_ev_, ( Param_m_colosseum_ev a )=>
			{
				return a.id == id;
			}
		);
	}

	// コロシアムイベント取得
	static public Param_m_colosseum_ev[] getColosseumEvDataAll()
	{
		// Returns the field as is, so the result is null before loading.
		return m_colosseum_ev_;
	}


	// コロシアムイベントグループデータを返す( m_colosseum_ev_id)
	static public Param_m_colosseum_ev_group getColosseumEvGroupDataFromEvId( int m_colosseum_ev_id )
	{
		if( m_colosseum_ev_group_ == null )
		{
			return null;
		}
		// Returns only the first group for the event; getColosseumEvGroupDatasFromEvId below
		// returns all of them.
		return System.Array.Find( m_colosseum_ev_group_ , ( Param_m_colosseum_ev_group a ) => a.m_colosseum_ev_id == m_colosseum_ev_id );
	}

	// コロシアムイベントグループデータを返す( id )
	static public Param_m_colosseum_ev_group getColosseumEvGroupDataFromId( int m_colosseum_ev_group_id )
	{
		if( m_colosseum_ev_group_ == null )
		{
			return null;
		}
		return System.Array.Find( m_colosseum_ev_group_ , ( Param_m_colosseum_ev_group a ) => a.id == m_colosseum_ev_group_id );
	}

	// ボーナス報酬
	static public Param_m_colosseum_ev_incentive[] getColosseumEvIncentiveDataFromIncentiveSetNo( int incentive_set_no )
	{
		if( m_colosseum_ev_incentive_ == null )
		{
			return null;
		}
		// Every reward row sharing incentive_set_no is returned together.
		return System.Array.FindAll( m_colosseum_ev_incentive_ , ( Param_m_colosseum_ev_incentive a ) => a.incentive_set_no == incentive_set_no );
	}

	// グループの配列
	static public Param_m_colosseum_ev_group[] getColosseumEvGroupDatasFromEvId( int m_colosseum_ev_id )
	{
		if( m_colosseum_ev_group_ == null )
		{
			return null;
		}
		return System.Array.FindAll( m_colosseum_ev_group_ , ( Param_m_colosseum_ev_group a ) => a.m_colosseum_ev_id == m_colosseum_ev_id );
	}

	// イベント中なら参加可能
	static public bool isColossumEvPeriodOfParticipation(int m_colosseum_ev_id)
	{
		// An unknown event gives false. The stamps are parsed with System.DateTime.Parse on every
		// call and throw FormatException if malformed.
		Param_m_colosseum_ev m_colosseum_ev = getColosseumEvDataFromId( m_colosseum_ev_id );
		if( m_colosseum_ev == null )
		{
			return false;
		}
		int now_unixtime = WWWManager.Instance.getNowTime();
		System.DateTime start = System.DateTime.Parse(m_colosseum_ev.event_start_stamp);
		System.DateTime end = System.DateTime.Parse(m_colosseum_ev.event_end_stamp);

		// Time comes from WWWManager.Instance.getNowTime() here, not from lastServerTime as in the
		// release checks. Both bounds are inclusive.
		System.DateTime now = Utility.unixTimeToDateTime_Japan( now_unixtime );
		return (start <= now && now <= end );
	}

	// イベントが開催されているか
	static public bool isColossumEvPeriodOfOpen(int m_colosseum_ev_id)
	{
		Param_m_colosseum_ev m_colosseum_ev = getColosseumEvDataFromId( m_colosseum_ev_id );
		if( m_colosseum_ev == null )
		{
			return false;
		}
		int now_unixtime = WWWManager.Instance.getNowTime();
		System.DateTime start = System.DateTime.Parse(m_colosseum_ev.event_start_stamp);
		// Same check as isColossumEvPeriodOfParticipation except that the end bound is
		// event_result_end_stamp. If that stamp is later than event_end_stamp, the event counts as
		// open after participation has closed.
		System.DateTime end = System.DateTime.Parse(m_colosseum_ev.event_result_end_stamp);

		System.DateTime now = Utility.unixTimeToDateTime_Japan( now_unixtime );
		return (start <= now && now <= end );
	}
	// ランキング種類
	static public int GetColosseumEvRankingTypeFromId(int m_colosseum_ev_id)
	{
		Param_m_colosseum_ev m_colosseum_ev = getColosseumEvDataFromId( m_colosseum_ev_id );
		if( m_colosseum_ev == null )
		{
			return 0;
		}
		// Returns 0 when the event is unknown.
		return m_colosseum_ev.ranking_type;
	}


	// スレイヤースケジュールのIDを取得
	static int[] getSlayerScheduleBetweenInside()
	{
		// Returns null when the schedule table is missing; callers treat that the same as having
		// no active schedule.
		if( m_slayer_schedule_ == null )
		{
			return null;
		}

		List<int> ids = new List<int>();
		System.DateTime nowDateTime = Utility.unixTimeToDateTime_Japan( WWWManager.Instance.getNowTime() );

		foreach( Param_m_slayer_schedule data in m_slayer_schedule_ )
		{
			// Every row's stamps are parsed again on each call. A schedule is active when now
			// falls within its start and end, both bounds included.
			System.DateTime start = System.DateTime.Parse( data.start_stamp );
			System.DateTime end = System.DateTime.Parse( data.end_stamp );

			// 期間中のスケジュールを格納
			if( start <= nowDateTime && nowDateTime<=end )
			{
				ids.Add( data.id );
			}
		}

		return ids.ToArray();
	}

	static public List<Param_m_unit_slayer> getUnitSlayerData( int m_unit_id )
	{
		List<Param_m_unit_slayer> ret_val = new List<Param_m_unit_slayer>();

		// スケジュール検索
		int [] m_slayer_schedule_ids = getSlayerScheduleBetweenInside();
		// Whether there is no schedule table or no active schedule, the caller gets an empty list,
		// never null.
		if( m_slayer_schedule_ids == null || m_slayer_schedule_ids.Length == 0 )
		{
			return ret_val;
		}

		// スケジュールが入っているものだけ返す
		foreach( Param_m_unit_slayer slayer_data in System.Array.FindAll( m_unit_slayer_ , (Param_m_unit_slayer a)=>a.m_unit_id == m_unit_id ) )
		{
			// 配列にスケジュールが含まれていないとだめ
			if( !System.Array.Exists( m_slayer_schedule_ids , ( int b ) => b == slayer_data.m_slayer_schedule_id ) )
			{
				// Skips slayer rows whose schedule is not active. Example: with active ids 3 and
				// 7, rows tied to schedules 3 and 5 leave only the row for 3.
				continue;
			}

			ret_val.Add( slayer_data );
		}

		return ret_val;
	}

	/// <summary>
	/// Same filtering as getUnitSlayerData, keyed on m_crane_id instead of m_unit_id.
	/// </summary>
	static public List<Param_m_crane_slayer> getCraneSlayerData( int m_crane_id )
	{
		List<Param_m_crane_slayer> ret_val = new List<Param_m_crane_slayer>();

		// スケジュール検索
		int [] m_slayer_schedule_ids = getSlayerScheduleBetweenInside();
		if( m_slayer_schedule_ids == null || m_slayer_schedule_ids.Length == 0 )
		{
			return ret_val;
		}

		// スケジュールが入っているものだけ返す
		foreach( Param_m_crane_slayer slayer_data in System.Array.FindAll( m_crane_slayer_ , (Param_m_crane_slayer a)=>a.m_crane_id == m_crane_id ) )
		{
			// 配列にスケジュールが含まれていないとだめ
			if( !System.Array.Exists( m_slayer_schedule_ids , ( int b ) => b == slayer_data.m_slayer_schedule_id ) )
			{
				continue;
			}

			ret_val.Add( slayer_data );
		}

		return ret_val;
	}

	// コロシアムで戦闘に出てくるアイテムを取得
	static public Param_m_colosseum_battle_item[] getColosseumBattleItemFromEvId(bool is_fever , bool is_pvp, int m_colosseum_ev_id = 0)
	{
		if( m_colosseum_battle_item_ == null )
		{
			// A missing table yields an empty array so that callers can iterate without a null
			// check.
			return new Param_m_colosseum_battle_item[0];
		}

		// is_pvp true selects type 0 and false selects type 1; is_fever true selects box_type 1
		// and false selects 0.
		int type = is_pvp ? 0 : 1;
		int box_type = is_fever ? 1 : 0;

		Param_m_colosseum_battle_item[] ret_val = System.Array.FindAll( m_colosseum_battle_item_ , (Param_m_colosseum_battle_item a)=>
			{
				return a.type == type && a.box_type == box_type && a.m_colosseum_ev_id == m_colosseum_ev_id;
			}
		);

		// Falls back to the shared rows with m_colosseum_ev_id 0. Example: not pvp, fever, event
		// 12 first looks for type 1, box 1, event 12, and if none exist it takes type 1, box 1,
		// event 0. With the default event id of 0, the fallback repeats the same filter.
		if( ret_val.Length == 0 )
		{
			// もしイベントのアイテムがなかったら共通のアイテム取得
			ret_val = System.Array.FindAll( m_colosseum_battle_item_ , (Param_m_colosseum_battle_item a)=>
				{
					return a.type == type && a.box_type == box_type && a.m_colosseum_ev_id == 0;
				}
			);
		}

		return ret_val;
	}

    static public Param_m_exchange_item[] getExchangeItemDataFromExchangeScheduleId( int schedule_id )
    {
        if (m_exchange_item_ == null)
        {
            return null;
        }

        // Null means the table is not loaded, while an empty array means no item is tied to that
        // schedule id.
        return System.Array.FindAll(m_exchange_item_, (Param_m_exchange_item a) => a.m_exchange_schedule_id == schedule_id);
    }
}
