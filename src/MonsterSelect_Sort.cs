/*
 * Lays out unit icons for a monster selection list. Init loads the evolution tip and item prefabs,
 * which SetListSort needs when the type is Evolution; that path builds one tip per unit, parents
 * each icon into its tip, and aligns the tips' position tweens with the grid rows. EndListSort
 * destroys whatever the evo grid holds. SortMasterId arranges icons in a table ordered by unit id.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MonsterSelect_Sort : MonoBehaviour
{
	GameObject objEvoTipResource_;
	GameObject objItemHangResource_;

	MenuParts_IconUnit[] icons_;
	Param.UserUnit[] units_;
	UITable tableNormal_;

	UIGrid gridEvo_;
	UIGrid gridSkill_;

	Transform transform_;

	public eMonsterSelectSort_Type nowType_ = eMonsterSelectSort_Type.None;

	SortEvoMonsterData[] evoMonster_ = null;

	//======================================
	// public functions.

	/// <summary>
	/// Setup list sorting.
	/// </summary>
	public void SetListSort( Param.UserUnit[] units, MenuParts_IconUnit[] icons, eMonsterSelectSort_Type sortType, GameObject draggableRoot )
	{
		icons_ = icons;
		units_ = units;
		// Only Evolution does any layout work; any other type just records nowType_.
		if( sortType == eMonsterSelectSort_Type.Evolution ){
			SortEvolution( draggableRoot );
		}
		
		nowType_ = sortType;
	}

	/// <summary>
	/// Initialize.
	/// </summary>
	public void Init()
	{
		objEvoTipResource_ = Resources.Load("Prefabs/GUI/Menu/monster_list_sort_evo") as GameObject;
		objItemHangResource_ = Resources.Load("Prefabs/GUI/Menu/hang_item_01") as GameObject;

	}

	/// <summary>
	/// Sort by unit id.
	/// </summary>
	void SortMasterId( GameObject draggableRoot )
	{
		UITable uiTab = draggableRoot.GetComponent<UITable>();
		int column = uiTab.columns;
		Vector2 pad = uiTab.padding;
		// Row count is rounded up: 23 icons in 5 columns give 4 full rows plus 1, so 5; column
		// must be non-zero.
		int rowCount = icons_.Length / column;
		if( icons_.Length % column != 0 ){
			rowCount++;
		}

		icons_ = icons_.OrderBy( n => n.GetUnitId() ).ToArray();
		
		Vector3 p = new Vector3();
		int	cnt = 0;
		p.z = 0.0f;
		for( int i=0; i<rowCount; i++ ){
			for( int l=0; l<column; l++ ){
				// Each position scales the padding by the column count and index, e.g. pad.x 10,
				// column 5 and l 2 give x 100.
				p.x = pad.x * (column * l);
				p.y = pad.y * (rowCount * i);
				Debug.Log(p);

				icons_[cnt].transform.localPosition = p;
				// UnitID check.
				Debug.Log( icons_[cnt].GetUnitId() );
				cnt++;

				// Stops once every icon is placed, so a partial last row is left short.
				if( cnt == icons_.Length ){
					return;
				}
			}
		}
	}

	/// <summary>
	/// Sort by Evolution.
	/// </summary>
	void SortEvolution( GameObject draggableRoot )
	{
		// At most 10 tips are built. Units and icons are both sorted by unit id and paired by
		// index, so the caller must pass them with matching lengths and order.
		int setCount = units_.Length;
		if( setCount > 10 ){ setCount = 10; }

		//================================================
		// obj create.
		icons_ = icons_.OrderBy( n => n.GetUnitId() ).ToArray();
		units_ = units_.OrderBy( n => n.m_unit_id ).ToArray();

		// evoMonster_ is replaced on each call; tips built earlier stay under draggableRoot until
		// EndListSort destroys them.
		evoMonster_ = new SortEvoMonsterData[setCount];
		
		for( int i=0; i<evoMonster_.Length; i++ ){
			evoMonster_[i] = new SortEvoMonsterData();
			evoMonster_[i].evoLists_ = new List<SortEvoListTipData>();

			// This loop runs once, so each entry holds exactly one tip.
			for( int l=0; l<1; l++ ){
				evoMonster_[i].evoLists_.Add( CreateEvoTipData( units_[i], icons_[i], true, draggableRoot, objEvoTipResource_, objItemHangResource_ ) );
			}
		}

		gridEvo_ = draggableRoot.GetComponent<UIGrid>();
		gridEvo_.Reposition();
		float grH = gridEvo_.cellHeight;

		//================================================
		// Position adjust.
		Vector3 pos = new Vector3(0.0f,0.0f,0.0f);
		for( int i=0; i<evoMonster_.Length; i++ ){
			for( int l=0; l<evoMonster_[i].evoLists_.Count; l++ ){
				// Row i sits at minus i cell heights, e.g. cellHeight 120 and i 3 give y -360; the
				// tweens keep their x and take z 0 so their start and end both match the row.
				pos.y = -grH * i;
				for( int k=0; k<evoMonster_[i].evoLists_[l].tweenPos_.Length; k++ ){	// make sure the actual height without tween.
					evoMonster_[i].evoLists_[l].tweenPos_[k].to = new Vector3( evoMonster_[i].evoLists_[l].tweenPos_[k].to.x, pos.y, 0.0f );
					evoMonster_[i].evoLists_[l].tweenPos_[k].from = new Vector3( evoMonster_[i].evoLists_[l].tweenPos_[k].from.x, pos.y, 0.0f );
				}
			}
		}
	}

	/// <summary>
	/// 進化一覧用
	/// </summary>
	/// <returns>The evo tip data.</returns>
	SortEvoListTipData CreateEvoTipData( Param.UserUnit unit, MenuParts_IconUnit icon, bool isTop, GameObject draggableRoot, GameObject objTip, GameObject objItem )
	{
		SortEvoListTipData tipD = new SortEvoListTipData();
		
		Param_m_unit mUnit = MasterData.getUnitData (unit.m_unit_id);
		// Looks up the unit's master data, its evolution rarity entries for that rarity and
		// attribute, and the user's items for those entries; itemIDsAry.Length then decides which
		// icons, labels and plus signs show.
		Param_m_evolution_rarity[] evoLary = MasterData.getEvolutionRarityData ( GetServer_UserUnitMng.GetUnitEvolutionRarity(mUnit), mUnit.attribute);
		Param.UEvolutionItem[] itemIDsAry = GetServer_UserItemMng.GetUserItemEvolution (evoLary);

		//============================================
		// Nesting Tip.
		GameObject tipObj = Instantiate (objTip) as GameObject;
		tipD.tipRoot_ = tipObj;
		Utility.setParent(tipObj, draggableRoot.transform, true);
		Transform chack2 = tipD.tipRoot_.transform;

		//============================================
		// Item nesting.
		tipD.itemIcon_ = new MenuParts_IconItem[ 4 ];
		for (int i=0; i < tipD.itemIcon_.Length; i++) {
			GameObject itemObj = Instantiate(objItem) as GameObject;
			Utility.setParent (itemObj, chack2.FindChild ("Background/Item_Grid"), true);

			tipD.itemIcon_[i] = itemObj.AddComponent<MenuParts_IconItem>();
			tipD.itemIcon_[i].InitializeParts(null);

			// With 2 items, icons 0 and 1 show the jewel02 sprite and icons 2 and 3 are hidden.
			if( itemIDsAry.Length > i ){
				tipD.itemIcon_[i].SetItemSprite( "jewel02" );
			}else{
				tipD.itemIcon_[i].gameObject.SetActive( false );
			}
		}

		//============================================
		// Icon nesting.
		Transform setIconTrans = chack2.FindChild("Background/MonsterIcon_Root");
		// Destroy is deferred to the end of the frame, so childCount stays stable while this loop
		// runs.
		for( int i=0; i<setIconTrans.childCount; i++ ){
			Destroy( setIconTrans.GetChild(i).gameObject );
		}
		Utility.setParent( icon.gameObject, setIconTrans, true );
		// With isTop false the icon is still reparented, but hidden.
		if( !isTop ){
			icon.gameObject.SetActive( false );
		}

		//============================================
		// LabelSetting.
		Transform labelTrans = chack2.FindChild("Background/Label");
		tipD.labelNeedItemNum_ = new UILabel[labelTrans.childCount];
		for( int i=0; i<labelTrans.childCount; i++ ){
			tipD.labelNeedItemNum_[i] = labelTrans.GetChild(i).GetComponent<UILabel>();
			// Label i is disabled once i reaches the item count, leaving one label per item.
			if( itemIDsAry.Length-1 < i ){
				tipD.labelNeedItemNum_[i].enabled = false;
			}
		}

		//============================================
		// its the sorting parent GameObject.
		tipD.tweenPos_ = tipObj.GetComponents<TweenPosition>();
		tipD.tweenAlpha_ = tipObj.GetComponents<TweenAlpha>();
		tipD.tipCollider_ = tipObj.GetComponentsInChildren<Collider>();

		// arrow.
		tipD.objArrow_ = new GameObject[3];
		for( int i=0; i<tipD.objArrow_.Length; i++ ){
			// Children are named arrow01 to arrow03; only arrow01 stays active.
			tipD.objArrow_[i] = chack2.FindChild( "Background/arrow" + (i+1).ToString("00") ).gameObject;
		}
		tipD.objArrow_[1].SetActive( false );
		tipD.objArrow_[2].SetActive( false );

		// plus
		Transform plusTrans = chack2.FindChild( "Background/Plus" );
		tipD.spritePlus_ = new UISprite[plusTrans.childCount];
		for( int i=0; i<plusTrans.childCount; i++ ){
			tipD.spritePlus_[i] = plusTrans.GetChild( i ).GetComponent<UISprite>();
			// Plus i shows only when i is below the item count minus one, so 3 items show plus 0
			// and 1.
			if( itemIDsAry.Length-1 > i ){
				tipD.spritePlus_[i].enabled = true;
			}else{
				tipD.spritePlus_[i].enabled = false;
			}
		}

		return tipD;
	}

	/// <summary>
	/// Ends the list sort.
	/// </summary>
	public void EndListSort()
	{
		if( gridEvo_!=null ){
			Transform tra = gridEvo_.transform;
			// Destroy is deferred, so indexing by childCount still visits every child.
			for( int i=0; i<tra.childCount; i++ ){
				Destroy( tra.GetChild(i).gameObject );
			}
		}
	}

	//	================================================
	class SortEvoMonsterData
	{
		public List<SortEvoListTipData> evoLists_;
	}

	/// <summary>
	/// Holds references into one instantiated tip so later code can drive its tweens, colliders and
	/// widgets.
	/// </summary>
	class SortEvoListTipData{
		public GameObject tipRoot_;				// The Parent's GameObject.
		public MenuParts_IconItem[] itemIcon_;
		public UISprite[] spritePlus_;
		public GameObject[] objArrow_;
		public TweenPosition[] tweenPos_;
		public TweenAlpha[] tweenAlpha_;
		public Collider[] tipCollider_;
		public UILabel[] labelNeedItemNum_;
	}

	//	================================================
	/// <summary>
	/// Monsterのソート用enum.
	/// </summary>
	public enum eMonsterSelectSort_Type
	{
		None,
		Evolution,
	}
}
