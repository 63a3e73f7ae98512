/// <summary>
/// UnitSkillTypeTye03
/// </summary>
///<remarks>
///　スキル名：マグネットup<br/>
///　ユニットの重さを軽くする<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_DietUnit : BattleUnitSkillBase
{
	private float _dietWight;
	private float _baseWeight;

	// このスキルが現在発動中か
	private bool _currentExecute = false;

	private readonly Color _CHANGE_COLOR = new Color( 0.5f, 0.6f, 0.7f );

	//スキル初期化処理
	protected override void	_Initialize()
	{
		// The lowered mass never goes below 0.1. For example, mass 3 with value_1 1 gives 2, and
		// mass 1 with value_1 2 gives 0.1.
		_dietWight = Mathf.Max(_data.mass_ - _skilldata.value_1, 0.1f);
		// Kept so otherIsThrown can put the original mass back.
		_baseWeight = _data.mass_;

		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		_currentExecute = true;
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		if( _isOnExecute )
		{
			// Applies only to this skill's own units, and hooks each one so it can be restored
			// later.
			foreach( var b in _unitBase )
			{
				b._stateColor = _CHANGE_COLOR;
				b._baseMass = _dietWight;
				b.ChangeMass( -1 );
				b.AddOnThrown( otherIsThrown );
			}
			_isOnExecute = false;
		}
	}

	/// <summary>
	/// On throws after CountTurn has cleared _currentExecute, this puts back the original mass and
	/// color.
	/// </summary>
	private void otherIsThrown( BattleUnitBase bub )
	{
		if ( !_currentExecute )
		{
			bub._baseMass = _baseWeight;
			bub.ChangeMass( -1 );
			bub._stateColor = BattleUnitBase._UNIT_BASE_COLOR;
		}
	}

	protected override void	_CountTurn( bool is_to_start_fever )
	{
		_currentExecute = false;
	}
}
