/*
 * Drives the crane power-up panel. Initialize binds the labels, crane icon and three buttons once,
 * and setParam loads a crane with its master data and rarity cap. Each plus or minus press moves
 * targetLv_ and reruns updateLabel, which recomputes the cost, both stat columns and the power-up
 * button's state. A power-up press sends the request and then hands off to whichever callback the
 * owner set through the set methods: level-up end, evolution, lab shortage or icon hold. setParam
 * must run first, since every button handler returns while crane_ is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crane power-up screen: one crane, the level it is raised to (plus and minus buttons, up to the
/// rarity's max level and the level the crane lab allows), the bell and scrap that costs, and the
/// stats before and after. Reaching the max level of a form that has a next form evolves the crane.
/// </summary>
public class MenuParts_CranePowerUp : MenuPartsBase
{
	// 研究所レベル不足の文言
	private const int MSG_CRANE_LAB_LEVEL_SHORTAGE = 4312;

	private Transform transform_;
	private MenuManager menuManager_;

	private UILabel label_Crane_Name_;
	private UILabel Label_Lv_Num_;
	private UILabel Label_Lv_Num_After_;
	private UILabel Label_HP_Num_;
	private UILabel Label_Guard_Num_;
	private UILabel Label_Cure_Num_;
	private UILabel Label_Power_Num_;
	private UILabel Label_Weight_Num_;
	private UILabel Label_HP_Num_After_;
	private UILabel Label_Guard_Num_After_;
	private UILabel Label_Cure_Num_After_;
	private UILabel Label_Power_Num_After_;
	private UILabel Label_Weight_Num_After_;
	private UILabel Label_Bell_Value_;
	private UILabel Label_Scrap_Value_;

	private MenuParts_IconCrane baseIcon_ = null;
	private UIButton[] powerUpButtons_ = null;

	private Param.UserCrane crane_;
	private Param_m_crane m_crane_;
	/// <summary>
	/// The rarity's cap from master data; targetLv_ never goes above it.
	/// </summary>
	private int maxLv_;
	/// <summary>
	/// The level the panel previews and would send: kept between crane_.lv + 1 and maxLv_, except
	/// that a crane already at maxLv_ has it equal to crane_.lv.
	/// </summary>
	private int targetLv_;
	/// <summary>
	/// Totals from calcCost for levels crane_.lv + 1 to targetLv_; needBell_ is after the lab
	/// discount, needScrap_ is not discounted.
	/// </summary>
	private int needBell_;
	private int needScrap_;

	private System.Action onLvUpEnd_ = null;
	private System.Action<int, int> onEvolution_ = null;
	/// <summary>
	/// Receives MSG_CRANE_LAB_LEVEL_SHORTAGE when the crane lab's level is too low for the target.
	/// </summary>
	private System.Action<int> craneLabLevelShortageCB_ = null;
	private System.Action<MenuParts_IconCrane> onCraneIconHold_ = null;

	//=========================================================================
	public override void Initialize()
	{
		// Guards against binding twice, since InitializeParts calls this each time it runs.
		if ( isInit_ ) return;

		transform_ = transform;

		label_Crane_Name_ = transform_.Find( "Crane_Detail/Crane_Name/label_Crane_Name" ).GetComponent<UILabel>();

		Transform paramPlate = transform_.Find( "Crane_Detail/Param/Before" );
		Label_Lv_Num_ = paramPlate.Find( "Label_Lv_Num" ).GetComponent<UILabel>();
		Label_HP_Num_ = paramPlate.Find( "Label_HP_Num" ).GetComponent<UILabel>();
		Label_Guard_Num_ = paramPlate.Find( "Label_Guard_Num" ).GetComponent<UILabel>();
		Label_Cure_Num_ = paramPlate.Find( "Label_Cure_Num" ).GetComponent<UILabel>();
		Label_Power_Num_ = paramPlate.Find( "Label_Power_Num" ).GetComponent<UILabel>();
		Label_Weight_Num_ = paramPlate.Find( "Label_Weight_Num" ).GetComponent<UILabel>();

		paramPlate = transform_.Find( "Crane_Detail/Param/After" );
		Label_Lv_Num_After_ = paramPlate.Find( "Label_Lv_Num" ).GetComponent<UILabel>();
		Label_HP_Num_After_ = paramPlate.Find( "Label_HP_Num" ).GetComponent<UILabel>();
		Label_Guard_Num_After_ = paramPlate.Find( "Label_Guard_Num" ).GetComponent<UILabel>();
		Label_Cure_Num_After_ = paramPlate.Find( "Label_Cure_Num" ).GetComponent<UILabel>();
		Label_Power_Num_After_ = paramPlate.Find( "Label_Power_Num" ).GetComponent<UILabel>();
		Label_Weight_Num_After_ = paramPlate.Find( "Label_Weight_Num" ).GetComponent<UILabel>();

		Label_Bell_Value_ = transform_.Find( "UI/Under/Label_Bell_Value" ).GetComponent<UILabel>();
		Label_Scrap_Value_ = transform_.Find( "UI/Under/Label_Scrap_Value" ).GetComponent<UILabel>();

		// The crane icon is built from the hang_item_01 prefab under Root_Crane, and its hold
		// events go to OnHold.
		GameObject prefab_craneIcon = Resources.Load ("Prefabs/GUI/Menu/hang_item_01") as GameObject;
		GameObject baseCraneObj = NGUITools.AddChild (transform_.Find ("Crane_Detail/Root_Crane").gameObject, prefab_craneIcon);
		baseIcon_ = baseCraneObj.AddComponent<MenuParts_IconCrane>();
		baseIcon_.InitializeParts (null);
		baseIcon_.SetButtonCB_OnHold (OnHold);

		Utility.setupButton (transform_.Find("UI/Under/PlusButton").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton (transform_.Find("UI/Under/MinusButton").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton (transform_.Find("UI/Under/PowerUpButton").gameObject, true, eButtonTrigger.Click, this);
		// Every UIButton on PowerUpButton is kept so updateLabel can set the state of each one
		// together.
		powerUpButtons_ = transform_.Find ("UI/Under/PowerUpButton").GetComponents<UIButton> ();
		isInit_ = true;
	}

	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		// menuManager is optional; without it the loading icon and the top status refresh are
		// skipped.
		if ( args != null && args.ContainsKey( "menuManager" ) ) {
			menuManager_ = args["menuManager"] as MenuManager;
		}
		gameObject.SetActive( false );
		yield break;
	}

	public void setOnLvUpEnd( System.Action method )
	{
		onLvUpEnd_ = method;
	}

	public void setOnEvolution( System.Action<int, int> method )
	{
		onEvolution_ = method;
	}

	public void setCraneLabLevelShortageCB( System.Action<int> method )
	{
		craneLabLevelShortageCB_ = method;
	}

	public void setOnCraneIconHold( System.Action<MenuParts_IconCrane> method )
	{
		onCraneIconHold_ = method;
	}

	/// <summary>
	/// Shows crane with the target level one above its own.
	/// </summary>
	public void setParam( Param.UserCrane crane )
	{
		crane_ = crane;
		m_crane_ = MasterData.getCraneData( crane.m_crane_id );
		maxLv_ = MasterData.getCraneRarityData( m_crane_.crane_rarity ).max_lv;
		// A crane already at maxLv_ gets a target equal to its own level, which leaves the
		// power-up button disabled: with max 50, lv 50 gives 50 and lv 12 gives 13.
		targetLv_ = Mathf.Min( crane.lv + 1, maxLv_ );

		Hashtable hash = new Hashtable ();
		hash["UserCrane"] = crane;
		// The icon is set up again with the new crane on every setParam.
		baseIcon_.InitializeParts( hash );
		baseIcon_.SetDrawPlate( false );
		baseIcon_.SetIcon_Lock( false );
		baseIcon_.SetLabelCraneLevel();

		label_Crane_Name_.text = m_crane_.name;
		updateLabel();
	}

	/// <summary>
	/// Highest level the crane lab lets a crane reach.
	/// </summary>
	private int getAllowLv()
	{
		Param_m_crane_lab m_lab = MasterData.getCraneLabData( GetServer_UserBaseMng.GetUserBase().crane_lab_lv );
		// With no lab data for the user's lab level, no limit applies below maxLv_.
		return m_lab != null ? m_lab.crane_upgrade_allow_lv : maxLv_;
	}

	/// <summary>
	/// The cost rows are looked up by the level reached; the crane lab's discount is taken off in
	/// percent.
	/// </summary>
	private void calcCost()
	{
		needBell_ = 0;
		needScrap_ = 0;
		// Each level from the next one up to the target adds its row, and a level with no row adds
		// nothing; for lv 3 with target 5, the rows for 4 and 5 are summed.
		for ( int lv = crane_.lv + 1; lv <= targetLv_; lv++ ) {
			Param.CraneUpgradeCostList cost = GetServer_UserCraneMng.getCraneUpgradeCost( m_crane_.crane_rarity, lv );
			if ( cost == null ) continue;
			needBell_ += cost.consume_bell;
			needScrap_ += cost.consume_scrap;
		}
		Param_m_crane_lab m_lab = MasterData.getCraneLabData( GetServer_UserBaseMng.GetUserBase().crane_lab_lv );
		if ( m_lab != null ) {
			// Integer percent, rounding down: 250 bell at a 20% discount is 250 * 80 / 100 = 200.
			// Scrap is left undiscounted.
			needBell_ = needBell_ * ( 100 - m_lab.crane_upgrade_discount_rate ) / 100;
		}
	}

	private bool canPay()
	{
		Param.UserData userData = GetServer_UserDataMng.GetUserData();
		// Compares against the totals from the last calcCost, so calcCost must run before this.
		return userData.bell_now >= needBell_ && userData.scrap_now >= needScrap_;
	}

	private void updateLabel()
	{
		// Cost comes first, because the labels and the pay check below read needBell_ and
		// needScrap_.
		calcCost();
		CalcedUserCraneParam before = GetServer_UserCraneMng.CalcUserCraneParam( crane_.lv, m_crane_, crane_ );
		CalcedUserCraneParam after = GetServer_UserCraneMng.CalcUserCraneParam( targetLv_, m_crane_, crane_ );

		Label_Lv_Num_.text = crane_.lv.ToString();
		Label_HP_Num_.text = before.calced_hp.ToString();
		Label_Guard_Num_.text = before.calced_def.ToString();
		Label_Cure_Num_.text = before.calced_recovery.ToString();
		Label_Power_Num_.text = before.calced_power.ToString();
		Label_Weight_Num_.text = before.calced_weight.ToString();

		Label_Lv_Num_After_.text = targetLv_.ToString();
		Label_HP_Num_After_.text = after.calced_hp.ToString();
		Label_Guard_Num_After_.text = after.calced_def.ToString();
		Label_Cure_Num_After_.text = after.calced_recovery.ToString();
		Label_Power_Num_After_.text = after.calced_power.ToString();
		Label_Weight_Num_After_.text = after.calced_weight.ToString();

		Label_Bell_Value_.text = needBell_.ToString();
		Label_Scrap_Value_.text = needScrap_.ToString();

		// The button is disabled when there is no level to gain or the user cannot pay; the press
		// handler checks both again.
		bool enable = targetLv_ > crane_.lv && canPay();
		foreach( UIButton button in powerUpButtons_ ){
			button.SetState( enable ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true );
		}
	}

	private void OnClick_PlusButton()
	{
		if ( crane_ == null ) return;
		// At the rarity cap the press only plays the reject sound. Past the lab's allowed level
		// the owner is told instead, and no sound plays here.
		if ( targetLv_ >= maxLv_ ) {
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}
		if ( targetLv_ + 1 > getAllowLv() ) {
			if ( craneLabLevelShortageCB_ != null ) craneLabLevelShortageCB_( MSG_CRANE_LAB_LEVEL_SHORTAGE );
			return;
		}
		Sound.Instance.playSe(eSe.c_se1);
		targetLv_++;
		updateLabel();
	}

	private void OnClick_MinusButton()
	{
		if ( crane_ == null ) return;
		// The target may not drop below one level above the crane's current level.
		if ( targetLv_ <= crane_.lv + 1 ) {
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}
		Sound.Instance.playSe(eSe.c_se2);
		targetLv_--;
		updateLabel();
	}

	private void OnClick_PowerUpButton()
	{
		if ( crane_ == null ) return;
		// The lab limit is checked first, so a target over it reports the shortage even when the
		// user could pay.
		if ( targetLv_ > getAllowLv() ) {
			if ( craneLabLevelShortageCB_ != null ) craneLabLevelShortageCB_( MSG_CRANE_LAB_LEVEL_SHORTAGE );
			return;
		}
		if ( targetLv_ <= crane_.lv || !canPay() ) {
			Sound.Instance.playSe(eSe.c_se3);
			return;
		}
		Sound.Instance.playSe(eSe.c_se1);
		StartCoroutine( powerUpRoutine() );
	}

	/// <summary>
	/// Sends the upgrade; when the crane comes back as another crane (its form changed, or its id
	/// gone and the newest crane in its place), the evolution callback gets both master ids,
	/// otherwise the level-up callback runs.
	/// </summary>
	private IEnumerator powerUpRoutine()
	{
		// Read before the request, because the crane's master id may change if it evolves.
		int before_id = m_crane_.id;
		// Input is turned off and back on as one pair, so the counted disable in Input stays
		// balanced; the loading icon shows for the same span.
		Input.enable = false;
		if ( menuManager_ != null ) menuManager_.EnableLoadingIcon( true );
		yield return StartCoroutine( GetServer_UserCraneMng.SetServer_UpgradeUserCrane( crane_.id, targetLv_ ) );
		if ( menuManager_ != null ) menuManager_.EnableLoadingIcon( false );
		Input.enable = true;

		int errCode = WWWManager.Instance.getError();
		// A negative code is an error: the error window handles it and no callback runs.
		if ( errCode < 0 ) {
			yield return CommErrorWindow.Instance.errorCheck( errCode );
			yield break;
		}

		// 所持ベル・スクラップの表示更新
		if ( menuManager_ != null ) {
			// Refreshes the top bar so it shows the bell and scrap just spent.
			menuManager_.getMainUI().GetComponent<MenuParts_MainUITopStatus>().SetUserParameter();
		}

		Param.UserCrane after = GetServer_UserCraneMng.GetUserCrane( crane_.id );
		if ( after == null ) {
			after = GetServer_UserCraneMng.GetUserCraneUpperID();
		}
		// Compares master ids: 10 before and 11 after calls onEvolution_(10, 11), while an
		// unchanged id runs onLvUpEnd_ instead.
		if ( after.m_crane_id != before_id ) {
			if ( onEvolution_ != null ) onEvolution_( before_id, after.m_crane_id );
		} else {
			if ( onLvUpEnd_ != null ) onLvUpEnd_();
		}
	}

	private void OnHold( GameObject arg )
	{
		// A hold is passed on only when it comes from the base icon's own button.
		if ( baseIcon_.GetButtonObject() == arg && onCraneIconHold_ != null ) {
			onCraneIconHold_( baseIcon_ );
		}
	}

	public override void FinalizeParts()
	{
	}
}
