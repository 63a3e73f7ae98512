/*
 * Adapts the shared monster selection screen for selling units. Initialize reuses three value
 * labels on the bottom panel to show the total sale price, the selected count against the maximum,
 * and the owned count against what would remain, and it wires up the OK and Reset buttons. Each
 * click is passed to the base class first, then the labels are recomputed from the current
 * selection. Update enables or disables both buttons every frame, depending on whether anything is
 * selected. resetMonsterSelect clears the list and the icons, then restarts the base selection
 * with new parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// モンスター選択画面：売却用
/// </summary>
public class MenuParts_MonsterSelectSale : MenuParts_MonsterSelect
{
	private UILabel	labelTotalBellNum_;
	private	UILabel	labelSelectNum_;
	private UILabel	labelUnithaveNum_;
	private	string	msgSrc_SelectNum_;
	private	string	msgSrc_UnithaveNum_;
	private UIButton[] buttonSaleOkButton_;
	private UIButton[] buttonSelectResetButton_;
	private MenuParts_MonsterSelect.ButtonCB buttonCB_OKButton = null;
	private MenuParts_MonsterSelect.ButtonCB buttonCB_ResetButton = null;
	//--------------------------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	//--------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize();

		TextMessage message = TextMessage.Instance;

		// The Money, Exp and Lv value labels of the shared panel are reused for the sale total,
		// the selected count and the owned count. A missing child path makes FindChild return
		// null, and the GetComponent call then throws.
		labelTotalBellNum_ 	= transform_.FindChild( "UI/Under/Change/Label_Money_Value" ).GetComponent<UILabel>();
		labelSelectNum_ 	= transform_.FindChild( "UI/Under/Change/Label_Exp_Value" ).GetComponent<UILabel>();
		labelUnithaveNum_	= transform_.FindChild( "UI/Under/Change/Label_Lv_Value" ).GetComponent<UILabel>();
		UILabel labelBellTitle = transform_.FindChild( "UI/Under/Change/Label_Money" ).GetComponent<UILabel>();
		UILabel labelSelectTilte = transform_.FindChild( "UI/Under/Change/Label_Exp" ).GetComponent<UILabel>();
		UILabel labelUnithavetilte = transform_.FindChild( "UI/Under/Change/Label_Lv" ).GetComponent<UILabel>();

		// Unity's Destroy takes effect at the end of the frame. SimpleMessageDraw is removed from
		// the three titles and from the owned-count label, while the total and selected-count
		// labels keep theirs.
		UnityEngine.GameObject.Destroy( labelBellTitle.GetComponent<SimpleMessageDraw>() );
		UnityEngine.GameObject.Destroy( labelSelectTilte.GetComponent<SimpleMessageDraw>() );
		UnityEngine.GameObject.Destroy( labelUnithavetilte.GetComponent<SimpleMessageDraw>() );
		UnityEngine.GameObject.Destroy( labelUnithaveNum_.GetComponent<SimpleMessageDraw>() );

		labelBellTitle.text = message.getMessage( 3501 );
		labelSelectTilte.text = message.getMessage( 3502 );
		labelUnithavetilte.text = message.getMessage( 3504 );
		// These templates are kept unformatted because SetSaleLabelNum fills control codes 1 and 2
		// into a fresh copy on every update; reading the label text back would find the codes
		// already replaced.
		msgSrc_SelectNum_ = message.getMessage( 3503 );
		msgSrc_UnithaveNum_ = message.getMessage( 3505 );

		UnityEngine.GameObject okButton = transform_.FindChild( "UI/Under/Change/OKButton" ).gameObject;
		// Every UIButton under each button object is stored, so SetButtonState changes all of them
		// together.
		buttonSaleOkButton_ = okButton.GetComponentsInChildren<UIButton>();
		Utility.setupButton( okButton, true, eButtonTrigger.Click, this );
		
		UnityEngine.GameObject resetButton = transform_.FindChild( "UI/Under/Change/ResetButton" ).gameObject;
		buttonSelectResetButton_ = resetButton.GetComponentsInChildren<UIButton>();
		Utility.setupButton( resetButton, true, eButtonTrigger.Click, this );
	}
	//--------------------------------------------------------
	/// <summary>
	/// パーツの初期化処理
	/// </summary>
	//--------------------------------------------------------
	public override IEnumerator InitializeParts (Hashtable args, Param.UserUnit[] units, Param.UserUnitParty[] unitParty)
	{
		// Unity cannot start a coroutine on an inactive GameObject, so the object is activated
		// here. Deactivating it afterwards stops the base coroutine, which therefore only runs up
		// to its first yield.
		base.gameObject.SetActive( true );
		base.StartCoroutine( base.InitializeParts( args, units, unitParty ) );
		// This relies on userUnits_ already being set, because SetSaleLabelNum reads its Length.
		SetSaleLabelNum( 0, 0 );
		base.gameObject.SetActive( false );

		yield break;
	}

	//----------------------------------------------------
	/// <summary>
	/// メニュー開始処理
	/// </summary>
	//----------------------------------------------------
	public override IEnumerator StartMonsterSelect(int selectMaxNum, int targetUnitUid, bool isEnableUsingAndLockUnitSelect, Param.UserUnit[] drawUnits = null, Param.UserUnit[] usingUnits = null, MenuParts_MonsterSortPanel.eSortType sortType = MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement maskElement = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize maskSize = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll)
	{
		base.gameObject.SetActive( true );
		// The maximum is stored before the labels are set, so the selected-count label shows the
		// new maximum rather than the previous one.
		selectUnitMaxNum_ = selectMaxNum;
		SetSaleLabelNum( 0, 0 );
		yield return StartCoroutine( base.StartMonsterSelect( selectMaxNum, targetUnitUid, isEnableUsingAndLockUnitSelect, drawUnits, usingUnits, sortType, maskElement, maskSize ) );
	}

	public void SetResetAndOkButtonEnable(bool bEnable)
	{
		if( !bEnable )
		{
			SetButtonState( buttonSaleOkButton_, UIButtonColor.State.Disabled, false );
			SetButtonState( buttonSelectResetButton_, UIButtonColor.State.Disabled, false );
		}
		else
		{
			SetButtonState( buttonSaleOkButton_, UIButtonColor.State.Normal, false );
			SetButtonState( buttonSelectResetButton_, UIButtonColor.State.Normal, false );
		}
	}

	private void SetButtonState(UIButton[] buttons, UIButtonColor.State state, bool immediate)
	{
		// Throws if Initialize has not filled the arrays; Update guards against this before
		// calling.
		foreach( UIButton button in buttons )
		{
			button.SetState( state, immediate );
		}
	}

	private void Update()
	{
		// Update can run before Initialize has found the buttons, and the null check skips the
		// frame in that case.
		if( buttonSaleOkButton_ == null || buttonSelectResetButton_ == null )
		{
			return;
		}
		// Because this runs every frame, the button state follows the selection however it
		// changed, including after ResetSelectedUnit.
		if( selectedUnitInfoList_ == null || selectedUnitInfoList_.Count == 0 )
		{
			SetResetAndOkButtonEnable( false );
		}
		else
		{
			SetResetAndOkButtonEnable( true );
		}
	}

	protected override void MyOnClick( GameObject arg )
	{
		// The base class updates the selection first, so the totals computed next reflect the
		// state after the click.
		base.MyOnClick( arg );
		SetSaleInfoNumUpdate();
	}

	//----------------------------------------------------
	/// <summary>
	/// 選んだモンスターの売却金の合計値を返す
	/// </summary>
	//----------------------------------------------------
	public int GetSaleTotalBell()
	{
		Param.UserUnit[] unit = GetSelectedUserUnit();

		// For example, selected units priced 100 and 250 give 350; a null or empty selection gives
		// 0. The sum uses unchecked int arithmetic, so it wraps on overflow.
		int	sale_price = 0;
		if( unit != null )
		{
			foreach( Param.UserUnit u in unit )
			{
				sale_price = sale_price + u.sale_price;
			}
		}
		return sale_price;
	}

	//----------------------------------------------------
	/// <summary>
	/// 選んだモンスターの売却金の合計と選んだモンスター数を取得し、ラベルを更新する。
	/// </summary>
	//----------------------------------------------------
	public void SetSaleInfoNumUpdate()
	{
		int sale_price = GetSaleTotalBell();

		// The selection is fetched a second time just to count it; null counts as zero.
		Param.UserUnit[] unit = GetSelectedUserUnit();
		int unitLen = 0;
		if( unit != null )
		{
			unitLen = unit.Length;
		}

		SetSaleLabelNum( sale_price, unitLen );
	}

	/// <summary>
	/// OKボタン押下.
	/// </summary>
	private void OnClick_OKButton()
	{
		foreach( SelectedUnitInfo info in selectedUnitInfoList_ )
		{
			// CalcUnitSalePrice is called for each selected unit before the OK callback runs.
			GetServer_UserUnitMng.CalcUnitSalePrice( info.selectUnit_ );
		}
		if( buttonCB_OKButton != null )
		{
			buttonCB_OKButton();
		}
	}

	/// <summary>
	/// リセットボタン押下.
	/// </summary>
	private void OnClick_ResetButton()
	{
		// The callback runs while the selection is still populated, so it can read it;
		// ResetSelectedUnit clears the selection afterwards.
		SetAllUnitIconChangeColor( Color.white );
		SetResetAndOkButtonEnable( false );
		if( buttonCB_ResetButton != null )
		{
			buttonCB_ResetButton();
		}
		ResetSelectedUnit();
	}

	public void SetButtonCB_OKButton(ButtonCB method)
	{
		buttonCB_OKButton = method;
	}

	public void SetButtonCB_ResetButton(ButtonCB method)
	{
		buttonCB_ResetButton = method;
	}

	//----------------------------------------------------
	/// <summary>
	/// 売却金とモンスター数のラベル更新
	/// </summary>
	//----------------------------------------------------
	void SetSaleLabelNum( int saleTotalBell, int selectUnitLen )
	{
		labelTotalBellNum_.text = saleTotalBell.ToString();
		// Each template has two codes. For example, with 3 selected and a maximum of 10, code 1
		// becomes 3 and code 2 becomes 10.
		labelSelectNum_.text = TextMessage.Instance.castCtrlCode( msgSrc_SelectNum_, 1, selectUnitLen.ToString() );
		labelSelectNum_.text = TextMessage.Instance.castCtrlCode( labelSelectNum_.text, 2, selectUnitMaxNum_.ToString() );
		labelUnithaveNum_.text = TextMessage.Instance.castCtrlCode( msgSrc_UnithaveNum_, 1, userUnits_.Length.ToString() );
		// With 50 owned units and 3 selected, code 1 becomes 50 and code 2 becomes 47.
		labelUnithaveNum_.text = TextMessage.Instance.castCtrlCode( labelUnithaveNum_.text, 2, (userUnits_.Length - selectUnitLen).ToString() );
	}

	//----------------------------------------------------
	/// <summary>
	/// メニューリセット処理
	/// </summary>
	//----------------------------------------------------
	public IEnumerator resetMonsterSelect(int selectMaxNum, int targetUnitUid, bool isEnableUsingAndLockUnitSelect, Param.UserUnit[] drawUnits = null, Param.UserUnit[] usingUnits = null, MenuParts_MonsterSortPanel.eSortType sortType = MenuParts_MonsterSortPanel.eSortType.Attack, MenuParts_MonsterSortPanel.eMaskElement maskElement = MenuParts_MonsterSortPanel.eMaskElement.DrawMaskAll, MenuParts_MonsterSortPanel.eMaskSize maskSize = MenuParts_MonsterSortPanel.eMaskSize.DrawMaskAll)
	{
		// Input stays off while the window animates out and the list is torn down, and it is
		// turned back on before the base restart.
		Input.enable = false;

		//ウインドウを消すアニメ
		if(tweens_ != null) {
			NGUITweenUtility.Play(tweens_, "out");
			// The loop yields one frame at a time until the "out" tween finishes.
			while( NGUITweenUtility.IsPlaying(tweens_, "out") )
				yield return null;
		}

		//今のリストはもう見ないので終了処理
		if( monsterSort_ != null )
		{
			monsterSort_.EndListSort();
		}

		//選択状態を解除
		selectedUnitInfoList_.Clear();
		unitData_UsingUnits_.Clear();

		//表示に使ったものをお掃除
		if( menuParts_Icons_ != null )
		{
			for (int i = 0; i < menuParts_Icons_.Count; i++)
			{
				// Every icon object is destroyed and the list is set to null, so the restarted
				// selection does not reuse any old icons.
				Destroy( menuParts_Icons_[i].gameObject );
				menuParts_Icons_[i] = null;
			}
			menuParts_Icons_ = null;
		}
		// The by-name overload of StopCoroutine only stops coroutines that were started by name.
		StopCoroutine("DeferredIconLoad");
		StopCoroutine("CoroutineUpdate");
		onPressEnableTimeCurrent_ = -1;

		//リストの中身を再生成
		scrollUnitList_.ResetWidgets();

		Input.enable = true;

		selectUnitMaxNum_ = selectMaxNum;

		// Unlike StartMonsterSelect, this method does not call SetActive, so the object is
		// expected to be active already.
		SetSaleLabelNum( 0, 0 );

		yield return StartCoroutine(base.StartMonsterSelect( selectMaxNum, targetUnitUid, isEnableUsingAndLockUnitSelect, drawUnits, usingUnits, sortType, maskElement, maskSize ));
	}
}
