/// <summary>
/// UnitSkillTypeHealdamage
/// </summary>
///<remarks>
///　スキル名：ドレイン<br/>
///　ユニットの威力をあげ、与えたダメージに比例して回復<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Hpabsorb : BattleUnitSkillBase
{
	//スキル初期化処理
	protected override void _Initialize()
	{
		// This assigns value_1 as the damage value rather than multiplying by it.
		_skillAttack._damage_value = _skilldata.value_1;
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );

		int en = _skilldata.element_1;
		if( en != 0 )
		{
			_skillAttack._element = (CommonDefine.Element)en;
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 );
		}
	}

	//スキル実行処理
	protected override void	_Execute( BattleUnitBase bub )
	{
		bub._skillAttack = _skillAttack;
	}

	//Thrown時の処理
	protected override void	_OnUnitThrown( BattleUnitBase bub )
	{
		if( _isOnExecute )
		{
			// The heal is the last damage times value_2, truncated. For example, 200 × 0.1 gives
			// 20.
			_crane.Heal( (int)( _skillAttack._last_damage * _skilldata.value_2 ), false );
			_isOnExecute = false;
		}
	}
}
