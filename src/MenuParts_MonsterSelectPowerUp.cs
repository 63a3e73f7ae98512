/*
 * Runs the material picker on the power-up screen, built on MenuParts_MonsterSelect, whose shared
 * fields Initialize fills with the scroll list, tables, tweens, labels and buttons.
 * StartMonsterSelectPowerUp seeds the selection from the caller's units, runs the base selection
 * coroutine, then stores the base unit and user data and fills the experience, cost and level
 * labels. MyOnClick and the reset button recompute these labels after each change. A looping
 * colour tween started in Initialize calls OnTweenUpdateConsumeMoney, which flashes the cost label
 * only while bell_now is below the cost. The OK and reset buttons forward to delegates set by the
 * owner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 強化合成画面/モンスター選択パーツクラス.
/// </summary>
public class MenuParts_MonsterSelectPowerUp : MenuParts_MonsterSelect 
{
	/// <summary>
	/// 強化対象のモンスター情報.
	/// </summary>
	private Param.UserUnit baseUnit_ = null;

	/// <summary>
	/// ボタン押下時デリゲート譲渡クラス：素材モンスター選択完了時.
	/// </summary>
	public delegate void ButtonCB_MaterialUnitSelect(Param.UserUnit[] units);

	/// <summary>
	/// ボタン押下時デリゲート譲渡クラス：選択解除時.
	/// </summary>
	public delegate void ButtonCB();

	/// <summary>
	/// モンスター選択報の初期化時に譲渡するデリゲートクラス：素材モンスター選択完了時.
	/// </summary>
	private ButtonCB_MaterialUnitSelect buttonCB_MaterialUnitSelect = null;

	/// <summary>
	/// モンスター選択報の初期化時に譲渡するデリゲートクラス：選択解除時.
	/// </summary>
	private ButtonCB buttonCB_ResetButton = null;

	/// <summary>
	/// レベルアップUI(合成によるlvのUpを表示するという意味でのlvUpUI)のLabel.
	/// </summary>
	private UILabel labelLevelUpNum_ = null;

	/// <summary>
	/// レベルアップUI(合成によるlvのUpを表示するという意味でのlvUpUI)のMessage.
	/// </summary>
	private string messageSource_LevelUpNum_ = string.Empty;

	/// <summary>
	/// 合成時の獲得経験値を表示するUILabel
	/// </summary>
	private UILabel labelExpUpNum_ = null;
	
	/// <summary>
	/// 合成消費金額UILabel.
	/// </summary>
	private UILabel labelConsumeMoney_ = null;

	/// <summary>
	/// Set right after baseUnit_ in StartMonsterSelectPowerUp. OnTweenUpdateConsumeMoney compares
	/// its bell_now against the cost.
	/// </summary>
	private Param.UserData userData_ = null;

	/// <summary>
	/// Captured in Initialize. The tween callback restores this colour on every update before
	/// deciding whether to apply the flash colour.
	/// </summary>
	private Color labelConsumeMoneyDefaultColor_;

	/// <summary>
	/// Init.
	/// </summary>
	public override void Initialize()
	{
		// Later calls return at once, so the resource loads and lookups run only on the first call
		// even though InitializeParts calls this each time.
		if(isInit_){ return; }

		transform_ = this.transform;

		//リソースのロード.
		objPartsChildResource_ = new GameObject[usePartsChildName_.Length];
		for (int i = 0; i < this.usePartsChildName_.Length; i++)
		{
			// Loaded in the same order as usePartsChildName_, so the indexes of the two arrays
			// match.
			objPartsChildResource_[i] = Resources.Load(this.usePartsChildName_[i]) as GameObject;
		}


		objScrollDraggable_			= transform_.FindChild("ScrollCameraPanel/Draggable").gameObject;
		objScrollSkillDraggable_	= transform_.FindChild("ScrollCameraPanel/Draggable_Skill").gameObject;

		tableUnit_ = objScrollDraggable_.GetComponent<UITable>();
		tableUnitskill_ = objScrollSkillDraggable_.GetComponent<UITable>();

		scrollUnitList_		= transform_.FindChild("View_Camera").GetComponent<UIDraggableCameraExtend>();
		panelUnitList_		= transform_.FindChild("ScrollCameraPanel").GetComponent<UIPanel>();
		scrollTweens_		= panelUnitList_.GetComponents<UITweener>();
		scrollUnitList_.Init();

		unitData_UsingUnits_		= new List<Param.UserUnit>();
		
		selectedUnitInfoList_ = new List<SelectedUnitInfo>();
		
		tweens_ = NGUITweenUtility.GetTweeners(transform_);
		labelPossessionNum_			= transform_.FindChild("UI/Under/Num/Info_Label").GetComponent<UILabel>();
		
		//ボタンゲームオブジェクトの取得.
		//ソート順ボタン
		GameObject objButton_Sort = transform_.FindChild("UI/Top/Sort_Window/Button_Sort").gameObject;
		GameObject objButton_OK = transform_.FindChild("UI/Under/Change/OKButton").gameObject;
		GameObject objButton_Reset = transform_.FindChild("UI/Under/Change/ResetButton").gameObject;
		
		
		//ボタンの初期化.
		Utility.setupButton(objButton_Sort, true, eButtonTrigger.Click, this);
		Utility.setupButton (objButton_OK, true, eButtonTrigger.Click, this);
		Utility.setupButton (objButton_Reset, true, eButtonTrigger.Click, this);

		labelLevelUpNum_			= transform_.FindChild("UI/Under/Change/Label_Lv_Value").GetComponent<UILabel>();
		labelExpUpNum_				= transform_.FindChild("UI/Under/Change/Label_Exp_Value").GetComponent<UILabel>();
		labelConsumeMoney_			= transform_.FindChild("UI/Under/Change/Label_Money_Value").GetComponent<UILabel>();
		labelSortOrderName_			= transform_.FindChild("UI/Top/Sort_Window/SortOrder_Label").GetComponent<UILabel>();
		
		// The label's original text is kept as a template, so each recalculation fills the control
		// codes from a fresh copy rather than from text that was already replaced.
		messageSource_LevelUpNum_ = labelLevelUpNum_.text;
		
		maxUnitPossessionNum_		= 25;
		labelPossessionNum_			= transform_.FindChild("UI/Under/Num/Info_Label").GetComponent<UILabel>();
		messeageSource_Info_		= labelPossessionNum_.text;
		
		objUIRoot_					= transform_.FindChild("UI").gameObject;
		// Two 1x1 widgets are created under the scroll camera on the NGUIFrontUI_ViewScroll layer
		// and stored in the base class's anchor fields.
		GameObject unitTopAnchor	= new GameObject("UnitTopAnchor");
		GameObject unitButtomAnchor	= new GameObject("unitButtomAnchor");
		unitTopAnchor.layer			= LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
		unitButtomAnchor.layer		= LayerMask.NameToLayer("NGUIFrontUI_ViewScroll");
		
		Utility.setParent(unitTopAnchor, scrollUnitList_.transform);
		Utility.setParent(unitButtomAnchor, scrollUnitList_.transform);
		unitTopAnchor_				= unitTopAnchor.AddComponent<UIWidget>();
		unitButtomAnchor_			= unitButtomAnchor.AddComponent<UIWidget>();
		unitTopAnchor_.width		= 1;
		unitTopAnchor_.height		= 1;
		unitButtomAnchor_.width		= 1;
		unitButtomAnchor_.height	= 1;
		
		sortCategoryInfoList_		= new List<SortCategoryInfo>();

		labelConsumeMoneyDefaultColor_ = labelConsumeMoney_.color;
		string redColorString = TextMessage.Instance.getColorCode("[Red]");
		// An empty colour code skips the tween entirely, and the cost label keeps its default
		// colour.
		if( redColorString != string.Empty ){
			redColorString = redColorString.Replace("[", string.Empty );
			redColorString = redColorString.Replace("]", string.Empty );
			
			// With the brackets stripped, the first six characters are read as three hex pairs and
			// each is divided by 255. For example, "ff8000" gives r 1, g about 0.5 and b 0. Alpha
			// is kept from the label.
			float rColor = (float)(System.Int32.Parse(redColorString.Substring(0,2), System.Globalization.NumberStyles.HexNumber)) / 255f;
			float gColor = (float)(System.Int32.Parse(redColorString.Substring(2,2), System.Globalization.NumberStyles.HexNumber)) / 255f;
			float bColor = (float)(System.Int32.Parse(redColorString.Substring(4,2), System.Globalization.NumberStyles.HexNumber)) / 255f;
			
			// Ping-pongs between the label's current colour and the parsed one every 0.5 s with
			// cubic easing. Each interpolated colour is passed to OnTweenUpdateConsumeMoney.
			iTween.ValueTo(this.gameObject, 
			               iTween.Hash("from", this.labelConsumeMoney_.color,
			            	           "to", new Color( rColor, gColor, bColor, this.labelConsumeMoney_.color.a ),
			            	           "time", 0.5f,
			            	           "onupdate", "OnTweenUpdateConsumeMoney",
			            	           "looptype", iTween.LoopType.pingPong,
			            	           "easetype", iTween.EaseType.easeInOutCubic));
		}

		isInit_ = true;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	/// <returns>The monster select parts.</returns>
	/// <param name="units">モンスター情報.</param>
	/// <param name="unitParty">パーティ情報.</param>
	public override IEnumerator InitializeParts( Hashtable args, Param.UserUnit[] units, Param.UserUnitParty[] unitParty )
	{
		// Stored on the base fields before Initialize and the base initialization run.
		userUnits_ = units;
		userParty_ = unitParty;

		Initialize ();

		// Unity can't start a coroutine on an inactive GameObject. The object is therefore
		// switched on for the base initialization and hidden again once it returns.
		this.gameObject.SetActive(true);
		yield return StartCoroutine ( base.InitializeParts ( args, units, unitParty ));
		this.gameObject.SetActive(false);

		yield break;
	}


	/// <summary>
	/// 開始.
	/// </summary>
	public IEnumerator StartMonsterSelectPowerUp( int selectMaxNum,
	                                              int targetUnitUid,
	                                              bool isEnableUsingUnitSelect, 
	                                              Param.UserUnit baseUnit,
	                                              Param.UserUnit[] selectedUnits){
		
		// Input stays off until the selection is rebuilt and the labels are filled.
		Input.enable = false;
		
		this.gameObject.SetActive(true);
		
		// A null array clears the selection. A non-empty array rebuilds the list in array order
		// with 1-based selectNum_ values and no icons; for example, two units get 1 and 2. An
		// empty non-null array leaves the previous list untouched.
		if( selectedUnits == null )
		{
			ResetSelectedUnit();
		}
		else if( selectedUnits != null
		         && selectedUnits.Length > 0){
			selectedUnitInfoList_.Clear();
			for(int i = 0; i < selectedUnits.Length; i++)
			{
				SelectedUnitInfo selectInfo = new SelectedUnitInfo();
				selectInfo.selectIcon_ = null;
				selectInfo.selectUnit_ = selectedUnits[i];
				selectInfo.selectNum_ = i + 1;
				selectedUnitInfoList_.Add(selectInfo);
			}
		}		
		
		// The base selection receives the user's full unit list from GetServer_UserUnitMng, not
		// the units passed to InitializeParts. It is sorted by attack, with all element and size
		// masks.
		yield return StartCoroutine ( base.StartMonsterSelect( selectMaxNum, targetUnitUid, isEnableUsingUnitSelect, GetServer_UserUnitMng.GetUserUnit(), null,
		                                                       MenuParts_MonsterSortPanel.eSortType.Attack,
		                                                       MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll,
		                                                       MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll) );

		// Must be set before the recalculation below, which dereferences baseUnit_.
		this.baseUnit_ = baseUnit;
		userData_ = GetServer_UserDataMng.GetUserData();
		SetNeedMoneyAndGetExpAndLevelUpNum();
		Input.enable = true;

		yield break;
	}

	/// <summary>
	/// 終了アニメーション
	/// </summary>
	public IEnumerator EndMonsterSelectPowerUp(){
		
		// Same pattern as InitializeParts: the object is active only while the base end animation
		// runs, and input is blocked during it.
		Input.enable = false;
		
		this.gameObject.SetActive(true);
		
		yield return StartCoroutine ( base.EndMonsterSelect() );
		
		this.gameObject.SetActive(false);
		
		Input.enable = true;
		
		yield break;
	}

	/// <summary>
	/// Sums the experience of every selected material against the base unit, turns the sum into a
	/// resulting level, and computes the cost from the base unit and the material count. It then
	/// writes the three labels.
	/// </summary>
	private void SetNeedMoneyAndGetExpAndLevelUpNum()
	{
		int calcGetExp = 0;
		int calcConsumeMoney = 0;
		int calcLevelUpNum = 0;
		
		//ベースユニットに対して、選択したユニットの経験値が合計どれくらいかを計算
		foreach(SelectedUnitInfo info in selectedUnitInfoList_.ToArray())
		{
			calcGetExp += GetServer_UserUnitMng.CalcPowerUpMaterialUnitExp( baseUnit_, info.selectUnit_, false);
		}
		
		//ベースユニットと経験値と選択したユニットの経験値からレベルがいくつアップするかを計算
		calcLevelUpNum = GetServer_UserUnitMng.CalcPowerUpLevelNumFromExp( baseUnit_, calcGetExp );
		// The helper's result is added to the current level and capped at the unit's max level.
		// Example: level 10 plus 5 levels with a max of 12 gives 12.
		calcLevelUpNum = calcLevelUpNum + baseUnit_.level;
		int maxlv = GetServer_UserUnitMng.GetUnitMaxLv(baseUnit_.m_unit_id);
		if( calcLevelUpNum > maxlv ){
			calcLevelUpNum = maxlv;
		}
		
		//合成に必要となるお金の計算
		calcConsumeMoney = GetServer_UserUnitMng.CalcPowerUpUnitBelCost(baseUnit_, selectedUnitInfoList_.Count );
		
		
		labelExpUpNum_.text = calcGetExp.ToString();
		labelConsumeMoney_.text = calcConsumeMoney.ToString();
		// Control code 1 gets the current level and code 2 the resulting level, both applied to a
		// fresh copy of the template.
		labelLevelUpNum_.text	= TextMessage.Instance.castCtrlCode(messageSource_LevelUpNum_, 1, baseUnit_.level.ToString() );
		labelLevelUpNum_.text	= TextMessage.Instance.castCtrlCode(labelLevelUpNum_.text, 2, calcLevelUpNum.ToString() );
	}

	private void OnTweenUpdateConsumeMoney( Color tweenValue )
	{
		// Resetting first makes the label return to normal once the cost is affordable or the
		// selection is empty.
		this.labelConsumeMoney_.color = this.labelConsumeMoneyDefaultColor_;
		if( this.baseUnit_ != null
		    && this.selectedUnitInfoList_ != null
		    && this.selectedUnitInfoList_.Count > 0 )
		{
			int calcConsumeMoney = GetServer_UserUnitMng.CalcPowerUpUnitBelCost(this.baseUnit_, this.selectedUnitInfoList_.Count );
			// userData_ is the snapshot taken in StartMonsterSelectPowerUp and is not refreshed
			// here.
			if( this.userData_.bell_now < calcConsumeMoney )
			{
				labelConsumeMoney_.color = tweenValue;
			}
		}
	}


	//	ボタンコールバック.

	/// <summary>
	/// OKボタン
	/// </summary>
	private void OnClick_OKButton()
	{
		// Sends the current selection from GetSelectedUserUnit. With no delegate registered, the
		// click does nothing.
		if( this.buttonCB_MaterialUnitSelect != null )
		{ this.buttonCB_MaterialUnitSelect(this.GetSelectedUserUnit()); }
	}

	//	外部から設定用関数.

	/// <summary>
	/// 素材モンスター選択完了時のボタン押した時のデリゲート格納.
	/// </summary>
	public void SetButtonCB_MaterialUnitSelect(ButtonCB_MaterialUnitSelect method)
	{
		this.buttonCB_MaterialUnitSelect = method;
	}


	/// <summary>
	/// モンスターセレクタリトライ.
	/// </summary>
	private void OnClick_ResetButton()
	{
		// Clears the selection and recomputes so the labels reflect no materials before the owner
		// is notified.
		ResetSelectedUnit();
		SetNeedMoneyAndGetExpAndLevelUpNum();
		
		if( this.buttonCB_ResetButton != null ){this.buttonCB_ResetButton();}
	}

	/// <summary>
	/// 選択解除時のボタン押した時のデリゲート格納.
	/// </summary>
	public void SetButtonCB_ResetButton(ButtonCB method)
	{
		this.buttonCB_ResetButton = method;
	}

	/// <summary>
	/// MyOnClick
	/// </summary>
	protected override void MyOnClick(GameObject arg)
	{
		// The base handling runs first, so the recalculation uses whatever selection it left.
		base.MyOnClick(arg);
		SetNeedMoneyAndGetExpAndLevelUpNum();
	}

}
