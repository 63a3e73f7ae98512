/*
 * Drives an options popup with BGM and SE sliders, two crane control selectors, a button placement
 * selector and an on/off toggle, all found under fixed child paths, and shows or hides it with the
 * "in" and "out" tween groups. Initialize caches those components, so it must run before the other
 * methods; InitializeParts calls it and hides the panel. AppearPopUp records the current master
 * volumes and clones the saved crane settings, so the arrow handlers edit only that copy until the
 * save button stores it. Update pushes slider values to Sound on every frame that input is
 * enabled, and SetResetVolume restores the volumes recorded at the last AppearPopUp.
 */
using System.Collections;

public class MenuParts_OptionWindow : MenuPartsBase
{
	public delegate void ButtonCB();

	UnityEngine.Transform transform_;

	private ButtonCB buttonCB_Ok = null;

	private UITweener[] tweens_;
	private UITweener[] tweenFade_;

	private UILabel labelButtonText_;

	private UISlider sliderBgm_;
	private UISlider sliderSE_;

	/// <summary>
	/// Volumes read in AppearPopUp; SetResetVolume writes them back to undo slider changes.
	/// </summary>
	private float backupSoundBGMVolume_ = 0;
	private float backupSoundSEVolume_ = 0;

	private UILabel craneSideCtrlLabel_;
	private UILabel craneDownCtrlLabel_;
	private UILabel ctrlButtonPlaceLabel_;
	private UILabel ctrlButtonPlaceTitleLabel_;
	private UISprite[] ctrlButtonArrowSprites_;
	private UnityEngine.Collider[] ctrlButtonArrowColliders_;
	private UIButton[] ctrlButtonArrowUIButtons_;
	/// <summary>
	/// Working copy cloned from the saved settings in AppearPopUp; OnClick_Button2 assigns it back
	/// to LocalSaveData.
	/// </summary>
	private CraneCtrlOption craneOption_;

	private UIToggle _disp_elementrelation_toggle_on_;
	private UIToggle _disp_elementrelation_toggle_off_;

