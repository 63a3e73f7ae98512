/*
 * Runs the in-battle options window. It covers BGM/SE volume sliders, crane control type,
 * control-button placement and the element-relation toggle. Start caches every widget, registers
 * the buttons and leaves everything hidden. Appear loads the current settings into a cloned
 * CraneCtrlOption, starts the UpdateSound loop and plays "b_in". Arrow handlers edit that copy and
 * refresh the labels. OKButton stores it, hides the window through the parent and reopens the
 * battle menu. Disappear saves the volumes, stops the loop and plays "b_out".
 */
using UnityEngine;
using System.Collections;

public class UIBattleOption : MonoBehaviour {

	private Part_Battle _part_battle = null;
	private UITweener[] _tweens = null;
	private GameObject _window_obj = null;
	private GameObject _ui_obj = null;
	private UISlider _bgm_volume = null;
	private UISlider _se_volume = null;

	private UILabel craneSideCtrlLabel_ = null;
	private UILabel craneDownCtrlLabel_ = null;
	private UILabel ctrlButtonPlaceLabel_ = null;
	private UILabel ctrlButtonPlaceTitleLabel_ = null;
	private UISprite[] ctrlButtonArrowSprites_ = null;
	private Collider[] ctrlButtonArrowColliders_ = null;
	private UIButton[] ctrlButtonArrowUIButtons_ = null;
	private CraneCtrlOption craneOption_;

	private UIToggle _disp_elementrelation_toggle_on_ = null;
	private UIToggle _disp_elementrelation_toggle_off_ = null;


	private void Start(){
		_part_battle = Part_Battle.instance;

		// UIPanelの設定
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.depth = 11;

		_tweens = NGUITweenUtility.GetTweeners(
			gameObject,
			string.Empty
		);

		Transform iObject = transform.Find( "pos" );
		// 装飾部分
		_window_obj = iObject.Find("BG_M").gameObject;
		// The window is turned on only for the length of setupButton, then hidden again.
		_window_obj.SetActive( true );
		Utility.setupButton( _window_obj , false , eButtonTrigger.Click , this );
		_window_obj.SetActive( false );

		// UI
		Transform uiTransform = iObject.Find("S_Option");
		_ui_obj = uiTransform.gameObject;
		// S_Option stays active until the lookups below are done; GetComponentsInChildren without
		// includeInactive skips inactive children, so the arrow sprites, colliders and buttons
		// would otherwise be missed.
		_ui_obj.SetActive(true);

		// bgm、seのスライダー
		_bgm_volume = uiTransform.Find("BGM_Gauge").GetComponent<UISlider>();
		_se_volume = uiTransform.Find("SE_Gauge").GetComponent<UISlider>();

		// バーを離した時の処理
		_se_volume.onDragFinished = OnDragFinish;

		Utility.setupButton( uiTransform.Find ("CC_01").gameObject , true , eButtonTrigger.Click , this );
		Utility.setupButton( uiTransform.Find ("CC_02").gameObject , true , eButtonTrigger.Click , this );
		Utility.setupButton( uiTransform.Find ("BtnOpt_01").gameObject , true , eButtonTrigger.Click , this );
		Utility.setupButton( uiTransform.Find ("Correlation_01").gameObject , true , eButtonTrigger.Click , this );
		craneSideCtrlLabel_ = uiTransform.Find("CC_01/CraneCtrl_Text_01").GetComponent<UILabel>();
		craneDownCtrlLabel_ = uiTransform.Find("CC_02/CraneCtrl_Text_02").GetComponent<UILabel>();
		ctrlButtonPlaceLabel_ = uiTransform.Find("BtnOpt_01/BtnOpt_Text_02").GetComponent<UILabel>();
		ctrlButtonPlaceTitleLabel_ = uiTransform.Find("BtnOpt_01/BtnOpt_Title_Text_01").GetComponent<UILabel>();
		_disp_elementrelation_toggle_on_ = uiTransform.Find("Correlation_01/Button/Button_on").GetComponent<UIToggle>();
		_disp_elementrelation_toggle_off_ = uiTransform.Find("Correlation_01/Button/Button_off").GetComponent<UIToggle>();
		ctrlButtonArrowSprites_ = uiTransform.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<UISprite>();
		ctrlButtonArrowColliders_ = uiTransform.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<Collider>();
		ctrlButtonArrowUIButtons_ = uiTransform.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<UIButton>();

		_ui_obj.SetActive( false );
		
		// トゥイーンのポーズ
		NGUITweenUtility.Pause( _tweens , string.Empty );
		
		gameObject.SetActive( false );
	}
	
	// Appear
	public void Appear()
	{
		Sound.Instance.playSe( eSe.s_se5 );
		_window_obj.SetActive( true );
		_ui_obj.SetActive( true );
		_bgm_volume.value = Sound.Instance.getBgmMasterVolume();
		_se_volume.value = Sound.Instance.getSeMasterVolume();
		// Edits go to a clone, so the saved option changes only when it is assigned back in
		// OKButton or in a crane-type handler.
		craneOption_ = LocalSaveData.Instance.craneCtrlOption_.Clone();
		updateCraneCtrlLabel();

		_disp_elementrelation_toggle_on_.value = LocalSaveData.Instance.disp_element_relations_flag;
		// The on and off toggles are always set to opposite values.
		_disp_elementrelation_toggle_off_.value = !(LocalSaveData.Instance.disp_element_relations_flag);

		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);

