/*
 * Tracks the current combo count in static state shared by all callers and shows a combo number
 * near a unit, reusing display objects kept in one pool per unit size. Initialize must run first:
 * it reads the ticket threshold, zeroes the count, and loads one prefab for each of the three
 * sizes. DispCombo ignores counts below 2. At the threshold count it may grant a ticket item
 * through the top controller, and then it asks GetAvailable for a display to show the number.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboManager : MonoBehaviour {
	public static int _combo { get; private set; }
	private static int _GET_TICKET_NUM = 0;

	private static readonly string[] PREFAB_PATH = { 
		"prefabs/GUI/Battle/combo_Ss", 
		"prefabs/GUI/Battle/combo_Ms", 
		"prefabs/GUI/Battle/combo_Ls"
	};
	private List<ComboDisplay>[] _comboLists;
	private GameObject[] _preafb;
	private Transform _transform;
	private UIBattleTopController _top;
	private bool _have_bonus;

	public bool IsInAction(){
		foreach (var list in _comboLists) {
			foreach (var disp in list) {
				if( disp.IsAvailable == false ){
					return true;
				}
			}
		}
		return false;
	}


	/// ターンリセット
	public static void ResetTurn()
	{
		_combo = 0;
	}

	/// コンボ力取得
	public static float GetComboPower( int comboNum = -1, float combo_powerup = 0)
	{
		// A negative argument advances the shared count by one and uses that value; otherwise the
		// given number overwrites the count.
		if (comboNum < 0) {
			_combo++;
			comboNum = _combo;
		}
		_combo = comboNum;
		// With combo_powerup 0.1 and comboNum 3 this gives 1 + 0.1 * 2 = 1.2; counts of 1 or less
		// give exactly 1.
		return 1 + combo_powerup * Mathf.Max(comboNum - 1, 0);
	}


	public void Initialize( Transform parent ,UIBattleTopController top)
	{
		_have_bonus = Part_Battle.instance._saveData.gimmick_id > 0;
		_transform = transform;
		_top = top;
		Utility.setParent(gameObject , parent, true);

		_GET_TICKET_NUM = SettingData.getInt("combonum_to_get_ticket");
		// A missing, zero or negative setting falls back to a threshold of 6.
		if( _GET_TICKET_NUM <= 0 ){
			_GET_TICKET_NUM = 6;
		}

		_combo = 0;

		_comboLists = new List<ComboDisplay>[ 3 ];
		for( int i = 0 ; i < _comboLists.Length ; i ++ ){
			_comboLists[ i ] = new List<ComboDisplay>();
		}

		_preafb = new GameObject[ 3 ];
		for( int i = 0 ; i < _preafb.Length ; i ++ ){
			_preafb[ i ] = (GameObject) Resources.Load( PREFAB_PATH[ i ] );
		}

	}

	public void DispCombo( float localX , CommonDefine.Unit_Size size , int comboNum , bool isColosseum = false )
	{
		if( comboNum >= 2 )
		{
			// The ticket needs a gimmick, no colosseum and no fever, and the count must equal the
			// threshold exactly, so a combo that starts above it grants nothing.
			if( _have_bonus && comboNum == _GET_TICKET_NUM && isColosseum == false && Part_Battle.instance._codedData.is_fever == false ){
				QuestGetItemData getItem = new QuestGetItemData();
				getItem.incentive = new Param_m_incentive();
				getItem.incentive.object_type = 8;
				getItem.incentive.id = 0;
				getItem.incentive.object_id = 1;
				getItem.incentive.num = 1;
				getItem.type = CommonDefine.Object_Type_Data.Object_Type_Ticket;
				getItem.id = 1;
				_top.AddNum( getItem );
				_top.AddDispNum( getItem );
			}
			ComboDisplay d = GetAvailable( localX , size );
			d.DispCombo( comboNum , localX );
		}
	}

	/// <summary>
	/// Prefers a display already at the same x position, then any idle one. Only if neither exists
	/// does it instantiate the size's prefab and add the new display to that pool, so pools only
	/// grow.
	/// </summary>
	private ComboDisplay GetAvailable( float localX , CommonDefine.Unit_Size size ){

		for( int i = 0 ; i < _comboLists[ (int)size ].Count ; i ++ ){
			if( _comboLists[ (int)size ][ i ]._transform.localPosition.x == localX ){
				return _comboLists[ (int)size ][ i ];
			}
		}

		for( int i = 0 ; i < _comboLists[ (int)size ].Count ; i ++ ){
			if( _comboLists[ (int)size ][ i ].IsAvailable ){
				return _comboLists[ (int)size ][ i ];
			}
		}

		ComboDisplay display = ((GameObject)Instantiate( _preafb[ (int)size ] )).AddComponent<ComboDisplay>();
		display.Initialize( _transform );
		_comboLists[ (int)size ].Add( display );

		return display;
	}

	public static bool isAdditive(int comboNum)
	{
		if (2 <= comboNum && comboNum <= 6) {
			return true;
		}
		return false;
	}
}
