/// <summary>
/// UnitSkillTypeDefenceup
/// </summary>
///<remarks>
///　スキル名：防御力アップ<br/>
///　クレーンの防御力をあげ、ダメージを減らす<br/>
/// </remarks>
using UnityEngine;

/// <summary>
/// Adds a defence entry to the crane that lasts a set number of counted turns.
/// </summary>
public class Battleunitskill_Defenseup : BattleUnitSkillBase
{
	private CraneController.CraneSkillDeffence _deffence;

	//スキル初期化処理
	protected override void _Initialize()
	{
		_deffence = new CraneController.CraneSkillDeffence();
		_deffence._deffence = _skilldata.value_1;
		_deffence._elment = (CommonDefine.Element)_skilldata.element_1;
		// Stays -1 until Execute sets the real turn count.
		_deffence._turn = -1;

		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );

		// The turn count comes from value_2 and is one lower in Colosseum. For example, value_2 =
		// 3 gives 3, or 2 in Colosseum.
		_skill_effective_turn = (int)_skilldata.value_2;
		if ( Part_Battle.instance._saveData.state == Part_Battle.eState.Colosseum )
		{
			_skill_effective_turn--;
		}
	}

	private int _skill_effective_turn = 0;
	//スキル実行処理
	protected override void _Execute( BattleUnitBase bub )
	{
		Sound.Instance.playSe(eSe.b_se36);

		_skillTurn = _skill_effective_turn;
		// The entry's turn is one more than _skillTurn, so 3 gives 4.
		_deffence._turn = _skillTurn + 1;
		bub._skillAttack = _skillAttack;

		// The icon is given value_2 itself, without the Colosseum reduction.
		_icons.AddState( UIBattleSkillIconManager.eSkillIcon.Skill_CraneIcon02, (int)(_skilldata.value_2) );
		_crane._skillDeffence.Add( _deffence );


	}

	//Thrown時の処理
	protected override void _OnUnitThrown( BattleUnitBase bub )
	{
		if ( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}

	//ターン終了時の処理
	protected override void _CountTurn( bool is_to_start_fever )
	{
		// The turn that starts fever is not counted.
		if ( is_to_start_fever ) return;
		_skillTurn --;
		// The entry is removed only when _skillTurn drops below 0. Starting at 3 it goes 3, 2, 1,
		// 0, -1, so removal happens on the fourth counted turn.
		if ( _skillTurn < 0 )
		{
			_crane._skillDeffence.Remove( _deffence );
		}
	}
}
