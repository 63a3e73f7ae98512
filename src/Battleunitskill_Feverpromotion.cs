/// <summary>
/// UnitSkillTypeFeverpromotion
/// </summary>
///<remarks>
///　スキル名：フィーバー促進<br/>
///　ユニットの威力をあげると、フィーバー状態を早く終わらせれる<br/>
/// </remarks>
using UnityEngine;

public class Battleunitskill_Feverpromotion : BattleUnitSkillBase
{
	//スキル初期化処理
	protected override void	_Initialize()
	{
		// Scales whatever _damage_value the attack already holds by value_2.
		_skillAttack._damage_value *= _skilldata.value_2;
		int en = _skilldata.element_1;
		_skillAttack._effect.Clear();
		_skillAttack._effect.Add( (CommonDefine.Effect)( (int)( _data.elementId_ ) - 1 ) );
		// An element_1 of 0 keeps the unit's element. Any other value overrides both the element
		// and the first effect, for example en = 2 gives effect 1.
		if ( en != 0 )
		{
			_skillAttack._element = (CommonDefine.Element)en;
			_skillAttack._effect[ 0 ] = (CommonDefine.Effect)( en - 1 );
		}
		// value_1 is truncated to an int before it is stored as the fever bonus.
		_skillAttack._addFever = (int)_skilldata.value_1;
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
			_isOnExecute = false;
		}
	}
}
