/*
 * Keeps one skill component per unit slot, up to six, on a child object named "Skills". Initialize
 * must run first: it creates that child object, the slot array and the unit list, and hands the
 * crane, enemy, effects, icons and unit data to BattleUnitSkillBase through a static call that
 * every skill shares. Resister and ChangeSkill are coroutines that create a slot's skill
 * component, wait for its cut-in setup, then register units with it. After that, battle events,
 * turn counting and readiness checks are forwarded to a skill by slot index, and slots out of
 * range or left empty are ignored. Update drives one shared blink value for all skills, and Save
 * writes each filled slot's skill id and turn counters so that Resister can restore them by slot
 * number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleUnitSkillManager : MonoBehaviour
{
	/// <summary>
	/// Slot count. It sizes _skills, and every method taking a slot rejects indexes outside 0 to 5.
	/// </summary>
	private const int _UNIT_MAX = 6;

	public Part_Battle _part_battle { get; private set; }
	public BattleUnitController _unit_manager { get; private set; }

	private UIBattleCutinController _cutin = null;
	protected UIBattleSkillIconManager _icons = null;

	// オブジェクト
	private GameObject _childObject;
	/// <summary>
	/// While true, Update stops advancing _flashTime, so the blink holds its current brightness.
	/// </summary>
	private bool _isPause = false;
	/// <summary>
	/// Unpaused time added up across frames. The cosine in Update has a one-second period, so only
	/// its fractional part changes the blink.
	/// </summary>
	private float	_flashTime;

	//全ユニット取得用
	public List<BattleUnitBase> _allUnits = null;

	// スキル
	private BattleUnitSkillBase[] _skills = null;

	//-------------------------------------------------------------------------------

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name='unit_manager'>Unit_manager.</param>
	public void	Initialize( BattleUnitController unit_manager, CraneController crane, EnemyMonstorManager enemy, BattleEffectController effects, UIBattleCutinController cutin, UIBattleSkillIconManager icons, UnitData[] unitData )
	{
		_unit_manager = unit_manager;
		_part_battle = Part_Battle.instance;

		// オブジェクト作成
		_childObject		= new GameObject( "Skills" );
		// Gathers every unit registered to any slot, with no duplicates. Skills whose value_1 is
		// positive act on this whole list instead of on their own units.
		_allUnits			= new List<BattleUnitBase>();
		_skills 			= new BattleUnitSkillBase[_UNIT_MAX];
		Utility.setParent( _childObject, gameObject.transform, true );

		// Static call, so the same targets are shared by every skill instance. It has to happen
		// before any Resister creates a skill.
		BattleUnitSkillBase.SetTargets( crane, enemy, effects, icons, unitData );
		_cutin = cutin;
		_icons = icons;
	}

	/// <summary>
	/// On the first call for a slot, this creates the skill. The master skill_type is cast to
	/// CommonDefine.Normal_Skill, and that enum name is passed to AddComponent as a component type
	/// name, so each enum name must match a skill class name. Saved state is looked up by slot_num
	/// and is null when none matches. Later calls for the same slot only register the unit.
	/// </summary>
	public IEnumerator	Resister( int unit_slot, UnitData data, BattleUnitBase bub )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) yield break;
		if ( _skills[ unit_slot ] == null )
		{
			_skills[ unit_slot ] = ( BattleUnitSkillBase )_childObject.AddComponent( ( (CommonDefine.Normal_Skill)MasterData.getUnitSkillData( data.skillId_ ).skill_type ).ToString() );
			// The name did not resolve to a component, so the coroutine stops without registering
			// the unit.
			if ( _skills[ unit_slot ] == null ) yield break;
			_skills[unit_slot].Initialize(this, unit_slot,data, _part_battle._saveData.skill_state.Find(a => a.slot_num == unit_slot));

			// The cut-in setup finishes before any unit is registered with the new skill.
			yield return StartCoroutine(_cutin.InitializeSet(unit_slot, data.elementId_, MasterData.getUnitSkillData(data.skillId_).name, data.unitId_));
		}



		if (!_allUnits.Contains(bub)) { _allUnits.Add(bub); }
		_skills[ unit_slot ].Resister( bub );
		yield break;
	}

	/// <summary>
	/// Replaces a slot's skill but keeps its units. It reads the registered units and UnitData from
	/// the old skill, writes the new skill id into that UnitData, and rebuilds the component with
	/// null in place of saved state. After the cut-in setup it registers the same units again.
	/// </summary>
	public IEnumerator ChangeSkill( int unit_slot, int skill_id )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) yield break;

		List<BattleUnitBase> resitered = _skills[unit_slot].resiteredUnits;
		UnitData ud = _skills[unit_slot].getData;

		ud.skillId_ = skill_id;

		// Unity's Destroy is deferred to the end of the frame, but the array slot is overwritten
		// right away, so only the new skill receives events from here on.
		Destroy( _skills[ unit_slot ] );

		_skills[ unit_slot ] = ( BattleUnitSkillBase )_childObject.AddComponent( ( (CommonDefine.Normal_Skill)MasterData.getUnitSkillData( ud.skillId_ ).skill_type ).ToString() );
		if( _skills[ unit_slot ] == null ) yield break;
		_skills[ unit_slot ].Initialize( this, unit_slot, ud, null );

		yield return StartCoroutine(_cutin.InitializeSet(unit_slot, ud.elementId_, MasterData.getUnitSkillData(ud.skillId_).name, ud.unitId_));

		foreach ( var bub in resitered )
		{
			if ( !_allUnits.Contains( bub ) ) _allUnits.Add( bub );
			_skills[ unit_slot ].Resister( bub );
		}
	}

	//-------------------------------------------------------------------------------

	/// <summary>
	/// Updateメソッド.
	/// </summary>
	void	Update()
	{
		if( !_isPause )
		{
			_flashTime += Time.deltaTime;
			// add_a = 0.5 * (1 - cos(2πt)), which always lies between 0 and 1. For example, t = 0
			// gives 0, t = 0.5 gives 1 and t = 1 gives 0 again, so the value pulses once per
			// second.
			float		add_a = 0.5f * ( 1f - Mathf.Cos( _flashTime * 2f * Mathf.PI ) );

			//色を変えるスキルは、点滅ロジックする
			foreach( var skill in _skills )
			{
				if ( skill != null )
					skill.UpdateColor(add_a);
			}
		}
	}

	//-------------------------------------------------------------------------------

	/// <summary>
	/// スキルの発動.
	/// </summary>
	/// <param name='unit_slot'>Unit_slot.</param>
	public bool	Execute( int unit_slot, BattleUnitBase bub )
	{
		// While in a gimmick, no skill runs, whatever the slot.
		if ( _part_battle._codedData.is_in_gimmick ) return false;
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return false;
		if( _skills[ unit_slot ] != null )
		{
			return _skills[ unit_slot ].Execute( bub );
		}

		return false;
	}

	public void	BeforeUnitThrow( int unit_slot, BattleUnitBase bub )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return ;
		if ( _skills[ unit_slot ] != null )
		{
			_skills[ unit_slot ]._BeforeUnitThrow( bub );
		}
	}

	public void	OnUnitThrown( int unit_slot, BattleUnitBase bub )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return ;
		if ( _skills[ unit_slot ] != null )
		{
			_skills[ unit_slot ].OnUnitThrown( bub );
		}
	}

	public void OnUnitBox( int unit_slot, BattleUnitBase bub )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return ;
		if ( _skills[ unit_slot ] != null )
		{
			_skills[ unit_slot ].OnUnitBox( bub );
		}
	}

	//-------------------------------------------------------------------------------

	//ターンを数える.
	public void CountTurn( bool is_to_start_fever )
	{
		// Each filled slot counts its turn in slot order, and the enhancement data is stepped down
		// only after all of them.
		foreach ( var skill in _skills )
		{
			if ( skill != null )
			{
				skill.CountTurn( is_to_start_fever );
			}
		}
		BatlleUnitEnchanceData.SelfTurnDown();
	}

	//-------------------------------------------------------------------------------

	//ポーズフラグを設定する
	public void SetPause(bool isPause)
	{
		_isPause = isPause;
	}

	//-------------------------------------------------------------------------------

	//指定されたスキルが発動できる状態かを取得する
	public bool IsToExecute( int unit_slot )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return false;
		if ( _skills[ unit_slot ] != null )
		{
			return _skills[ unit_slot ].IsToExecute;
		}
		else
		{
			return false;
		}
	}

	public void	ResetSkillBySlotId( int unit_slot )
	{
		if ( unit_slot >= _UNIT_MAX || unit_slot < 0 ) return ;
		_skills[ unit_slot ].ResetTurn();
	}

	//-------------------------------------------------------------------------------

	//現在スキル発動可能なスロット
	public List<int> getEnableSkillsSlots()
	{
		List<int> result = new List<int>();
		// Every slot is read here; empty slots are skipped.
		for ( int i = 0; i < _skills.Length; i++)
		{
			// A slot counts as ready when its remaining turns are 0 or less. For example, slots 0
			// and 3 at 0 with the rest positive give [0, 3]. The None skill resets its count to
			// 10000 every turn, so it never shows up here.
			if ( _skills[ i ] != null && _skills[ i ]._restTurn.Value <= 0 )
			{
				result.Add( i );
			}
		}
		return result;
	}

	//-------------------------------------------------------------------------------

	public void Save( List<SkillSaveData> save)
	{
		// A null list saves nothing. Clearing it means the list holds only the current slots
		// afterwards.
		if ( save == null ) return ;
		save.Clear();
		for ( int i = 0; i < _skills.Length; i++ )
		{
			SkillSaveData data = new SkillSaveData();
			if ( _skills[ i ] == null ) continue;

			data.m_skill_id = _skills[ i ]._skilldata.id;
			// Resister later finds this entry by slot_num to restore the skill's state.
			data.slot_num = i;
			data.rest_turn = _skills[ i ]._restTurn.Value;
			data.rest_execute_turn = _skills[ i ]._skillTurn;

			save.Add( data );
		}
	}
}
