/*
 * Shows the crane-mix screen with before and after stats. setBase loads the base crane's master
 * data and computed stats, fills its name, type, evolution icons, stats and current bonuses, and
 * empties the five material slots. setMaterials fills the slots from the chosen cranes and stores
 * the bonus values after mixing and the bell cost. Both then call updateLabel to redraw the
 * "after" column and the price. Update enables the mix buttons only when a cost is set and the
 * user has enough bells. setBase must run before setMaterials, because updateLabel reads
 * calcedParam_ and the base icon's crane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuParts_CraneMix : MenuPartsBase
{
	private Transform transform_;
	private TextMessage textMsg_;

	private UILabel label_Crane_Name_;
	private UILabel label_Crane_Type_;
	private UILabel Label_HP_Num_;
	private UILabel Label_HP_Num_Plus_;
	private UILabel Label_Guard_Num_;
	private UILabel Label_Guard_Num_Plus_;
	private UILabel Label_Cure_Num_;
	private UILabel Label_Cure_Num_Plus_;
	private UILabel Label_Power_Num_;
	private UILabel Label_Power_Num_Plus_;
	private UILabel Label_Weight_Num_;
	private UILabel Label_Weight_Num_Plus_;
	private UILabel Label_HP_Num_After_;
	private UILabel Label_Guard_Num_After_;
	private UILabel Label_Cure_Num_After_;
	private UILabel Label_Power_Num_After_;
	private UILabel Label_Weight_Num_After_;
	private UILabel Label_Price_Value_;
	/// <summary>
	/// Exactly five material slots are created in Initialize and reused on every setBase and
	/// setMaterials call.
	/// </summary>
	private MenuParts_IconCrane[] materialIcons_ = new MenuParts_IconCrane[5];

	private UIButton[] mixButtons_ = null;

	private Param_m_crane m_crane_;
	private CalcedUserCraneParam calcedParam_;

	private Transform Evo_Icon_ = null;
	/// <summary>
	/// evoLv_ counts the ancestors of the base crane. evoLvMax_ adds its descendants to that,
	/// giving the full chain length minus one.
	/// </summary>
	private int evoLv_ = 0;
	private int evoLvMax_ = 0;
	/// <summary>
	/// Bonus totals after mixing, compared in updateLabel against the crane's current bonuses and
	/// the computed maxima.
	/// </summary>
	private int afterHp_;
	private int afterGuard_;
	private int afterCure_;
	private int afterPower_;
	private int afterWeight_;
	/// <summary>
	/// A value of 0 means nothing is set to mix, and Update then keeps the mix buttons disabled.
	/// </summary>
	private int needBell_;

	/// <summary>
	/// Labels whose after-value reached the maximum, mapped to their yellow text, so that
	/// switchLabel can alternate them with the max message.
	/// </summary>
	private Dictionary<UILabel , string> switchLabelDic_ = new Dictionary<UILabel, string>();

	private MenuParts_IconCrane baseIcon_ = null;

	private System.Action buttonCB_ChoiceBase_ = null;
	private System.Action buttonCB_ChoiceMaterial_ = null;
	private System.Action<MenuParts_IconCrane , bool> buttonCB_Hold_ = null;
	private System.Action<int> buttonCB_Mix_ = null;

	//=========================================================================
	public override void Initialize()
	{
		if ( isInit_ ) return;

		textMsg_ = TextMessage.Instance;
		transform_ = transform;

		Transform craneDetail = transform_.Find( "Crane_Detail/Crane_Name" );
		label_Crane_Name_ = craneDetail.Find( "label_Crane_Name" ).GetComponent<UILabel>();
		label_Crane_Type_ = craneDetail.Find( "label_Crane_Type" ).GetComponent<UILabel>();
		Evo_Icon_ = craneDetail.Find( "Evo_Icon" );

		Transform paramPlate = transform_.Find( "Crane_Detail/Param/Before" );
		Label_HP_Num_ = paramPlate.Find( "Label_HP_Num" ).GetComponent<UILabel>();
		Label_HP_Num_Plus_ = paramPlate.Find( "Label_HP_Num_Plus" ).GetComponent<UILabel>();
		Label_Guard_Num_ = paramPlate.Find( "Label_Guard_Num" ).GetComponent<UILabel>();
		Label_Guard_Num_Plus_ = paramPlate.Find( "Label_Guard_Num_Plus" ).GetComponent<UILabel>();
		Label_Cure_Num_ = paramPlate.Find( "Label_Cure_Num" ).GetComponent<UILabel>();
		Label_Cure_Num_Plus_ = paramPlate.Find( "Label_Cure_Num_Plus" ).GetComponent<UILabel>();
		Label_Power_Num_ = paramPlate.Find( "Label_Power_Num" ).GetComponent<UILabel>();
		Label_Power_Num_Plus_ = paramPlate.Find( "Label_Power_Num_Plus" ).GetComponent<UILabel>();
		Label_Weight_Num_ = paramPlate.Find( "Label_Weight_Num" ).GetComponent<UILabel>();
		Label_Weight_Num_Plus_ = paramPlate.Find( "Label_Weight_Num_Plus" ).GetComponent<UILabel>();

		paramPlate = transform_.Find( "Crane_Detail/Param/After" );
		Label_HP_Num_After_ = paramPlate.Find( "Label_HP_Num" ).GetComponent<UILabel>();
		Label_Guard_Num_After_ = paramPlate.Find( "Label_Guard_Num" ).GetComponent<UILabel>();
		Label_Cure_Num_After_ = paramPlate.Find( "Label_Cure_Num" ).GetComponent<UILabel>();
		Label_Power_Num_After_ = paramPlate.Find( "Label_Power_Num" ).GetComponent<UILabel>();
		Label_Weight_Num_After_ = paramPlate.Find( "Label_Weight_Num" ).GetComponent<UILabel>();

		Label_Price_Value_ = transform_.Find( "Anchor/CraneMix_parts_01/Label/Label_Price_Value" ).GetComponent <UILabel>();

		// The same prefab backs the base icon and all five material icons, and each one gets the
		// shared click and hold handlers.
		GameObject prefab_craneIcon = Resources.Load ("Prefabs/GUI/Menu/hang_item_01") as GameObject;
		GameObject baseCraneObj = NGUITools.AddChild (transform_.Find ("Crane_Detail/Root_Crane").gameObject, prefab_craneIcon);
		baseIcon_ = baseCraneObj.AddComponent<MenuParts_IconCrane>();
		UIGrid uiGrid = transform_.Find( "Anchor/CraneMix_parts_01/Crane_Root" ).GetComponent<UIGrid>();

		baseIcon_.InitializeParts (null);
		baseIcon_.SetButtonCB_OnClick (OnClick);
		baseIcon_.SetButtonCB_OnHold (OnHold);
		for( int i = 0; i < materialIcons_.Length; i++ )
		{
			GameObject craneObj = NGUITools.AddChild (uiGrid.gameObject, prefab_craneIcon);
			materialIcons_[i] = craneObj.AddComponent<MenuParts_IconCrane>();
			materialIcons_[i].InitializeParts (null);
			materialIcons_[i].SetButtonCB_OnClick (OnClick);
			materialIcons_[i].SetButtonCB_OnHold (OnHold);
		}
		// Asks the grid to lay out the newly added slot icons.
		uiGrid.repositionNow = true;

		Utility.setupButton (transform_.Find("UI").gameObject, true, eButtonTrigger.Click, this);
		// Every UIButton component on Button1 is kept here so that Update can set their state each
		// frame.
		mixButtons_ = transform_.Find ("UI/Under/2Button/Button1").GetComponents<UIButton> () ;
		isInit_ = true;
	}

	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		// The part stays hidden until its owner activates it.
		gameObject.SetActive( false );
		yield break;
	}

	void Update(){
		if ( mixButtons_ != null ){
			// Runs every frame. For example, with needBell_ 500 and bell_now 300 the buttons are
			// Disabled, and with bell_now 600 they are Normal.
			if ( needBell_==0 || GetServer_UserDataMng.GetUserData().bell_now < needBell_){
				foreach( UIButton button in mixButtons_ ){
					button.SetState (UIButtonColor.State.Disabled, true);
				}
			} else {
				foreach( UIButton button in mixButtons_ ){
					button.SetState (UIButtonColor.State.Normal, true);
				}
			}
		}
	}

	public void setBase( Param.UserCrane crane ) {
		m_crane_ = MasterData.getCraneData (crane.m_crane_id);

		calcedParam_ = GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, m_crane_ );
		evoLv_ = 0;
		// calcEvoLv walks prev_crane_id links and calcEvoLvMax walks next links via
		// getCraneDataFromPrevId. For example, the middle crane of a three-stage line gives evoLv_
		// 1 and evoLvMax_ 2, so Icon_02 and Icon_03 show, with 02 On and 03 Off.
		calcEvoLv( m_crane_.prev_crane_id );
		evoLvMax_ = evoLv_;
		calcEvoLvMax( m_crane_.id );
		// 進化情報の表示
		Evo_Icon_.Find ("Icon_02").gameObject.SetActive( evoLvMax_ >= 1 );
		Evo_Icon_.Find ("Icon_03").gameObject.SetActive( evoLvMax_ >= 2 );
		Evo_Icon_.Find ("Back_1to2").gameObject.SetActive( evoLvMax_ >= 1 );
		Evo_Icon_.Find ("Back_1to3").gameObject.SetActive( evoLvMax_ >= 2 );
		Evo_Icon_.Find ("Icon_02").GetComponent<UISprite>().spriteName = evoLv_ >= 1 ? "Crane_Evo_02_On" : "Crane_Evo_02_Off";
		Evo_Icon_.Find ("Icon_03").GetComponent<UISprite>().spriteName = evoLv_ >= 2 ? "Crane_Evo_03_On" : "Crane_Evo_03_Off";

		label_Crane_Name_.text = m_crane_.name;
		// The crane's type and arm type are added to the first id of each message group. The two
		// strings then fill slots 1 and 2 of the detail message.
		string cranestr = textMsg_.getMessage( ( int )TextMessage.eID.CRANE_TYPE_01 + m_crane_.crane_type );
		string armstr   = textMsg_.getMessage( ( int )TextMessage.eID.CRANE_ARM_TYPE_01 + m_crane_.crane_arm_type );
		label_Crane_Type_.text = textMsg_.castCtrlCode (textMsg_.castCtrlCode ( textMsg_.getMessage ((int)TextMessage.eID.CRANE_DETAIL_01) , 1 , cranestr ) , 2 , armstr );

		Label_HP_Num_.text = calcedParam_.calced_hp.ToString();
		Label_Guard_Num_.text = calcedParam_.calced_def.ToString();
		Label_Cure_Num_.text = calcedParam_.calced_recovery.ToString(); // 回復
		Label_Power_Num_.text = calcedParam_.calced_power.ToString();
		Label_Weight_Num_.text = calcedParam_.calced_weight.ToString();
		
		Label_HP_Num_Plus_.text = textMsg_.castCtrlCode (textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, crane.extend_hp.ToString());
		Label_Guard_Num_Plus_.text = textMsg_.castCtrlCode (textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, crane.extend_def.ToString());
		Label_Cure_Num_Plus_.text = textMsg_.castCtrlCode (textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, crane.extend_recovery.ToString());
		Label_Power_Num_Plus_.text = textMsg_.castCtrlCode (textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, crane.extend_catch.ToString());
		Label_Weight_Num_Plus_.text = textMsg_.castCtrlCode (textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, crane.extend_weight.ToString());


		Hashtable hash = new Hashtable ();
		hash["UserCrane"] = crane;
		baseIcon_.InitializeParts (hash );
		baseIcon_.SetDrawPlate( false );
		baseIcon_.SetIcon_Lock (false);
		baseIcon_.SetLabelCraneLevel ();

		// setBase empties every material slot, so any earlier material choice is dropped when the
		// base changes.
		for (int i=0 ; i<materialIcons_.Length ; i++) {
			materialIcons_[i].InitializeParts( null );
			materialIcons_[i].SetDrawPlate( false );
			materialIcons_[i].SetIcon_Lock (false);
			materialIcons_[i].SetDrawIcon (false);
			materialIcons_[i].SetDrawLevel (false);
			materialIcons_[i].DrawRaritySet ( false );
		}
		// The after-values start equal to the current bonuses, so the after column shows no
		// increase until materials are set.
		afterHp_ = crane.extend_hp;
		afterGuard_ = crane.extend_def;
		afterCure_ = crane.extend_recovery;
		afterPower_ = crane.extend_catch;
		afterWeight_ = crane.extend_weight;
		needBell_ = 0;
		updateLabel ();
	}

	public void setMaterials( Param.UserCrane[] cranes , Param.UserCrane plusParam , int needBell   )
	{	
		Hashtable hash = new Hashtable ();
		for ( int i = 0 ; i < materialIcons_.Length ; i++ ){
			// Slots past the end of cranes, or all slots when cranes is null, are emptied. The
			// single Hashtable is reused, and its key is overwritten before each call.
			if ( cranes != null && i < cranes.Length ) {
				hash["UserCrane"] = cranes[i];
				materialIcons_[ i ].InitializeParts( hash );
				materialIcons_[ i ].SetDrawIcon( true );
				materialIcons_[ i ].SetDrawLevel( true );
				materialIcons_[ i ].DrawRaritySet ( true );
				materialIcons_[ i ].SetLabelCraneLevel ();
			} else {
				materialIcons_[ i ].InitializeParts( null );
				materialIcons_[ i ].SetDrawIcon( false );
				materialIcons_[ i ].SetDrawLevel( false );
				materialIcons_[ i ].DrawRaritySet ( false );
			}
		}
		if ( plusParam != null) {
			afterHp_ = plusParam.extend_hp;
			afterGuard_ = plusParam.extend_def;
			afterCure_ = plusParam.extend_recovery;
			afterPower_ = plusParam.extend_catch;
			afterWeight_ = plusParam.extend_weight;
		} else {
			// With no result parameters, all after-values become 0.
			afterHp_ = afterGuard_ = afterCure_ = afterPower_ = afterWeight_ = 0;
		}
		needBell_ = needBell;
		updateLabel ();
	}

	private void calcEvoLv( int prev_crane_id )
	{
		Param_m_crane prevdata = MasterData.getCraneData (prev_crane_id);
		// The recursion ends only when a lookup returns null, so each step of the chain adds 1 to
		// evoLv_.
		if (prevdata != null) {
			evoLv_++;
			calcEvoLv (prevdata.prev_crane_id);
		}
	}

	private void calcEvoLvMax( int crane_id )
	{
		Param_m_crane nextdata = MasterData.getCraneDataFromPrevId (crane_id);
		if (nextdata != null) {
			evoLvMax_++;
			calcEvoLvMax( nextdata.id );
		}
	}

	private void OnClick( GameObject arg )
	{
		// Clicking the base plays a sound before calling the base callback. A click on any
		// material slot, even an empty one, calls the material callback.
		if( baseIcon_.GetButtonObject() == arg ){
			if( buttonCB_ChoiceBase_ != null ){
				Sound.Instance.playSe(eSe.c_se1);
				buttonCB_ChoiceBase_();
			}
			return;
		}
		for( int i = 0; i < materialIcons_.Length; i++ ){
			if( materialIcons_[ i ].GetButtonObject() == arg ){
				if( buttonCB_ChoiceMaterial_ != null ){
					buttonCB_ChoiceMaterial_(  );
				}
				return;
			}
		}
	}

	public void SetButtonCB_BaseChoice( System.Action method )
	{
		buttonCB_ChoiceBase_ = method;
	}

	public void SetButtonCB_MaterialChoice( System.Action method )
	{
		buttonCB_ChoiceMaterial_ = method;
	}

	private void OnHold( GameObject arg )
	{
		if( baseIcon_.GetButtonObject() == arg ){
			if( buttonCB_Hold_ != null ){
				buttonCB_Hold_( baseIcon_ , false );
			}
			return;
		}
		for( int i = 0; i < materialIcons_.Length; i++ ){
			// Unlike OnClick, a hold is ignored on a material slot whose icon is not drawn. The
			// bool is false for the base and true for a material.
			if( materialIcons_[ i ].IsDrawIconActive () && materialIcons_[ i ].GetButtonObject() == arg ){
				if( buttonCB_Hold_ != null ){
					buttonCB_Hold_( materialIcons_[ i ] , true  );
				}
				return;
			}
		}

	}

	public void SetButtonCB_Hold( System.Action<MenuParts_IconCrane,bool> method )
	{
		buttonCB_Hold_ = method;
	}

	private void OnClick_Button1()
	{
		if( buttonCB_Mix_!= null ){
			// Hands the current cost to the owner, which does the actual mix.
			buttonCB_Mix_( needBell_ );
		}
	}

	public void SetButtonCB_Mix( System.Action<int> method )
	{
		buttonCB_Mix_ = method;
	}

	private void OnClick_Button2()
	{
		if( buttonCB_ChoiceMaterial_ != null ){
			buttonCB_ChoiceMaterial_(  );
		}
	}

	private void updateLabel() {
		// afterParamMsg uses Dictionary.Add, which throws on a duplicate key, so the dictionary
		// must be cleared before every redraw.
		this.switchLabelDic_.Clear ();
		Param.UserCrane crane = baseIcon_.getUserCrane ();
		afterParamMsg (Label_HP_Num_After_, crane.extend_hp, afterHp_ , calcedParam_.extend_hp_max);
		afterParamMsg (Label_Guard_Num_After_, crane.extend_def, afterGuard_, calcedParam_.extend_def_max);
		afterParamMsg (Label_Cure_Num_After_, crane.extend_recovery, afterCure_, calcedParam_.extend_recovery_max);
		afterParamMsg (Label_Power_Num_After_, crane.extend_catch, afterPower_, calcedParam_.extend_power_max);
		afterParamMsg (Label_Weight_Num_After_, crane.extend_weight, afterWeight_, calcedParam_.extend_weight_max);
		Label_Price_Value_.text = needBell_.ToString ();
	}

	/// <summary>
	/// For example, with current 10, after 25 and max 20, the after-value is capped at 20 and shown
	/// in yellow, and the label blinks with the max message. With current 20 = max, only the max
	/// message shows. With after 15 it is yellow, and with after 10 or less it is plain.
	/// </summary>
	private void afterParamMsg( UILabel label , int current, int after, int max ) {
		if (current == max) {
			label.text = textMsg_.getMessage ((int)TextMessage.eID.PLAM_UP_MAX);
			return;
		}
		if (after > max) {
			after = max; 
		}
		string msg = textMsg_.castCtrlCode(textMsg_.getMessage(( int )TextMessage.eID.PLAM_UP_02) , 1, after.ToString());
		if (after == max) {
			label.text = textMsg_.getColorCode ("[Yellow]") + msg;
			// 最大値の色切り替え用にセットしておく
			switchLabelDic_.Add (label , label.text);
			return;
		}
		if ( current < after ) {
			label.text = textMsg_.getColorCode ("[Yellow]") + msg;
		} else {
			label.text = msg;
		}
	}


	void OnEnable()
	{
		// Unity stops a component's coroutines when its GameObject is deactivated, so each enable
		// starts one fresh loop.
		StartCoroutine( switchLabel () );
	}

	private IEnumerator switchLabel() {
		// OnEnable can run before Initialize has set textMsg_, so the loop waits for it.
		while( textMsg_ == null ){
			yield return null;
		}
		// Each labelled value shows for 2 seconds, then the max message shows for 2 seconds, and
		// this repeats.
		string maxLabel = textMsg_.getMessage ((int)TextMessage.eID.PLAM_UP_MAX);
		while (true) {
			foreach( KeyValuePair<UILabel, string> item in switchLabelDic_ ){
				item.Key.text = 	item.Value;
			}
			yield return new WaitForSeconds( 2.0f );
			foreach( KeyValuePair<UILabel, string> item in switchLabelDic_ ){
				item.Key.text = maxLabel;
			}
			yield return new WaitForSeconds( 2.0f );
		}
	}

	public bool checkRareInSelectedCrane() {
		for (int i = 0; i < materialIcons_.Length; i++ ){
			// Empty slots are skipped, and any filled slot whose master rarity is 3 or higher
			// makes this true.
			if ( materialIcons_[ i ].getUserCrane() == null ) {
				continue;
			}
			if ( materialIcons_[ i ].getMCrane().crane_rarity < 3 ) {
				continue;
			}
			
			return true;
		}
		return false;
	}
}
