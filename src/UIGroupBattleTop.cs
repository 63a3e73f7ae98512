/*
 * Runs the top strip of the group battle screen, showing three name plates: the first friend, the
 * local player and the second friend. Start hides the skill objects and adds a
 * UIGroupBattleNameWindow to each plate slot. It also pauses the entrance tweens until StartIn is
 * called. Each Update copies scores from GroupBattleDataManager, switches the plates between names
 * and scores every two seconds and recomputes ranks. It also writes the player's rank back to the
 * data manager and drives the fever tweens and the pulsing effect alpha.
 */
using UnityEngine;
using System;

public class UIGroupBattleTop : MonoBehaviour {

	// 全員の名前と得点がちかちかする時間
	private const float _NAME_SCORE_CHANGE_TIME = 2.0f;

	private const int _LEFT_WINDOW = 0;
	private const int _MINE_WINDOW = 1;
	private const int _RIGHT_WINDOW = 2;

	/// <summary>
	/// Slot 0 is the first friend, slot 1 is the local player and slot 2 is the second friend,
	/// matching the window constants; Update reads scores and fever flags in this order.
	/// </summary>
	private UIGroupBattleNameWindow[] _names = new UIGroupBattleNameWindow[3];

	private GroupBattleDataManager _data_mgr;

	UITweener[] _tweens;
	/// <summary>
	/// Time.time of the previous Update, used to detect when a two-second boundary has been
	/// crossed.
	/// </summary>
	float _old_time;

	private UIPanel _ui_panel;

	private void Start () {

		// データ管理スクリプトへの参照
		_data_mgr = GroupBattleDataManager.instance;


		Transform root = transform;

		// Both children are required, since SetActive is called on the FindChild result without a
		// check.
		Transform skill_tr = root.FindChild ( "transform" );
		skill_tr.gameObject.SetActive ( false );

		Transform skill_count_tr = root.FindChild ( "Skill_Count_Icon" );
		skill_count_tr.gameObject.SetActive ( false );


		// 各人物を取得＆初期化
		Transform name_window_ttr = root.FindChild ( "friend_name_window" );
		name_window_ttr.gameObject.SetActive ( true );
		// The tweens selected by "name_in" stay paused here until StartIn plays them.
		_tweens = NGUITweenUtility.GetTweeners ( name_window_ttr,"name_in" );
		NGUITweenUtility.Pause ( _tweens,"" );

		Transform mine_ttr;

		UIGroupBattleNameWindow browgiName;

		// The slot order is deliberate: "name01" gets friend 0 as index 0, "name03" gets friend 1
		// as index 2, and "name02" gets the local user as index 1, matching the slot constants.
		mine_ttr = name_window_ttr.FindChild ( "name" + 1.ToString ( "00" ) );
		browgiName = mine_ttr.gameObject.AddComponent<UIGroupBattleNameWindow>();	// スクリプトを追加
		_names [0] = browgiName;
		browgiName.initialize ( 0, _data_mgr._friend_stationals [0]._userName );

		mine_ttr = name_window_ttr.FindChild ( "name" + 3.ToString ( "00" ) );
		browgiName = mine_ttr.gameObject.AddComponent<UIGroupBattleNameWindow>();	// スクリプトを追加
		_names [2] = browgiName;
		browgiName.initialize ( 2, _data_mgr._friend_stationals [1]._userName );

		mine_ttr = name_window_ttr.FindChild ( "name" + 2.ToString ( "00" ) );
		browgiName = mine_ttr.gameObject.AddComponent<UIGroupBattleNameWindow>();	// スクリプトを追加
		_names [1] = browgiName;
		browgiName.initialize ( 1, GetServer_UserDataMng.GetUserData().name );


		Transform correlation_transform = name_window_ttr.FindChild ( "correlation" );
		if ( correlation_transform != null ) {
			UIBattleElementRelation iac;
			
			iac = correlation_transform.gameObject.AddComponent<UIBattleElementRelation>();
		}

		_ui_panel = GetComponent < UIPanel >();
	}

	/// <summary>
	/// Only valid after Start has collected _tweens.
	/// </summary>
	public void StartIn () {
		NGUITweenUtility.Play ( _tweens,"" );
	}

	private void Update () {

		// まだ初期化が終わっていないとき	
		if ( _data_mgr == null ) {
			return;
		}


		// データが、味方のものをSetするとき、まだ取れていない事がある ..
		if ( _data_mgr._friend_sides.Exists ( set => set._traffic == null ) ) {
			return;
		}


		_names[0]._score = _data_mgr._friend_sides [0]._traffic.score;
		_names[1]._score = _data_mgr._this_side._traffic.score;
		_names[2]._score = _data_mgr._friend_sides [1]._traffic.score;

		float nowtime = Time.time;

		// 一定時間ごとに、名前と得点の表示を切り替える
		if ( ( int )( nowtime / _NAME_SCORE_CHANGE_TIME ) != ( int )( _old_time / _NAME_SCORE_CHANGE_TIME ) ) {

			if ( ( int )( nowtime / _NAME_SCORE_CHANGE_TIME ) % 2 == 0 ) {
				foreach ( UIGroupBattleNameWindow nw in _names ) {
					// Coroutines run on this object, so they keep going regardless of the plate
					// component.
					StartCoroutine ( nw.changeNameLabel ( -1 ) );
				}
			}else{
				foreach ( UIGroupBattleNameWindow nw in _names ) {
					StartCoroutine ( nw.changeNameLabel ( nw._score ) );
				}
			}
		}

		_old_time = nowtime;

		///////////////////////////////
		/// 全員のうち、何番目に高い得点かを当てはめます
		///////////////////////////////

		foreach ( UIGroupBattleNameWindow nw in _names ) {
			UIGroupBattleNameWindow nam_wnd = nw;
			// Rank is one plus the number of strictly higher scores, so ties share a rank: scores
			// 50, 80, 50 give ranks 2, 1, 2. The local copy is what the lambda captures.
			int idx = Array.FindAll ( _names, a => a._score > nam_wnd._score ).Length + 1;
			nw.setRank ( idx );
		}
		_data_mgr.battle_rank = Array.FindAll ( _names, a => a._score > _names[1]._score ).Length + 1;


		///////////////////////////////
		/// フィーバーゲージが満タンの時、
		/// フィーバーエフェクトを明滅させます
		///////////////////////////////

		_names[0].setFever ( _data_mgr._friend_sides [0]._traffic.isInFever );
		_names[1].setFever ( _data_mgr._this_side._traffic.isInFever );
		_names[2].setFever ( _data_mgr._friend_sides [1]._traffic.isInFever );

		// Cosine with a one-second period, swinging between 0.8 and -0.2; at t = 0 it is 0.8 and
		// at t = 0.5 it is -0.2.
		float fever_alpha = 0.3f + 0.5f * Mathf.Cos ( Time.time * Mathf.PI * 2.0f );

		foreach ( UIGroupBattleNameWindow nw in _names ) {
			if ( nw._fever_eff != null ) {
				nw._fever_eff.alpha = fever_alpha;
			}
		}
	}

	/// <summary>
	/// Disabling and re-enabling the panel in one call makes Unity run its OnDisable and OnEnable
	/// in turn.
	/// </summary>
	public void rebootPanel () {
		_ui_panel.enabled = false;
		_ui_panel.enabled = true;
	}
}
