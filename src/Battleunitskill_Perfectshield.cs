/// <summary>
/// UnitSkillTypePerfectShield
/// </summary>
///<remarks>
///　スキル名：完全防御<br/>
///　○ターンの間、完全に攻撃を回避できる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Perfectshield : BattleUnitSkillBase
{
	private CraneController.CraneSkillDeffence _deffence;

	//スキル初期化処理
	protected override void	_Initialize()
	{
		_deffence = new CraneController.CraneSkillDeffence();
		// Very large defence value added to the crane as a single entry.
		_deffence._deffence = 100000f;
		_deffence._elment = (CommonDefine.Element)_skilldata.element_1;
		_deffence._turn = -1;

		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );

		// Lasts value_1 turns, or one fewer in Colosseum.
		_skill_effective_turn = (int)_skilldata.value_1;
		if ( Part_Battle.instance._saveData.state == Part_Battle.eState.Colosseum )
		{
			_skill_effective_turn--;
		}
	}

	private int _skill_effective_turn = 0;
	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		_skillTurn = _skill_effective_turn;
		// The entry's turn is one more than _skillTurn.
		_deffence._turn = _skillTurn + 1;
		bub._skillAttack = _skillAttack;

		// The icon is given value_1 itself, without the Colosseum reduction.
		_icons.AddState( UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon03, (int)(_skilldata.value_1) );
		_crane._skillDeffence.Add( _deffence );
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		if ( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}

	//ターン終了時の処理
	protected override void	_CountTurn( bool is_to_start_fever )
	{
		// The turn that starts fever is not counted.
		if ( is_to_start_fever ) return;
		_skillTurn --;
		// Starting at 2, _skillTurn goes 2, 1, 0, -1, so the shield is removed on the third
		// counted turn.
		if ( _skillTurn < 0 )
		{
			_crane._skillDeffence.Remove( _deffence );
		}
	}
}