		// トゥイーンの再開
		NGUITweenUtility.Play( _tweens , "b_in" );
		// Started by name so that Disappear can stop it with StopCoroutine("UpdateSound").
		StartCoroutine("UpdateSound");
	}
	
	private void OnClick_Button2()
	{
		Sound.Instance.playSe( eSe.c_se1 );
		StartCoroutine( OKButton() );
	}

	private IEnumerator OKButton(){

		// Button-placement changes reach the save data only through this assignment, because their
		// handlers apply them only to the main panel.
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;

		// オプション非表示
		bool fadeFinish = false;
		yield return StartCoroutine( _part_battle.DisappearOption( fadeFinish ) );
		// メニュー表示
		_part_battle.AppearMenu();
		yield break;
	}
	
	// オプションを終了させる
	public IEnumerator Disappear(){
		LocalSaveData.Instance.saveOptionSoundVolume();
		// Stopping the loop here freezes the volumes at the last slider values, which were just
		// saved.
		StopCoroutine("UpdateSound");
		// トゥイーンの停止
		while( NGUITweenUtility.IsPlaying ( _tweens , string.Empty ) )
		{
			yield return 0;
		}
		
		// アニメーションの再生
		NGUITweenUtility.Play( _tweens , "b_out" );
		
		while( NGUITweenUtility.IsPlaying ( _tweens , string.Empty ) )
		{
			yield return 0;
		}

		_ui_obj.SetActive( false );
		_window_obj.SetActive( false );
		yield break;
	}
	
	private IEnumerator UpdateSound()
	{
		// Copies the sliders into the sound settings every frame while the window is open, so
		// dragging is heard immediately.
		while( true ){
			Sound.Instance.setBgmMasterVolume( _bgm_volume.value );
			Sound.Instance.setBgmVolume( _bgm_volume.value );
			Sound.Instance.setSeMasterVolume( _se_volume.value );
			yield return 0;
		}
	}
		
	private void OnDragFinish()
	{
		Sound.Instance.playSe( eSe.c_se1 );
	}

	private void updateCraneCtrlLabel(){
		TextMessage msg = TextMessage.Instance;
		// Option values are offsets from base message ids. For example, control type 2 shows
		// message 1709, and button placement 1 shows 1723.
		craneSideCtrlLabel_.text = msg.getMessage( 1707 + craneOption_.getSideCtrlType() );
		craneDownCtrlLabel_.text = msg.getMessage( 1707 + craneOption_.getDownCtrlType() );
		ctrlButtonPlaceLabel_.text = msg.getMessage( 1722 + craneOption_.getButtonPlacement() );
	}

	private void OnClick_Team_left_Button_01(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeCtrlType( true , -1 );
		updateCraneCtrlLabel();
		// After each crane-type change, the placement arrows are re-enabled only if at least one
		// crane control is still done by button.
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;
	}
	private void OnClick_Team_right_Button_02(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeCtrlType( true , 1 );
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;
	}
	private void OnClick_Team_left_Button_03(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeCtrlType( false , -1 );
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;
	}
	private void OnClick_Team_right_Button_04(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeCtrlType( false , 1 );
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;
	}
	private void OnClick_left_Button_05(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeBtnPlacement( -1 );
		_part_battle._mainPanel.updateButtonPlacemet(craneOption_.getButtonPlacement());
		updateCraneCtrlLabel();
	}
	private void OnClick_right_Button_06(){
		Sound.Instance.playSe( eSe.c_se1 );
		craneOption_.changeBtnPlacement( 1 );
		_part_battle._mainPanel.updateButtonPlacemet(craneOption_.getButtonPlacement());
		updateCraneCtrlLabel();
	}
	private void OnClick_Button_on(){
		Sound.Instance.playSe( eSe.c_se1 );
		LocalSaveData.Instance.disp_element_relations_flag = true;
	}
	private void OnClick_Button_off(){
		Sound.Instance.playSe( eSe.c_se1 );
		LocalSaveData.Instance.disp_element_relations_flag = false;
	}

	/// <summary>
	/// Turning the arrows off hides their sprites and disables their colliders so they cannot be
	/// pressed. Turning them on also resets each button to Normal so no disabled or pressed look
	/// remains. The placement labels switch between white and grey to match.
	/// </summary>
	private void SetCtrlButtonSettingPermit(bool enablePermit){
		foreach(UISprite uiSprite in ctrlButtonArrowSprites_){
			uiSprite.enabled = enablePermit;
		}
		foreach(Collider collider in ctrlButtonArrowColliders_){
			collider.enabled = enablePermit;
		}
		if(enablePermit)
		{
			foreach(UIButton uiButton in ctrlButtonArrowUIButtons_){
				uiButton.SetState(UIButtonColor.State.Normal, true);
			}

			ctrlButtonPlaceLabel_.color = Color.white;
			ctrlButtonPlaceTitleLabel_.color = Color.white;
		}
		else
		{
			ctrlButtonPlaceLabel_.color = Color.gray;
			ctrlButtonPlaceTitleLabel_.color = Color.gray;
		}
	}
}
