/// <summary>
/// UnitSkillTypePhysical
/// </summary>
///<remarks>
///　スキル名：小心者<br/>
///　ユニットのサイズが変わる<br/>
/// </remarks>
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rescales this skill's own units after a skill throw and restores them on later throws. Two flags
/// per unit, keyed by _index, record whether the next box event is the first since a change and
/// whether the unit is currently marked as thrown.
/// </summary>
public class Battleunitskill_Scaledownunit : BattleUnitSkillBase
{
	private Vector3 _toScale;
	private Vector3 _baseScale;
	// このスキルが現在発動中か
	private bool _currentExecute = false;

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each unit's _index must be unique within
	/// _unitBase.
	/// </summary>
	private Dictionary<int, bool> _onBoxFirstAfterSkill = new Dictionary<int, bool>();
	private Dictionary<int, bool> _isThrownAfterSkill = new Dictionary<int, bool>();

	//スキル初期化処理
	protected override void	_Initialize()
	{
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );
		// Scales x and y by value_1 and leaves z at 1.
		_toScale = new Vector3( _skilldata.value_1, _skilldata.value_1, 1);

		foreach (var u in _unitBase)
		{
			_onBoxFirstAfterSkill.Add(u._index, false);
			_isThrownAfterSkill.Add( u._index, false );
		}
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
		// A single base scale is taken from the executing unit and later restored to all of them.
		_baseScale = bub._transform.localScale;

		// Hooks the box and throw handlers only once per active turn, and only while a skill throw
		// is pending.
		if ( _isOnExecute && !_currentExecute )
		{
			Sound.Instance.playSe(eSe.b_se36);
			_currentExecute = true;
			foreach ( var u in _unitBase )
			{
				_onBoxFirstAfterSkill[u._index] = true;
				_isThrownAfterSkill[u._index] = false;
				u.AddOnBox( selfOnBox );
				u.AddOnThrown( selfOnThrown );
			}
		}
	}

	/// <summary>
	/// Acts only on the first box event after a flag change. A marked unit shrinks to _toScale and
	/// an unmarked one returns to _baseScale, after which further box events are ignored until the
	/// flag is set again.
	/// </summary>
	private void	selfOnBox( BattleUnitBase bub )
	{
		if ( _onBoxFirstAfterSkill[bub._index] )
		{
			if ( _isThrownAfterSkill[bub._index] )
			{
				bub._tobeScale = _toScale;
				_onBoxFirstAfterSkill[bub._index] = false;
			}
			else
			{
				bub._tobeScale = _baseScale;
				_onBoxFirstAfterSkill[bub._index] = false;
			}
		}
	}

	/// <summary>
	/// The first throw, while no unit is marked, marks all units at once so they all shrink on
	/// their next box event. After CountTurn, each throw of a marked unit unmarks it so it restores
	/// on its next box event. When the last one is unmarked, the skill ends. For example, with
	/// units A and B: throwing A marks both, and after the turn, throwing A then B unmarks each and
	/// ends the skill.
	/// </summary>
	private void	selfOnThrown( BattleUnitBase bub )
	{
		if( _isOnExecute )
		{
			if ( !_isThrownAfterSkill[bub._index] )
			{
				bool flg = true;
				foreach ( var f in _isThrownAfterSkill.Values )
				{
					if ( f )
					{
						flg = false;
					}
				}
				if ( flg )
				{
					foreach ( var u in _unitBase )
					{
						_onBoxFirstAfterSkill[u._index] = true;
						_isThrownAfterSkill[u._index] = true;
					}
				}
			}
			else if ( !_currentExecute)
			{
				_onBoxFirstAfterSkill[bub._index] = true;
				_isThrownAfterSkill[bub._index] = false;

				bool flg = true;
				foreach ( var f in _isThrownAfterSkill.Values )
				{
					if ( f )
					{
						flg = false;
					}
				}
				if ( flg )
				{
					_isOnExecute = false;
				}

			}
		}
	}

	protected override void _CountTurn(bool is_to_start_fever)
	{
		// Clearing this lets the next throws begin unmarking units.
		_currentExecute = false;
	}
}
