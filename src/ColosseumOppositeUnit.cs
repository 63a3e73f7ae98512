/*
 * Animates one unit thrown by the opposing side toward this player's crane and reports where it
 * landed. SetData arms the unit with a clone of a Traffic_Unit and starts a 1.5 s timer, and each
 * UpdateUnit call advances the timer by Time.deltaTime. The unit rises from its hide position to
 * its hang position for 0.2 s, then flies a 1.3 s arc. At zero it applies damage, adds a
 * Traffic_UnitFlyingState to this side's reached_units and clears its data so SetData can reuse
 * it. getCounterAsSender and getCounterAsRecieve pair two units to meet halfway, and a paired unit
 * reports its partner's negative order instead of damage.
 */
using UnityEngine;

public class ColosseumOppositeUnit : MonoBehaviour
{
	/*-----------fields and properties--------*/
	#region Independents
	private static readonly Vector3 _HIDE_POS = new Vector3(0.0f, 11.0f, 40.0f);
	private static readonly Vector3 _HUNGED_POS = new Vector3(0.0f, 12.0f, 40.0f);
	/// <summary>
	/// 0.2 s wait plus 1.3 s flight equals the 1.5 s timer set in SetData.
	/// </summary>
	private const float _FLYING_WAIT_TIME = 0.2f;
	private const float _FLYING_TIME = 1.3f;
	/// <summary>
	/// In the last 0.5 s a unit can no longer be countered as sender, and damaging units preset
	/// their damage.
	/// </summary>
	private const float _CANNOT_COUNTER_REST_TIME = 0.5f;
	#endregion

	#region Cloned

	public int _m_unit_id { get; private set; }

	private Traffic_Unit _stored_data;

	private Transform _transform;
	/// <summary>
	/// Arc offset scaled by sin(S·π), so it is zero at both ends and full at the midpoint.
	/// </summary>
	private static readonly Vector3 _FLYING_ROUND_WIGHT = new Vector3(0.0f, 1.7f, -2.5f);
	private const float _ITEM_FLYING_TIME = 0.9f;
	private Vector3 hide_pos;
	private Vector3 hunged_pos;
	private Vector3 to_pos;	//to_posは毎回計算される
	private Vector3 counter_pos;

	Part_Battle _part_battle;	//ダメージは他のキャラクターにも行われる可能性があるため　＞触るなら気をつけてください
	#endregion

	#region wehile battle

	//while battle////////////////////////////
	private float _flying_rest_time;
	bool _istoCounter;

	/// <summary>
	/// Negative flying order of the counter partner, reported as the damage when a countered unit
	/// lands.
	/// </summary>
	int _counter_pair;
	#endregion
	public int flying_order
	{
		get
		{
			// -1 while the unit holds no data.
			return (_stored_data != null) ? _stored_data.flying_order : -1;
		}
	}

	/*------------methods------------*/

