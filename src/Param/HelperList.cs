/*
 * Serializable entry for one selectable helper, with the same friend and party unit fields as
 * FriendData plus helper_point. The two classes do not derive from each other, so moving values
 * between them means copying each field.
 */
using System;

namespace Param
{
	[Serializable]
	public class HelperList : JsonParamBase
	{
		public int friend_id;
		public int friend_user_id;
		public int friend_user_auid;
		public int friend_favorite_flag;	        // お気に入りフラグ
		public int friend_rank;	                    // フレンドランク
		public int friend_type;	                    // フレンド種別
		/// <summary>
		/// Whole minutes as a plain int, matching the field of the same name in FriendData.
		/// </summary>
		public int friend_play_minutes;	            // フレンドの最終ログインからの時間(分)
		public string friend_name;	                // フレンド名
		public int friend_u_unit_id;	            // フレンド編成ユニットのuunit_id
		public int friend_m_unit_id;	            // フレンド編成ユニットのmunit_id
		public int friend_unit_level;	            // フレンド編成ユニットのレベル
		public int friend_unit_create_reason_type;	// フレンド編成ユニットの入手経緯
		public int friend_unit_base_attack;	        // フレンド編成ユニットの基準攻撃力
		public int friend_unit_gauge_lvup;	        // フレンド編成ユニットのレベルアップゲージ挑戦中
		public int friend_unit_gauge_bonus;	        // フレンド編成ユニットのボーナスゲージ
		public int friend_unit_lvup_buffer;	        // フレンド編成ユニットのレベルアップゲージチャージ量
		public int friend_unit_gauge_over;	        // フレンド編成ユニットのオーバードライブゲージ
		public int friend_unit_gauge_over_buffer;	// フレンド編成ユニットのオーバードライブゲージチャージ量
		/// <summary>
		/// The one field that FriendData does not have.
		/// </summary>
		public int helper_point;
	}
}
