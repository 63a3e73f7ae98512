/*
 * Drives one player's name plate in the group battle display. initialize must run first: it finds
 * the plate's name and rank labels under this object and, if a matching fever child exists, that
 * child's tweens and effect texture. The owning view then calls setRank and setFever every frame.
 * It starts changeNameLabel as a coroutine to fade the label out, switch between name and score,
 * and fade it back in.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class UIGroupBattleNameWindow : MonoBehaviour {

	// 表示名称が変わる間の演出にかかる時間
	const float _TIME_CHANGING_NAME = 0.2f;
	/// <summary>
	/// Length in seconds of the scale punch played on the rank label when the rank changes.
	/// </summary>
	const float _TIME_CHANGING_RANK = 0.3f;

	TextMessage _text_mgr;

	public UILabel _name_label;
	public UILabel _rank_label;												// 順位の表示用のオブジェクト
	public UITexture _fever_eff;											// フィーバー時のエフェクト

	public UITweener[] _fever_move;											// フィーバー開始時の演出用

	public int _idx;														// この全員の中での番号 ( 1, 2, 3 )
	public int _score;														// この人物が持つポイント

	bool _is_fever;															// フィーバー状態にあるか

	string _name;															// 表示するプレイヤー名
	int _rank = 1;															// 現在の順位

	/// <summary>
	/// idx is zero-based but stored one-based, so idx 0 looks for children "name01_Label",
	/// "name01_Ranking" and "trans_fever01". The two label children must exist, because
	/// GetComponent is called on the FindChild result without a check.
	/// </summary>
	public void initialize ( int idx,string friend_name ) {

		_text_mgr = TextMessage.Instance;

		_name = friend_name;
		_idx = idx + 1;
		
		Transform ttr = transform;
		Debug.Log ( "Finding : name" + _idx.ToString ( "00" ) + "_Label:::" + "name" + _idx.ToString ( "00" ) + "_Ranking, under " + ttr.name );
		_name_label = ttr.FindChild ( "name" + _idx.ToString ( "00" ) + "_Label" ).GetComponent<UILabel>();
		_rank_label = ttr.FindChild ( "name" + _idx.ToString ( "00" ) + "_Ranking" ).GetComponent<UILabel>();

		// フィーバーのアイコンは、中央以外にあるので、HierarchyのUIGroupBattleTopの子Objectには入っていないため
		Transform fever_ttr = ttr.FindChild ( "trans_fever" + _idx.ToString ( "00" ) );

		// The fever child is optional; without it _fever_move keeps its assigned value and
		// setFever stops before touching the tweens.
		if ( fever_ttr != null ) {
			_fever_move = NGUITweenUtility.GetTweeners ( fever_ttr,"" );
			NGUITweenUtility.Pause ( _fever_move,"" );

			_fever_eff = fever_ttr.FindChild ( "fever_eff" ).GetComponent<UITexture>();
		}

		_name_label.text = _name;

		// Message 48 is formatted by replacing control code 1 with the rank, which starts at 1.
		_rank_label.text = _text_mgr.castCtrlCode ( _text_mgr.getMessage(48), 1, _rank.ToString() );
	}


	/////////////////////////////
	/// フェードイン＆アウトして名前のテキストを入れ替えます
	/// disp_score が -1  の場合、プレイヤー名を表示
	/// disp_score が -1 以外 の場合、ポイントを表示
	/////////////////////////////
	public IEnumerator changeNameLabel ( int disp_score ) {

		// Alpha falls linearly from 1 to 0 over 0.2 s, one step per frame, so at 60 fps this takes
		// about 12 frames.
		float rest_time = _TIME_CHANGING_NAME;

		// 徐々に消えていく
		while ( rest_time > 0.0f ) {
			rest_time -= Time.deltaTime;
			_name_label.alpha = rest_time / _TIME_CHANGING_NAME;
			yield return 0;
		}

		// The last loop step can push rest_time below zero, so alpha is pinned to exactly 0 before
		// the text is swapped.
		_name_label.alpha = 0.0f;

		if ( disp_score < 0 ) {
			_name_label.text = _name;
		}else{
			// Message 50 is formatted by replacing control code 1 with the score.
			_name_label.text = _text_mgr.castCtrlCode ( _text_mgr.getMessage(50),1,disp_score.ToString() );
		}


		// 徐々に現れる
		rest_time = _TIME_CHANGING_NAME;

		while ( rest_time > 0.0f ) {
			rest_time -= Time.deltaTime;
			_name_label.alpha = 1.0f - rest_time / _TIME_CHANGING_NAME;
			yield return 0;
		}

		_name_label.alpha = 1.0f;

	}


	/////////////////////////////
	/// フィーバーになるとき
	/// ( フィーバーゲージが満タンになった )
	/////////////////////////////
	public void setFever ( bool is_fever ) {

		// Acts only on a change of state, so the per-frame calls from the owner do not restart the
		// tweens every frame.
		if ( _is_fever != is_fever ) {

			_is_fever = is_fever;

			// The state is still recorded when there are no fever tweens, so a later call with the
			// same value returns early.
			if ( _fever_move == null ) {
				return;
			}

			// Every fever tween is paused first, then only those selected by "f_in" or "f_out"
			// play, so an in-progress entry and exit never run together.
			NGUITweenUtility.Pause ( _fever_move,"" );

			if ( _is_fever ) {
				NGUITweenUtility.Play ( _fever_move,"f_in" );
			}else{
				NGUITweenUtility.Play ( _fever_move,"f_out" );
			}
		}
	}


	/////////////////////////////
	/// 順位が変わったとき
	/// ( 順位の表示を更新して演出します )
	/////////////////////////////
	public void setRank ( int rank ) {
		// Returning on an unchanged rank keeps the per-frame caller from replaying the punch
		// effect every frame.
		if ( _rank == rank ) {
			return;
		}

		_rank = rank;
		_rank_label.text = _text_mgr.castCtrlCode ( _text_mgr.getMessage(48), 1, _rank.ToString() );

		iTween.PunchScale ( _rank_label.gameObject,new Vector3 ( 2.0f,2.0f ),_TIME_CHANGING_RANK );
	}
}
