/*
 * Chooses skill slots 0 to 5 of the controlled crane's units, using a code in value_1, and resets
 * them. If value_2 is nonzero and no slot is chosen, it fires an arcing attack instead. The
 * crane's shield check with 10000000 can block the reset. In a group battle the raw code and the
 * attack value are reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy_Skill_Skillreset : EnemyActionBase
{
	private const float _FLYING_TIME = 1.0f;		// 飛跔時間
	private const float _FLYING_HEIGHT = 2.0f;		// 飛跔距離
	protected override IEnumerator _Action()
	{
		BattleUnitController units = null;
		// Each link in the chain is checked for null before the units are read.
		if ( Part_Battle.instance._selecter != null )
		{
			if ( Part_Battle.instance._selecter._controllCrane != null )
			{
				units = Part_Battle.instance._selecter._controllCrane._units;
			}
		}
		// ユニットが存在しないのならば何もしない
		if ( units == null )
		{
			// Ends with no damage, no reset and no group battle report.
			yield break;
		}

		int reset_data = _actionData.value_1;
		List<int> not_selected = new List<int>();
		not_selected.Add( 0 );
		not_selected.Add( 1 );
		not_selected.Add( 2 );
		not_selected.Add( 3 );
		not_selected.Add( 4 );
		not_selected.Add( 5 );
		// リセットするスロットリスト
		List<int> reset_slot_list = new List<int>();
		// 1-6のスロットをランダム
		if ( reset_data <= 6 )
		{
			for ( int i = 0; i < reset_data; i++ )
			{
				// Random.Range with int arguments excludes the upper bound, so any remaining index
				// can be chosen, and removing the chosen slot prevents repeats.
				int select_id = not_selected[ Random.Range( 0, not_selected.Count ) ];
				not_selected.Remove( select_id );
				reset_slot_list.Add( select_id );
			}
		}
		// 10か11か12なら端のものを固定で
		else if ( reset_data <= 12 )
		{
			// Codes 7 to 9 add nothing; 10 resets slot 0, 11 resets slot 5, and 12 resets both.
			if ( reset_data == 10 || reset_data == 12 )
				reset_slot_list.Add( 0 );
			if ( reset_data == 11 || reset_data == 12 )
				reset_slot_list.Add( 5 );
		}
		// 1-3のスロット端以外をランダム
		else if ( reset_data <= 104 )
		{
			// For example, 102 gives 2 picks from the inner slots 1 to 4. Codes 13 to 100 give
			// zero or fewer picks and leave the list empty.
			int select_num = reset_data - 100;
			not_selected.Remove( 0 );
			not_selected.Remove( 5 );
			for ( int i = 0; i < select_num; i++ )
			{
				int select_id = not_selected[ Random.Range( 0, not_selected.Count ) ];
				not_selected.Remove( select_id );
				reset_slot_list.Add( select_id );
			}
		}
		// 発動中のスキルのスロットかどうかを確認
		else if ( reset_data <= 1000 )
		{
			// Codes 105 to 1000 take the slots of the currently enabled skills; above 1000 the
			// list stays empty.
			reset_slot_list = units._skillManager.getEnableSkillsSlots();
		}

		// ダメージ
		if ( _actionData.value_2 != 0 && reset_slot_list.Count <= 0 )
		{
			Vector3	StartPos = _enemy._3dpos;
			Vector3	EndPos = _craneSelecter.crane_neck_pos;
			GameObject effect = _effectManager.play( CommonDefine.Effect.Ef_Bullet01, StartPos, true );
			Transform effectTrnas = effect.transform;
			Sound.Instance.playSe( eSe.b_se19 );
			float restTime = _FLYING_TIME;
			while( restTime > 0.0f )
			{
				yield return null;

				if ( _is_paused )
					continue;

				float t = restTime / _FLYING_TIME;
				effectTrnas.position = Vector3.Lerp( EndPos, StartPos, t ) + ( _FLYING_HEIGHT * Mathf.Sin( t * Mathf.PI ) * Vector3.up );
				restTime -= Time.deltaTime;
			}
			// 攻撃
			int attack = _enemy._data._data.atk;
			CommonDefine.Element elm = _enemy._data._element;
			CommonDefine.Race_Type race = _enemy._data._tribe;
			CommonDefine.Unit_Size size = _enemy._data._size;
			effect.SetActive( false );
			_effectManager.play( CommonDefine.Effect.Ef_Eattack01, EndPos, true );
			_craneSelecter.Damage( attack, elm, race, size, true );
			Sound.Instance.playSe( eSe.b_se20 );
		}
		// リセット
		else if ( !_craneSelecter._craneSkill.IsShield( 10000000 ) )
		{
			yield return StartCoroutine( units.SkillReset( reset_slot_list ) );
		}
		else
		{
			_craneSelecter._controllCrane._crane.ShieldAction( true );
		}

		// グループバトルの場合
		if ( GroupBattleDataManager.instance != null )
		{
			int attack = _enemy._data._data.atk;
			// The group battle gets zero attack when value_2 is zero, and receives the raw code
			// rather than the chosen slots.
			if ( _actionData.value_2 == 0 )
			{
				attack = 0;
			}
			CommonDefine.Element elm = _enemy._data._element;
			CommonDefine.Race_Type race = _enemy._data._tribe;
			CommonDefine.Unit_Size size = _enemy._data._size;
			GroupBattleDataManager.instance.resetAISkill( reset_data, attack, elm, race, size );
		}
	}
}