	public override void Initialize()
	{
		// The guard turns repeat calls into no-ops, so InitializeParts can call this every time it
		// runs.
		if(isInit_) return;

		///////////////////////////////////////////

		this.transform_ = base.transform;

		// BG_Mを表示する
		this.transform_.FindChild("pos/BG_M").gameObject.SetActive(true);

		UnityEngine.GameObject backButton = this.transform_.FindChild("pos/BG_M/Button_02/Button2"            ).gameObject;
		this.labelButtonText_             = this.transform_.FindChild("pos/BG_M/Button_02/Button2/back_text").GetComponent<UILabel>();

		// Tweenを取得する
		this.tweens_ = NGUITweenUtility.GetTweeners(gameObject, string.Empty);

		// オプション画面の表示
		UnityEngine.Transform Toption = transform_.Find ("pos/S_Option");
		Toption.gameObject.SetActive (true);

		sliderBgm_ = Toption.Find ("BGM_Gauge").GetComponent<UISlider>();
		sliderSE_  = Toption.Find ("SE_Gauge" ).GetComponent<UISlider>();

		// オブジェクトについてるSimpleMessageDrawを破壊。
		UnityEngine.Object.DestroyImmediate(this.labelButtonText_.GetComponent<SimpleMessageDraw>());

		this.labelButtonText_.text = TextMessage.Instance.getMessage(1328); // 保存

		// Only the SE slider gets the drag-finished callback, so releasing it plays c_se1 at the
		// newly set SE volume.
		this.sliderSE_.onDragFinished = this.OnDragFinish;

		Utility.setupButton(backButton, true, eButtonTrigger.Click, this);

		Utility.setupButton(Toption.Find("CC_01").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(Toption.Find("CC_02").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(Toption.Find("BtnOpt_01").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(Toption.Find("Correlation_01").gameObject, true, eButtonTrigger.Click, this);

		craneSideCtrlLabel_ = Toption.Find("CC_01/CraneCtrl_Text_01").GetComponent<UILabel>();
		craneDownCtrlLabel_ = Toption.Find("CC_02/CraneCtrl_Text_02").GetComponent<UILabel>();
		ctrlButtonPlaceLabel_ = Toption.Find("BtnOpt_01/BtnOpt_Text_02").GetComponent<UILabel>();
		ctrlButtonPlaceTitleLabel_ = Toption.Find("BtnOpt_01/BtnOpt_Title_Text_01").GetComponent<UILabel>();
		// All three arrays come from the same arrow node, so SetCtrlButtonSettingPermit can switch
		// its sprites, colliders and buttons together.
		ctrlButtonArrowSprites_ = Toption.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<UISprite>();
		ctrlButtonArrowColliders_ = Toption.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<UnityEngine.Collider>();
		ctrlButtonArrowUIButtons_ = Toption.Find("BtnOpt_01/BtnOpt_Arrow_02").GetComponentsInChildren<UIButton>();

		_disp_elementrelation_toggle_on_  = Toption.Find("Correlation_01/Button/Button_on" ).GetComponent<UIToggle>();
		_disp_elementrelation_toggle_off_ = Toption.Find("Correlation_01/Button/Button_off").GetComponent<UIToggle>();
		
		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		this.Initialize();

		gameObject.SetActive(false);
		// Tweens stay disabled so nothing animates until AppearPopUp plays the "in" group.
		for(int i = 0; i < tweens_.Length; ++i)
		{
			tweens_[i].enabled = false;
		}

		while(!Input.enable)
		{
			yield return 0;
		}
	}

	public IEnumerator AppearPopUp()
	{
		// Input stays blocked while the in-tween runs, which also pauses Update's volume writes
		// until the popup is fully shown.
		Input.enable = false;

		backupSoundBGMVolume_ = Sound.Instance.getBgmMasterVolume();
		backupSoundSEVolume_ = Sound.Instance.getSeMasterVolume();
		// Sliders start at the current master volumes, so when Update resumes it writes back the
		// same values instead of jumping.
		sliderBgm_.value = backupSoundBGMVolume_;
		sliderSE_.value = backupSoundSEVolume_;

		// Cloning keeps arrow clicks away from the saved settings until the save button is
		// pressed.
		craneOption_ = LocalSaveData.Instance.craneCtrlOption_.Clone();
		updateCraneCtrlLabel();

		// The two toggles are always set as opposites of the saved flag.
		_disp_elementrelation_toggle_on_.value =  LocalSaveData.Instance.disp_element_relations_flag;
		_disp_elementrelation_toggle_off_.value = !LocalSaveData.Instance.disp_element_relations_flag;

		// The placement arrows are usable only while down or side control uses buttons; if both
		// are false, the arrows are hidden and the placement labels turn gray.
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);

		gameObject.SetActive(true);
		NGUITweenUtility.Play(tweens_, "in");
		while(NGUITweenUtility.IsPlaying(tweens_, "in"))
		{
			yield return null;
		}

		Input.enable = true;
	}

	public IEnumerator DisapperPopUp()
	{
		// Saving runs first on every close, whichever button led to it, and before input is
		// blocked for the out-tween.
		LocalSaveData.Instance.saveOptionSoundVolume();

		Input.enable = false;
		NGUITweenUtility.Play(tweens_, "out");
		while(NGUITweenUtility.IsPlaying(tweens_, "out"))
		{
			yield return null;
		}
		
		gameObject.SetActive(false);
		
		Input.enable = true;
	}

	void Update()
	{
		// Skipped while popup tweens run, so slider values are not applied mid-animation.
		if (Input.enable == false) {
			return;
		}

		// Optionの反映
		Sound.Instance.setBgmMasterVolume(sliderBgm_.value);
		// BGM sets both master and current volume from one slider, while SE sets only its master
		// volume.
		Sound.Instance.setBgmVolume(sliderBgm_.value);
		Sound.Instance.setSeMasterVolume(sliderSE_.value);
	}

	private void OnClick_Button2()
	{
		// Optionの反映
		Sound.Instance.setBgmMasterVolume(sliderBgm_.value);
		Sound.Instance.setBgmVolume(sliderBgm_.value);
		Sound.Instance.setSeMasterVolume(sliderSE_.value);

		// クレーン操作設定を保持
		LocalSaveData.Instance.craneCtrlOption_ = craneOption_;

		// The callback is optional; without one, the click only applies the settings.
		if(buttonCB_Ok != null)
		{
			buttonCB_Ok();
		}
	}

	private void OnDragFinish()
	{
		Sound.Instance.playSe (eSe.c_se1);
	}

	// ボタンの挙動を変更
	public void SetButtonCB_Ok(ButtonCB method)
	{
		buttonCB_Ok = method;
	}

	public void SetResetVolume()
	{
		Sound.Instance.setBgmMasterVolume(backupSoundBGMVolume_);
		Sound.Instance.setBgmVolume(backupSoundBGMVolume_);
		Sound.Instance.setSeMasterVolume(backupSoundSEVolume_);
	}

	public override void FinalizeParts()
	{		
		for(int i = 0; i < tweens_.Length; i++)
		{
			// Rewinding before disabling makes the next "in" play start from its first frame.
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		gameObject.SetActive(false);
	}

	private void updateCraneCtrlLabel()
	{
		TextMessage tMessage = TextMessage.Instance;

		// Side and down control share the message base 1707, so a type of 2 shows message 1709;
		// placement counts from 1722.
		craneSideCtrlLabel_.text = tMessage.getMessage(1707 + craneOption_.getSideCtrlType());

		craneDownCtrlLabel_.text = tMessage.getMessage(1707 + craneOption_.getDownCtrlType());

		ctrlButtonPlaceLabel_.text = tMessage.getMessage(1722 + craneOption_.getButtonPlacement());
	}

	private void OnClick_Team_left_Button_01()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// Left arrows pass -1 and right arrows +1, and the bool picks which of the two control
		// rows changes.
		craneOption_.changeCtrlType(true, -1);
		updateCraneCtrlLabel();
		// Changing a control type can turn button use on or off, so the placement row's
		// availability is checked again.
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
	}

	private void OnClick_Team_right_Button_02()
	{
		Sound.Instance.playSe (eSe.c_se1);

		craneOption_.changeCtrlType(true, 1);
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
	}

	private void OnClick_Team_left_Button_03()
	{
		Sound.Instance.playSe (eSe.c_se1);

		craneOption_.changeCtrlType(false, -1);
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
	}

	private void OnClick_Team_right_Button_04()
	{
		Sound.Instance.playSe (eSe.c_se1);

		craneOption_.changeCtrlType(false, 1);
		updateCraneCtrlLabel();
		SetCtrlButtonSettingPermit(craneOption_.enableDownCtrlByButton_ || craneOption_.enableSideCtrlByButton_);
	}

	private void OnClick_left_Button_05()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// Placement does not affect button use, so availability is not rechecked here.
		craneOption_.changeBtnPlacement(-1);
		updateCraneCtrlLabel();
	}

	private void OnClick_right_Button_06()
	{
		Sound.Instance.playSe (eSe.c_se1);

		craneOption_.changeBtnPlacement(1);
		updateCraneCtrlLabel();
	}

	private void OnClick_Button_on()
	{
		Sound.Instance.playSe (eSe.c_se1);

		// Writes straight to the saved flag, unlike the crane settings, so the choice holds even
		// if the popup closes without the save button.
		LocalSaveData.Instance.disp_element_relations_flag = true;
	}

	private void OnClick_Button_off()
	{
		Sound.Instance.playSe (eSe.c_se1);

		LocalSaveData.Instance.disp_element_relations_flag = false;
	}

	private void SetCtrlButtonSettingPermit(bool enablePermit)
	{
		foreach(UISprite sprite in ctrlButtonArrowSprites_)
		{
			sprite.enabled = enablePermit;
		}

		foreach(UnityEngine.Collider collider in ctrlButtonArrowColliders_)
		{
			collider.enabled = enablePermit;
		}

		// Only when enabling are the buttons forced to Normal at once, so re-shown arrows do not
		// keep a stale visual state.
		if(enablePermit)
		{
			foreach(UIButton uiButton in ctrlButtonArrowUIButtons_)
			{
				uiButton.SetState(UIButtonColor.State.Normal, true);
			}

			ctrlButtonPlaceLabel_.color = UnityEngine.Color.white;
			ctrlButtonPlaceTitleLabel_.color = UnityEngine.Color.white;
		}
		else
		{
			// Gray marks the placement setting as unavailable while the arrows are off.
			ctrlButtonPlaceLabel_.color = UnityEngine.Color.gray;
			ctrlButtonPlaceTitleLabel_.color = UnityEngine.Color.gray;
		}
	}
}
