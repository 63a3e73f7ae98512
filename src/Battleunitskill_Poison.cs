/// <summary>
/// UnitSkillTypePoison
/// </summary>
///<remarks>
///　スキル名：毒<br/>
///　相手に毒を与える<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Poison : BattleUnitSkillBase
{
	//スキル初期化処理
	protected override void _Initialize()
	{
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );

		// Poison is value_1 times attack power plus value_2, truncated. For example, 0.5 × 120 +
		// 10 gives 70.
		_skillAttack._poison = (int)((_skilldata.value_1 * _data.attackPower_) + _skilldata.value_2);
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
	}

	//Thrown時の処理
	protected override void _OnUnitThrown(BattleUnitBase bub)
	{
		if( _isOnExecute )
		{
			_isOnExecute = false;
		}
	}

}