	/// <summary>
	/// Initializes the unit.
	/// </summary>
	/// <param name="m_unit_id">M_unit identifier.</param>
	public void Initialize(int m_unit_id)
	{
		_m_unit_id = m_unit_id;      //ユニットのボタン割り当て用の識別子
		SpriteRenderer tSpriteRenderer = GetComponent<SpriteRenderer>();
		if (tSpriteRenderer != null)
		{
			tSpriteRenderer.color = Color.gray;
		}
		_transform = this.transform;
		_transform.position = _HIDE_POS;
		_part_battle = Part_Battle.instance;
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="traffic">Data.</param>
	public void SetData(Traffic_Unit traffic,float crane_pos_x = 0.0f)
	{
		// Data arriving while a unit is still in flight is ignored.
		if (_stored_data != null)
		{
			return;
		}
		hide_pos = _HIDE_POS;
		// The x position mirrors the thrower's crane, e.g. crane_pos_x 1.2 gives x -1.2.
		hide_pos.x = -crane_pos_x;
		hunged_pos = _HUNGED_POS;
		hunged_pos.x = hide_pos.x;
		if(_part_battle._selecter._controllCrane != null)
		{
			to_pos = _part_battle._selecter._controllCrane._crane.neckTransform.position;
			// Target is jittered around the controlled crane's neck. Without a controlled crane,
			// to_pos keeps its previous value.
			to_pos += new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 0.5f), 0.0f);
		}
		_stored_data = traffic.Clone();	//データ保持
		if (traffic.scale > 0.0f)
		{
			_transform.localScale = traffic.scale * Vector3.one;
		}
		_flying_rest_time = 1.5f;
		_counter_pair = 0;
	}

	public void UpdateUnit()
	{
		
		if (_stored_data == null) return;

		//飛ばし中
		_flying_rest_time = Mathf.Max(_flying_rest_time - Time.deltaTime, 0.0f);
		if (_flying_rest_time == 0.0f)
		{
			int display = 0;
			//一番前のクレーンに飛んでくアイテム
			//相手からも動かないエネミー
			if (BattleUnitItem06.isBomb(_stored_data.m_unit_id) || _stored_data.effective_skill_m_id == -2 || _stored_data.m_unit_id < 100001)
			{
				
				if (_istoCounter)
				{
					_part_battle._effectController.play(CommonDefine.Effect.Ef_Counter, _transform.position, true);
					display = _counter_pair;
				}
				else
				{
					display = _part_battle._selecter.ExecuteColosseumDamage(_stored_data);
					if(display>0)
						_part_battle._effectController.play(CommonDefine.Effect.Ef_DMG2, Vector3.zero,true);
				}
			
				
			}

			_transform.position = _HIDE_POS;

			Traffic_UnitFlyingState flying = new Traffic_UnitFlyingState();
			flying.flying_order = _stored_data.flying_order;
			flying.damage = display;

			ColosseumDataManager.instance._thisTraffic.reached_units.Add(flying);
			_stored_data = null;
			_istoCounter = false;
			_counter_pair = 0;
			
			
		}
		else if (_flying_rest_time < _FLYING_TIME)
		{
			if(_stored_data.m_unit_id >= 100001 && !BattleUnitItem06.isBomb(_stored_data.m_unit_id) && _stored_data.effective_skill_m_id >= 0 )
			{
				//タワーユニット飛行（必ず当たる）
				float S = (_FLYING_TIME - _flying_rest_time) / _FLYING_TIME;
				_transform.position = Vector3.Lerp(hunged_pos, hide_pos, S) + _FLYING_ROUND_WIGHT * Mathf.Sin(S * Mathf.PI);

			}
			else
			{
				if (_istoCounter)
				{

					// Each frame closes 5·deltaTime of the remaining gap to the meeting point.
					to_pos += Time.deltaTime * 5 * (counter_pos - to_pos);
				}
				float S = (_FLYING_TIME - _flying_rest_time) / _FLYING_TIME;
				_transform.position = Vector3.Lerp(hunged_pos, to_pos, S) + _FLYING_ROUND_WIGHT * Mathf.Sin(S * Mathf.PI);
			}

			if (_stored_data.m_unit_id >= 100001 && !BattleUnitItem06.isBomb(_stored_data.m_unit_id) && _stored_data.effective_skill_m_id == -2)
			{
				//半分アイテム
				if(_flying_rest_time < _CANNOT_COUNTER_REST_TIME)
				{
					// On every call during the last 0.5 s, another reached_units entry with the
					// preset damage is added.
					int display = _part_battle._selecter.PresetColosseumDamage(_stored_data);
					Traffic_UnitFlyingState flying = new Traffic_UnitFlyingState();
					flying.flying_order = _stored_data.flying_order;
					if (!_istoCounter)
					{
						flying.damage = display;
					}
					if (_istoCounter)
					{
						flying.damage = _counter_pair;
					}

					ColosseumDataManager.instance._thisTraffic.reached_units.Add(flying);
				}
			}
			else if (BattleUnitItem06.isBomb(_stored_data.m_unit_id) || _stored_data.m_unit_id < 100001)
			{
				if (_flying_rest_time < _CANNOT_COUNTER_REST_TIME)
				{
					int display = _part_battle._selecter.PresetColosseumDamage(_stored_data);
					Traffic_UnitFlyingState flying = new Traffic_UnitFlyingState();
					flying.flying_order = _stored_data.flying_order;
					if (!_istoCounter)
					{
						flying.damage = display;
					}
					if (_istoCounter)
					{
						flying.damage = _counter_pair;
					}
					ColosseumDataManager.instance._thisTraffic.reached_units.Add(flying);
				}
			}
		}
		else
		{
			//待機モーション
			float S = (1.5f - _flying_rest_time) / _FLYING_WAIT_TIME;
			_transform.position = Vector3.Lerp(hide_pos, hunged_pos, S);
		}
			
	}

	public Vector3 getCounterAsSender(int flying_order)
	{
		//カウンターされていないユニットがされにいくとき
		if (_flying_rest_time <= _CANNOT_COUNTER_REST_TIME) return Vector3.zero;

		if (_istoCounter) return Vector3.zero;

		if (_stored_data.m_unit_id < 100001 || BattleUnitItem06.isBomb(_stored_data.m_unit_id) || _stored_data.effective_skill_m_id == -2)
		{
			_istoCounter = true;
			// Meeting point is halfway between this player's crane neck and the unit.
			counter_pos = (0.5f) * (_part_battle._selecter._controllCrane._crane.neckTransform.position + _transform.position);
			_counter_pair = -flying_order;
			return counter_pos;
		}
		return Vector3.zero;
		
	}

	public Vector3 getCounterAsRecieve(int flying_order,Vector3 from)  //他方がカウンター飛ばしている
	{
		// The receiving side accepts without checks and meets halfway between the sender's
		// position and its own.
		_istoCounter = true;
		counter_pos = (0.5f) * (from + _transform.position);
		_counter_pair = -flying_order;
		return counter_pos;
	}
}
