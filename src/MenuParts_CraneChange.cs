/*
 * Builds a crane-swap confirmation panel that shows the current crane and its replacement side by
 * side, with a stat panel and an icon for each. Initialize must run before setDetail because it
 * creates the two detail panels and the two icons. The back and decide buttons call callbacks that
 * the caller sets beforehand.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_CraneChange : MenuPartsBase
{
	/// <summary>
	/// ゲームオブジェクト.
	/// </summary>
	private Transform transform_;

	/// <summary>
	/// 戻るボタンを押した時のコールバック
	/// </summary>
	private System.Action changeCraneCB_Back;

	/// <summary>
	/// 決定ボタンを押した時のコールバック
	/// </summary>
	private System.Action changeCraneCB_OK;

	/// <summary>
	/// 交換前クレーンの予定詳細
	/// </summary>
	private MenuParts_CraneDetailMini beforeDetail_;

	/// <summary>
	/// 交換後クレーンの予定詳細
	/// </summary>
	private MenuParts_CraneDetailMini afterDetail_;

	/// <summary>
	/// 交換前クレーンのアイコン
	/// </summary>
	private MenuParts_IconCrane beforeIcon_;

	/// <summary>
	/// 交換後クレーンのアイコン
	/// </summary>
	private MenuParts_IconCrane afterIcon_;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Initialize()
	{
		// The guard stops a second call from adding duplicate components and icons.
		if( isInit_ == true ){
			return;
		}
		
		transform_		 = transform;

		// Each child of 2Button is registered with this component's handler of its name:
		// OnClick_Button1 goes back, OnClick_Button2 decides.
		Utility.setupButton( transform_.Find("2Button").gameObject, true, eButtonTrigger.Click, this );

		// 交換前のクレーン
		Transform traCrane = transform_.Find("Crane");
		Transform traDetailBasis = traCrane.Find("Before");
		// Both detail panels are added at runtime and initialized at once, so their labels are
		// looked up before setDetail uses them.
		beforeDetail_ = traDetailBasis.gameObject.AddComponent<MenuParts_CraneDetailMini>();
		afterDetail_  = traCrane.Find("After").gameObject.AddComponent<MenuParts_CraneDetailMini>();
		beforeDetail_.Initialize();
		afterDetail_.Initialize();

		// クレーンアイコンルート
		Transform traIconRootBefore = traCrane.Find("CraneIcon_Root_R");
		Transform traIconRootAfter = traCrane.Find("CraneIcon_Root_L");
		GameObject obj_craneIconRootBefore = traIconRootBefore.gameObject;
		GameObject obj_craneIconRootAfter = traIconRootAfter.gameObject;

		// One prefab is loaded and instantiated twice, once under each icon root, and each copy
		// gets its own icon component.
		GameObject iconPrefab_ = Resources.Load("Prefabs/GUI/Menu/hang_item_01") as GameObject;
		
		GameObject obj_iconBefore	 = NGUITools.AddChild( obj_craneIconRootBefore, iconPrefab_ );
		GameObject obj_iconAfter	 = NGUITools.AddChild( obj_craneIconRootAfter, iconPrefab_ );
		beforeIcon_ = obj_iconBefore.AddComponent<MenuParts_IconCrane>();
		afterIcon_ = obj_iconAfter.AddComponent<MenuParts_IconCrane>();

		isInit_		 = true;
	}
	
	
	/// <summary>
	/// メニューが生成されたタイミングで初期化
	/// </summary>
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		yield break;
	}
	
	
	/// <summary>
	/// 終了.
	/// </summary>
	public override void FinalizeParts()
	{
	}
	
	
	/// <summary>
	/// 詳細をセット.
	/// </summary>
	public void setDetail( Param.UserCrane beforeCrane, Param.UserCrane afterCrane )
	{
		// Each panel gets the other crane as its compare target, so a stat is highlighted on
		// whichever side has the higher total. A null crane on one side shows dashes there and
		// disables highlighting on the other side.
		beforeDetail_.setDetail( beforeCrane, afterCrane );
		afterDetail_.setDetail( afterCrane, beforeCrane );

		// The same Hashtable is reused: the UserCrane key is overwritten with the second crane
		// before the second icon is initialized.
		Hashtable hash = new Hashtable();
		hash["UserCrane"] = beforeCrane;
		beforeIcon_.InitializeParts(hash);
		// A null crane hides the icon, the level and the rarity, and the level label is only
		// filled when a crane exists.
		beforeIcon_.SetDrawIcon(beforeCrane != null);
		beforeIcon_.SetDrawLevel(beforeCrane != null);
		beforeIcon_.DrawRaritySet(beforeCrane != null);

		if(beforeCrane != null){
			beforeIcon_.SetLabelCraneLevel();
		}

		hash["UserCrane"] = afterCrane;
		afterIcon_.InitializeParts(hash);
		afterIcon_.SetDrawIcon(afterCrane != null);
		afterIcon_.SetDrawLevel(afterCrane != null);
		afterIcon_.DrawRaritySet(afterCrane != null);

		if(afterCrane != null){
			afterIcon_.SetLabelCraneLevel();
		}
	}
	
	
	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	private void OnClick_Button1()
	{
		// With no callback set, the button does nothing and plays no sound.
		if( changeCraneCB_Back != null ){
			Sound.Instance.playSe( eSe.c_se2,false , 1.0f);
			changeCraneCB_Back();
		}
	}
	
	
	/// <summary>
	/// 決定ボタンが押された
	/// </summary>
	private void OnClick_Button2()
	{
		if( changeCraneCB_OK != null ){
			Sound.Instance.playSe( eSe.c_se1,false,1.0f );
			changeCraneCB_OK();
		}
	}
	
	
	/// <summary>
	/// 戻るボタンが押された時の処理をセットする.
	/// </summary>
	public void SetChangeCraneCB_Back( System.Action method )
	{
		changeCraneCB_Back = method;
	}
	
	
	/// <summary>
	/// 決定ボタンが押された時の処理をセットする.
	/// </summary>
	/// <param name="method">Method.</param>
	public void SetChangeCraneCB_OK( System.Action method )
	{
		changeCraneCB_OK = method;
	}
}
