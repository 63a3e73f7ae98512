/*
 * Runs the home screen. It finds its child widgets by path, shows one party unit and one crane
 * preset with name, type, rarity and slayer icons, and lays out the event banners in a layout
 * chosen by how many there are. InitializeParts is the entry coroutine: it picks the party and
 * crane list, calls Initialize (which runs once), places tweened objects at their start positions,
 * loads the crane and the unit, and builds the banners and the ranking and friend marks.
 * SetUICameraCB routes NGUI's global press and drag callbacks to OnPress and OnDrag. Their flags
 * drive swipe switching and the half-second hold callbacks polled in Update. FinalizeParts
 * releases those callbacks and destroys the crane model and the spawned banners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_Home : MenuPartsBase
{
	/// <summary>
	/// Parameterless signature shared by the quest, mission, menu, message and info callbacks that
	/// the SetButtonCB_* methods store.
	/// </summary>
	public delegate void ButtonCB();
	public delegate void ButtonUnitCB();
	
	const int USER_PARTY_UNIT_NUM = 5;

	const float ONPRESS_ENABLE_TIME = 0.5f;     //< OnPress状態で何秒経ったら有効にするかの秒数
	/// <summary>
	/// Screen.width is an int, so this is integer division: on a 1080-pixel-wide screen a single
	/// drag event must move more than 1080 / 24 = 45 pixels to count as a swipe.
	/// </summary>
	const int SWIPE_SCREEN_RESOLUTION_DIV = 24; //< 0に近いほどスワイプの感度が増します

	/// <summary>
	/// Each callback stays null until its setter is called, and every click handler checks for null
	/// before invoking it, so an unset callback makes its button do nothing.
	/// </summary>
	ButtonCB buttonCB_Quest = null;
	ButtonCB buttonCB_Mission = null;
	ButtonCB buttonCB_Menu = null;
	ButtonCB buttonCB_Message = null;
	ButtonCB buttonCB_Info = null;
	/// <summary>
	/// Receives the banner's position in the bannerDatas array built by InitializeParts, looked up
	/// through eventIndexDic_.
	/// </summary>
	Action<int> buttonCB_Event = null;
	Action buttonCB_RankingButton = null;
	Action buttonCB_FriendButton = null;
	
	MenuManager menuManager_;
	Transform transform_;
	GameObject objUnitInfoRoot_;
	GameObject objMainUnitRoot_;
	GameObject objButtonRoot_;
	
	UITexture textureMainUnit_;
	GameObject effectRootUnit;
	
	/// <summary>
	/// Party units from GetPartyNumUnits, indexed by choiceUnitIdx_; slots may be null, which
	/// SetChangeUnitInfo skips.
	/// </summary>
	Param.UserUnit[] userCurrentUnits_;

	/// <summary>
	/// Only presets whose u_crane_id is positive; select_avilable_crane_idx indexes this array and
	/// InitCrane wraps it at both ends.
	/// </summary>
	Param.UserCranePreset[] avilable_crane_;
	int select_avilable_crane_idx = 0;
	
	/// <summary>
	/// Index 0 is the unit info panel's tween and index 1 the main unit root's; InitializeParts
	/// relies on this order when it places both objects at their start positions.
	/// </summary>
	List<TweenPosition> tweenMainUnitPosition_;
	
	UILabel labelUnitInfoName_;
	UILabel labelUnitInfoState_;
	UISprite spriteUnitInfoElement_;
	GameObject objNewMailRoot_;
	UILabel labelNewMailNum_;
	GameObject objNewMissionRoot_;
	UILabel labelNewMissionNum_;

	GameObject objButtonQuest_;
	GameObject objButtonEventA_;
	GameObject objButtonEventB_;
	GameObject objButtonEventC_;
	GameObject objButtonEventScrollView_;
	GameObject objButtonEventArrow_;
	UIPanel panelButtonEventArrow_;
	/// <summary>
	/// Start position and clip offset of the banner scroll view, captured once in InitializeButtons
	/// so InitializeParts can restore them before the view is reused.
	/// </summary>
	Vector3 eventScrollPos_;
	Vector2 eventScrollOffset_;
	UIScrollView eventScrollView_;
	/// <summary>
	/// Time of the last banner movement or user drag; Update starts an automatic scroll once more
	/// than five seconds have passed.
	/// </summary>
	float eventScrollTime_;

	/// <summary>
	/// Its alpha drops to 0.4 when a high-rarity unit effect is attached and returns to 1.0
	/// otherwise.
	/// </summary>
	UIWidget split_eff_widget_;

	/// <summary>
	/// Not reset between InitializeParts calls, so the unit chosen last stays selected when the
	/// home screen is shown again.
	/// </summary>
	int choiceUnitIdx_;

	/// <summary>
	/// Set by OnPress. isPress_ gates all swipes, while the crane and unit flags start the hold
	/// timers in Update; isMainImageTween_ blocks unit swipes until the slide-in tween ends.
	/// </summary>
	bool isPress_ = false;
	bool isMainImageTween_ = false;
	bool isPressCrane_ = false;
	bool isPressUnitImage_ = false;

	MenuParts_Rarity rarityPartsMonster_;
	MenuParts_Rarity rarityPartsCrane_;

	Param.UserCrane currentCrane_;

	Transform _crane_root;
	Transform _crane_obj_hanger;
	Transform _crane_info_root;
	UILabel _crane_name_label;
	UILabel _crane_type_label;
	GameObject _crane_slayer_icon;
	GameObject _crane_disp_obj;
	Crane _crane_disp_script;
	TweenPosition tweenCraneInfoPosition_;
	UITweener[] _crane_tweens;
	UITweener[] _crane_ui_tweens;
	/// <summary>
	/// True from the start of OnClick_Crane_root until both crane "in" tween groups finish; crane
	/// swipes are ignored meanwhile.
	/// </summary>
	bool in_crane_tweens_ = false;
	/// <summary>
	/// Seconds the current crane or unit press has lasted; reset to zero in Update whenever the
	/// matching press flag is false.
	/// </summary>
	float craneOnPressCurrentTime_ = 0.0f;
	Action<Param.UserCrane> craneHoldCB_;
	Action<Param.UserUnit> iconHoldCB_;
	float unitImageOnPressCurrentTime_ = 0.0f;
	
	/// <summary>
	/// Only the most recently started banner scroll is kept here, so FinalizeParts can stop at most
	/// that one.
	/// </summary>
	IEnumerator bannerScrollRoutine_;
	UITexture rankingButtonTex_;
	GameObject rankingStopObj_;
	Transform rankingGuerrillaIconTrans_;
	Transform rankingButtonNewIcon_;
	GameObject friendButtonNewMark_;
	Transform transNoahOfferButton_;
	Action noahOfferButtonCB_;
	
	
	GameObject _unit_slayer_icon;
	
	/// <summary>
	/// Initialize loads index 2 and instantiates it twice, once for the unit rarity display and
	/// once for the crane rarity display.
	/// </summary>
	string[] usePartsChildName_ = new string[]
	{
		"Prefabs/GUI/Menu/hang_item_01"	// 0:さまよっているうちに手に入れた装備品とやらがつられてる看板
		,"Prefabs/GUI/Menu/home_unit_eff"	// 1:ホームのユニットエフェクト
		,"Prefabs/GUI/Menu/Rarity_Set_Detail"	// 2:レアリティパーツ
	};

	/// <summary>
	/// Maps a banner GameObject's instance id to its index in bannerDatas; cleared and rebuilt by
	/// InitializeParts and cleared again by FinalizeParts.
	/// </summary>
	Dictionary<int, int> eventIndexDic_ = new Dictionary<int, int>();
	/// <summary>
	/// Holds only the banner instances spawned for the scroll view, not the fixed A, B and C
	/// buttons; FinalizeParts destroys every entry.
	/// </summary>
	List<GameObject> eventButtonList_ = new List<GameObject>();

	/// <summary>
	/// Update or an interrupted banner scroll can leave spawned banners' colliders off, so they are
	/// switched back on and reset to Normal before the ranking icon poll restarts.
	/// </summary>
	void OnEnable()
	{
		foreach(var obj in eventButtonList_)
		{
			BoxCollider bCollider = obj.collider as BoxCollider;
			UIButton bButton = obj.GetComponent<UIButton>();
			
			if(bCollider != null) bCollider.enabled = true;
			if(bButton != null) bButton.SetState(UIButtonColor.State.Normal, true);
		}

		StartCoroutine(CoroutineEventUpdate());
	}

	void OnDisable()
	{
		StopCoroutine(CoroutineEventUpdate());
	}

	/// <summary>
	/// Guarded by isInit_, so the path lookups and rarity part instantiation run once per
	/// component. InitializeParts must assign userCurrentUnits_ first because InitializeUnitInfo
	/// reads its first element.
	/// </summary>
	public override void Initialize()
	{
		if(isInit_) return;
		
		transform_ = transform;
		
		objUnitInfoRoot_ = transform_.FindChild("bottom/Monster_Info").gameObject;
		objButtonRoot_ = transform_.FindChild("bottom/Buttons").gameObject;
		objMainUnitRoot_ = transform_.FindChild("Monster").gameObject;

		split_eff_widget_ = transform_.FindChild("Monster/panel_BackStage/eff").GetComponent<UIWidget>();
		
		objNewMailRoot_ = transform_.FindChild("top/Buttons/Button_message/new").gameObject;

		// ユニット初期化
		InitializeUnits();
		labelNewMailNum_ = objNewMailRoot_.transform.FindChild("Label").GetComponent<UILabel>();

		// クレーン初期化
		_crane_root = transform_.FindChild("Crane");
		_crane_obj_hanger = _crane_root.FindChild("Crane_root");
		_crane_info_root = transform_.FindChild("bottom/CraneInfo");
		_crane_name_label = _crane_info_root.FindChild("CraneName/Crane_neme_Label").GetComponent<UILabel>();
		_crane_type_label = _crane_info_root.FindChild("CraneInfo/Crane_info_Label").GetComponent<UILabel>();
		_crane_slayer_icon = _crane_info_root.FindChild("CraneSlayer/Icon").gameObject;
		_crane_tweens = _crane_root.GetComponents<UITweener>();
		_crane_ui_tweens = _crane_info_root.GetComponents<UITweener>();
		
		// 専用のTweenを一時停止前提で扱うためここで一時停止しておく、設定直後にはTweenが失敗するGameObjectでResetToBeginningを
		// しても仕方ないので。
		NGUITweenUtility.Pause(_crane_tweens, string.Empty);
		
		tweenCraneInfoPosition_ = _crane_info_root.GetComponent<TweenPosition>();

		// ユニット初期化
		tweenMainUnitPosition_ = new List<TweenPosition>();
		tweenMainUnitPosition_.Add(objUnitInfoRoot_.transform.GetComponent<TweenPosition>());
		tweenMainUnitPosition_.Add(objMainUnitRoot_.GetComponent<TweenPosition>());
		
		// Shows the first party unit's info right away; InitializeParts later overwrites it with
		// the chosen unit.
		InitializeUnitInfo();
		
		// ボタン初期化
		InitializeButtons();

		// One prefab is loaded and cloned twice, and each clone gets its own MenuParts_Rarity
		// under a different grid.
		GameObject resRarityParts = Resources.Load<GameObject>(usePartsChildName_[2]);
		GameObject gobjRarityPartsM = Instantiate(resRarityParts) as GameObject;
		GameObject gobjRarityPartsC = Instantiate(resRarityParts) as GameObject;
		rarityPartsMonster_ = gobjRarityPartsM.AddComponent<MenuParts_Rarity>();
		rarityPartsCrane_ = gobjRarityPartsC.AddComponent<MenuParts_Rarity>();
		Utility.setParent( gobjRarityPartsM, objUnitInfoRoot_.transform.FindChild("3/Rarity_Grid") );
		Utility.setParent( gobjRarityPartsC, _crane_info_root.FindChild("CraneRarity/Rarity_Grid") );
		rarityPartsMonster_.Initialize();
		rarityPartsCrane_.Initialize();

		rankingButtonTex_ = transform_.FindChild("bottom/Buttons/Button_Col/Texture").GetComponent<UITexture>();
		rankingStopObj_ = transform_.FindChild("bottom/Buttons/Button_Col/stop").gameObject;

		// ランキングゲリラアイコン
		rankingGuerrillaIconTrans_ = transform_.FindChild("bottom/Buttons/Button_Col/Icon_Point_Double");

		// NEWマーク
		rankingButtonNewIcon_ = transform_.FindChild("bottom/Buttons/Button_Col/Icon");

		friendButtonNewMark_ = transform_.FindChild("top/Buttons/Button_Friend/new").gameObject;

		// ノアオファーボタン
		transNoahOfferButton_ = transform_.FindChild("top/Button_NoahPass");
		// The Noah button is optional; when the child is absent its setup is skipped and
		// SetNoahOfferButtonEnable does nothing.
		if(transNoahOfferButton_ != null)
			Utility.setupButton(transNoahOfferButton_.gameObject, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	void InitializeUnits()
	{
		// テクスチャ
		textureMainUnit_ = transform_.FindChild("Monster/monster_pos/Image").GetComponent<UITexture>();
		// エフェクトルート
		effectRootUnit = transform_.FindChild("Monster/monster_pos/AllRare_pos").gameObject;
	}

	void InitializeCrane()
	{
		// A move of 0 reloads the crane at the current index without stepping.
		StartCoroutine(InitCrane(0));
	}
	/// <summary>
	/// Removes the previous model, steps the index, resolves the user crane, waits for its asset
	/// bundle, instantiates it under the hanger and fills in the labels, rarity and slayer icons.
	/// Index example with three cranes: index 2 with +1 becomes 3, which is not below the length,
	/// so it wraps to 0; index 0 with -1 becomes -1 and wraps to 2.
	/// </summary>
	private IEnumerator InitCrane(int index_move)
	{
		for (int i = 0; i < _crane_obj_hanger.childCount; ++i)
        {
            Destroy(_crane_obj_hanger.GetChild(i).gameObject);
        }

		GameObject objCranePrefab = null;
		// Any move other than 1 or -1 leaves the index unchanged.
		switch (index_move) {
			case 1:
				select_avilable_crane_idx ++ ;
				if(select_avilable_crane_idx >= avilable_crane_.Length){
					select_avilable_crane_idx = 0;
				}
				break;
			case -1:
				select_avilable_crane_idx --;
				if(select_avilable_crane_idx < 0){
					select_avilable_crane_idx = avilable_crane_.Length-1;
				}
				break;
		}

		var userCrane = GetServer_UserCraneMng.GetUserCrane(avilable_crane_[select_avilable_crane_idx].u_crane_id);
		// With no user crane the labels are cleared and currentCrane_ becomes null, which also
		// stops Update from firing the crane hold callback; the old model was already destroyed
		// above.
		if (userCrane == null)
		{
			// 空だったらクレーンを表示しない
			_crane_name_label.text = string.Empty;
			_crane_type_label.text = string.Empty;
			currentCrane_ = null;

			yield break;
		}
		currentCrane_ = userCrane;

		Param_m_crane mCrane = MasterData.getCraneData(userCrane.m_crane_id);

		// The yield waits for the loader to finish and run the callback, so objCranePrefab is set
		// before Instantiate uses it. The id is padded to three digits, so crane 7 loads
		// "crane007".
		yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/crane" + mCrane.id.ToString("000"), 
				(GameObject obj) => {
					objCranePrefab = obj;
				});
		GameObject craneObj = Instantiate(objCranePrefab) as GameObject;
		_crane_disp_obj = craneObj;
		Utility.setParent(_crane_disp_obj, _crane_obj_hanger);
		// The layer is applied to the model and all of its children.
		Utility.setLayerChildAll(_crane_disp_obj, "NGUIFrontUI");
		
		_crane_name_label.text = mCrane.name;
		_crane_type_label.text = TextMessage.Instance.getMessage(1050);
		// The message id is 4360 plus the crane type, so crane type 2 reads message 4362.
		_crane_type_label.text = TextMessage.Instance.getMessage(4360 + mCrane.crane_type);
		
		SetChangeCraneRarity(userCrane.m_crane_id, currentCrane_.create_reason_type);
		
		
		// The first slayer type initializes the sprite changer with a 0.2 interval and the rest
		// are appended. The component is added only once and reused on later cranes.
		var crane_slayer = MasterData.getCraneSlayerData(userCrane.m_crane_id);
		if (crane_slayer.Count > 0)
		{
			_crane_slayer_icon.SetActive(true);
			
			var slayer_sync = _crane_slayer_icon.GetComponent<NGUISpriteSyncChanger>();
			if (slayer_sync == null)
			{
				slayer_sync = _crane_slayer_icon.AddComponent<NGUISpriteSyncChanger>();
			}
			
			slayer_sync.initialize(GetServer_UserCraneMng.getSlayerIconName(crane_slayer[0].slayer_type, false), 0.2f);
			
			for (int i = 1; i < crane_slayer.Count; i++)
			{
				slayer_sync.addSpriteName(GetServer_UserCraneMng.getSlayerIconName(crane_slayer[i].slayer_type, false));
			}
		}
		else
		{
			_crane_slayer_icon.SetActive(false);
		}

		

		// The crane script is set up with the master id and then animated by StartCraneAnimation.
		_crane_disp_script = craneObj.GetComponent<Crane>();
		_crane_disp_script.MenuInitialize(mCrane.id);
		
		StartCraneAnimation();
	}
	
	/// <summary>
	/// Runs the crane's MenuUpdate as a coroutine hosted on this component. It does nothing until
	/// InitCrane has stored a crane script.
	/// </summary>
	public void StartCraneAnimation()
	{
		if (_crane_disp_script != null)
		{
			StartCoroutine(_crane_disp_script.MenuUpdate());
			_crane_disp_script.SetSelectedInMenu(true);
		}
	}
	
	/// <summary>
	/// Returns quietly when the crane rarity part is not built yet or the master data has no entry;
	/// otherwise passes the master rarity and the crane's create_reason_type.
	/// </summary>
	void SetChangeCraneRarity(int m_crane_id, int create_reason_type)
	{
		if (rarityPartsCrane_ == null) return;

		var m_crane = MasterData.getCraneData(m_crane_id);
		if (m_crane == null) return;

		rarityPartsCrane_.setRarity(m_crane.crane_rarity, create_reason_type);
	}
	
	/// <summary>
	/// Called by NGUI for every press and release on any object. Every flag is cleared first, so a
	/// release stops the hold timers, and only presses on the three named touch colliders set them
	/// again.
	/// </summary>
	void OnPress(GameObject go, bool state)
	{
		isPress_ = false;
		isPressCrane_ = false;
		isPressUnitImage_ = false;

		// OnPress時点を有効にして、更に絞り込む。
		if (state && go != null) {
			if(go.name == "TouchCollider" || go.name == "Crane_TouchCollider" || go.name == "Monster_TouchCollider") isPress_ = true;
		}
		
		// クレーンの触り時間
		if (state && go != null && go.name == "Crane_TouchCollider") isPressCrane_ = true;

		// ユニットの触り時間
		if (state && go != null && go.name == "Monster_TouchCollider") isPressUnitImage_ = true;
	}
	
	void OnDrag(GameObject go,Vector2 delta)
	{
		// Drags are ignored unless the press began on a touch collider, while the unit slide is
		// still playing, or while this object is inactive.
		if( !isPress_ || isMainImageTween_ || !gameObject.activeSelf) return;

		// A drag past the threshold to the negative side selects the previous unit and one to the
		// positive side selects the next, both wrapping. With five units at index 0, a negative
		// swipe selects index 4. isMainImageTween_ is set first, so later drag events in the same
		// gesture are ignored.
		if(go.name == "Monster_TouchCollider") {
			
			if(delta.x < -Screen.width / SWIPE_SCREEN_RESOLUTION_DIV)
			{
				isMainImageTween_ = true;
				// 右フリック
				choiceUnitIdx_ = ((choiceUnitIdx_ -1) < 0) ? userCurrentUnits_.Length - 1 : choiceUnitIdx_ - 1;
				StartCoroutine( ChangeDrawUnitRoutine(userCurrentUnits_[choiceUnitIdx_]) );
			}
			else if(delta.x > Screen.width / SWIPE_SCREEN_RESOLUTION_DIV)
			{
				isMainImageTween_ = true;
				// 左フリック
				choiceUnitIdx_ = ((choiceUnitIdx_ + 1) > userCurrentUnits_.Length - 1 ) ? 0 : choiceUnitIdx_ + 1;
				StartCoroutine( ChangeDrawUnitRoutine(userCurrentUnits_[choiceUnitIdx_]) );
			}
		} 
		else if(go.name == "Crane_TouchCollider" && in_crane_tweens_ == false) {
			if(delta.x < -Screen.width / SWIPE_SCREEN_RESOLUTION_DIV)
			{
				// 左フリック
				StartCoroutine(OnClick_Crane_root(-1));
			}
			else if(delta.x > Screen.width / SWIPE_SCREEN_RESOLUTION_DIV)
			{
				// 右フリック
				StartCoroutine(OnClick_Crane_root(1));
			}
		}

	}
	
	/// <summary>
	/// Clears the unit press flag so a press that turned into a swipe never fires the hold
	/// callback. It then waits for the texture before updating rarity and info, so everything
	/// changes together just before the slide-in.
	/// </summary>
	IEnumerator ChangeDrawUnitRoutine(Param.UserUnit unit, bool enableChangeTween = true)
	{
		//turn off icon press hold
		isPressUnitImage_ = false;
		
		// 中央戦士のテクスチャ
		yield return StartCoroutine( SetChangeMainUnitTexture(unit.m_unit_id) );
		// Rarity変更
		SetChangeUnitRirity(unit);
		// ユニット特徴
		SetChangeUnitInfo(unit.m_unit_id);

		if( enableChangeTween )
			StartTweenMainUnit();
	}

	/// <summary>
	/// Each hold timer grows only while its press flag is set and the timer is under 0.5 seconds.
	/// The callback fires in the frame the timer first passes 0.5, and the timer then stops
	/// growing, so it fires once per press. At 60 frames per second that takes about 31 frames.
	/// </summary>
	void Update()
	{
		//Detect Crane Icon Pressed
		if(isPressCrane_ == true && craneOnPressCurrentTime_ < ONPRESS_ENABLE_TIME){
			craneOnPressCurrentTime_ += Time.deltaTime;
			if(craneOnPressCurrentTime_ > ONPRESS_ENABLE_TIME){
				if(craneHoldCB_ != null && currentCrane_ != null){
					craneHoldCB_(currentCrane_);
				}
			}
		}else if(isPressCrane_ == false){
			craneOnPressCurrentTime_ = 0.0f;
		}
		
		//Detect Unit Icon Pressed
		if(isPressUnitImage_ == true && unitImageOnPressCurrentTime_ < ONPRESS_ENABLE_TIME){
			unitImageOnPressCurrentTime_ += Time.deltaTime;
			if(unitImageOnPressCurrentTime_ > ONPRESS_ENABLE_TIME){
				if(iconHoldCB_ != null && userCurrentUnits_[choiceUnitIdx_] != null){
					iconHoldCB_(userCurrentUnits_[choiceUnitIdx_]);
				}
			}
		}else if(isPressUnitImage_ == false){
			unitImageOnPressCurrentTime_ = 0.0f;
		}
		
		// イベントバナースクロール自動再生
		if(objButtonEventScrollView_ == null) return;
		if(objButtonEventScrollView_.activeSelf == false) return;
		if(eventScrollView_ == null) return;

		// ユーザ動かしてない
		if(eventScrollView_.isDragging == false)
		{
			// After five seconds without a drag, the banners move one cell with isMoveLeft false.
			// SetMoveScrollBanner keeps updating eventScrollTime_ while it moves, so the next five
			// seconds count from when the movement stops.
			if(Time.time - eventScrollTime_ > 5.0f)
			{
				bannerScrollRoutine_ = SetMoveScrollBanner(false, 0.333f);
				StartCoroutine( bannerScrollRoutine_ );

				eventScrollTime_ = Time.time;
			}
		}
		// ユーザ動かしてる
		else
		{
			eventScrollTime_ = Time.time;
		}

		// バナーボタンのコライダーON/OFFをやる
		UIRoot uiRoot = NGUITools.GetRoot(gameObject).GetComponent<UIRoot>();
		if(uiRoot == null) return;
		float scrollClipX = eventScrollView_.panel.baseClipRegion.x * uiRoot.transform.lossyScale.x;

		// イベントバナーの表示サイズが見たい
		UITexture bannerTexture = eventButtonList_[0].GetComponentInChildren<UITexture>();
		if(bannerTexture == null || bannerTexture.enabled == false) return;
		Vector3[] bannerCorners = bannerTexture.localCorners;

		// ぜんぶばらばらに取らないとダメです
		foreach(var evButton in eventButtonList_)
		{
			Transform evButtonTrans = evButton.transform;
			float bannerWorldLeft = bannerCorners[1].x * uiRoot.transform.lossyScale.x + scrollClipX;
			float bannerWorldRight = bannerCorners[3].x * uiRoot.transform.lossyScale.x  + scrollClipX;
			// 範囲内ならON
			if(bannerWorldLeft < evButtonTrans.position.x && evButtonTrans.position.x < bannerWorldRight)
			{
				BoxCollider[] boxCollider = evButtonTrans.GetComponentsInChildren<BoxCollider>();
				if(boxCollider != null) {
					foreach(var col in boxCollider) col.enabled = true;
				}
				
				continue;
			}
			
			BoxCollider[] boxCollider2 = evButtonTrans.GetComponentsInChildren<BoxCollider>();
			if(boxCollider2 != null) {
				foreach(var col in boxCollider2) col.enabled = false;
			}
		}
	}

	// イベント情報を定期的に確認してランキングゲリラアイコンを更新する
	private IEnumerator CoroutineEventUpdate()
	{
		while(true)
		{
			var homeData = GetServer_EventInfoMng.GetEventInfoData();
			if (homeData != null)
			{
				var eventData = homeData.event_data;
				if (eventData != null)
				{
					bool bRankingGuerrilla = Array.Exists(eventData, (Param.EventData a)=>{return (a.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Colosseum_Ranking_Guerrilla && GetServer_EventInfoMng.isinEvent(a));});

					if (rankingGuerrillaIconTrans_ != null)
					{
						rankingGuerrillaIconTrans_.gameObject.SetActive(bRankingGuerrilla);
						// The stop overlay takes precedence: when it is active, or missing, the
						// guerrilla icon is hidden even during the event.
						if ((rankingStopObj_ == null) || rankingStopObj_.activeSelf)
						{
							rankingGuerrillaIconTrans_.gameObject.SetActive(false);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Caches the unit info widgets; userCurrentUnits_ must already hold at least one unit because
	/// its first element is shown here.
	/// </summary>
	void InitializeUnitInfo()
	{
		labelUnitInfoName_ = objUnitInfoRoot_.transform.FindChild("1/Monster_neme_Label").GetComponent<UILabel>();
		labelUnitInfoState_ = objUnitInfoRoot_.transform.FindChild("2/Monster_status_Label").GetComponent<UILabel>();
		spriteUnitInfoElement_ = objUnitInfoRoot_.transform.FindChild("1/Element").GetComponent<UISprite>();
		_unit_slayer_icon = objUnitInfoRoot_.transform.FindChild("Slayer/Icon").gameObject;

		// 初期の時はとりあえず一匹目を表示。
		SetChangeUnitInfo(userCurrentUnits_[0].m_unit_id);
	}

	/// <summary>
	/// Registers this component as the click target for each button. The OnClick_Button_* handlers
	/// below match these object names.
	/// </summary>
	void InitializeButtons()
	{
		Transform objButtons = objButtonRoot_.transform;
		
		objButtonQuest_ = objButtons.FindChild("Button_Quest").gameObject;
		Utility.setupButton(objButtonQuest_, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("top/Buttons/Button_message").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("top/Buttons/Button_info").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("bottom/Buttons/Button_Col").gameObject, true, eButtonTrigger.Click, this);
        Utility.setupButton(transform_.FindChild("top/Buttons/Button_Friend").gameObject, true, eButtonTrigger.Click, this);
		
		
		// 閉鎖してた場合ボタンに閉鎖NEWマークつける
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Mission))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(objButtons.FindChild("Button_mission"));
		}
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Mail))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(objButtons.FindChild("Button_message"));
		}
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Quest))
		{
			ClosedFuncWindow.Instance.CloseMarkEnable(objButtonQuest_.transform);
		}
		
		// イベントバナー
		objButtonEventA_ = objButtons.Find("Button_Event_A").gameObject;
		objButtonEventB_ = objButtons.Find("Button_Event_B").gameObject;
		objButtonEventC_ = objButtons.Find("Button_Event_C").gameObject;
		objButtonEventScrollView_ = objButtons.Find("Button_Event_ScrollView").gameObject;
		
		// Stored once, before any scrolling, so these are the view's untouched start values.
		eventScrollPos_ = objButtonEventScrollView_.GetComponent<UIScrollView>().transform.localPosition;
		eventScrollOffset_ = objButtonEventScrollView_.GetComponent<UIPanel>().clipOffset;

		objButtonEventArrow_ = objButtons.Find("Button_Event_SV_Arrow").gameObject;
		Utility.setupButton(objButtonEventArrow_, true, eButtonTrigger.Click, this);
	}

	/// <summary>
	/// Entry coroutine that sets up the whole home screen. It must finish before
	/// InitializeTweenParts plays the entrance animation.
	/// </summary>
	public IEnumerator InitializeParts(Hashtable args, Param.UserUnit[] units, Param.UserCranePreset[] cranes)
	{
		// メインユニット(中央戦士)決定
		if( GetServer_UserUnitMng.IsTeamNoSpace(LocalSaveData.Instance.lastSelectTeamIdx_) )
		{
			// The last selected team is used when IsTeamNoSpace reports true for it; otherwise
			// team 1 is shown.
			userCurrentUnits_ = GetServer_UserUnitMng.GetPartyNumUnits(LocalSaveData.Instance.lastSelectTeamIdx_);
		}
		else
		{
			// 1隊目で上書きしとく
			userCurrentUnits_ = GetServer_UserUnitMng.GetPartyNumUnits(1);
		}

		// Empty presets are dropped, then the last selected preset is located by reference in the
		// filtered array. If it was dropped, FindIndex returns -1 and Max clamps it to 0. Example:
		// presets [A, empty, B] with index 2 last selected gives [A, B] and index 1; with the
		// empty slot last selected the index becomes 0.
		avilable_crane_ = Array.FindAll(cranes, (Param.UserCranePreset a) => a.u_crane_id > 0);
		select_avilable_crane_idx = Mathf.Max(0, Array.FindIndex(avilable_crane_, (Param.UserCranePreset a) => a == cranes[LocalSaveData.Instance.lastSelectCranePresetIdx_]));

		// 各パーツ初期化
		Initialize();

		// tweenの初期化
		for(int i = 0; i < tweenMainUnitPosition_.Count; i++)
			tweenMainUnitPosition_[i].enabled = false;

		tweenCraneInfoPosition_.enabled = false;
		
		// ユニットの位置(トランスフォーム)の初期化
		objUnitInfoRoot_.transform.localPosition = tweenMainUnitPosition_[0].from;
		objMainUnitRoot_.transform.localPosition = tweenMainUnitPosition_[1].from;
		
		_crane_info_root.localPosition = tweenCraneInfoPosition_.from;
		
		// クレーンのトランスフォーム
		Transform craneRootTrans = transform_.FindChild("Crane");
		
		// The crane root is placed at the from position of its "in" position tween.
		foreach (var tweener in _crane_tweens)
		{
			if (tweener is TweenPosition && tweener.tweenGroupName == "in")
			{
				TweenPosition tweenPos = tweener as TweenPosition;
				
				craneRootTrans.localPosition = tweenPos.from;
			}
		}
		
		// クレーン初期化
		InitializeCrane();
		
		// ユニット初期化
		yield return StartCoroutine( SetChangeMainUnitTexture(userCurrentUnits_[choiceUnitIdx_].m_unit_id) );
		
		SetChangeUnitRirity(userCurrentUnits_[choiceUnitIdx_]);
		SetChangeUnitInfo(userCurrentUnits_[choiceUnitIdx_].m_unit_id);
		
		int newMailNum = GetServer_UserMailMng.GetNewMailNum();
		// The unread mail badge is hidden at zero and otherwise shows the count.
		if( newMailNum == 0 ) {
			// 表示なし
			objNewMailRoot_.SetActive(false);
		} else {
			// 表示あり
			objNewMailRoot_.SetActive(true);
			labelNewMailNum_.text = newMailNum.ToString();
		}

		// タッチ・ドラッグイベント登録
		SetUICameraCB();

		Param.BannerData[] bannerDatas = null;

		// バナーの表示
		if(GetServer_UserDataMng.CheckTutorialPlayed(7))
		{
			bannerDatas = Array.FindAll(GetServer_EventInfoMng.GetEventInfoData().banner_data, (Param.BannerData data) => data.banner_type != 0);
		}
		else
		{
			// チュートリアルもクリアしてないのでバナーは出さない
			bannerDatas = new Param.BannerData[0];
		}

		// とりあえずオフにしとく
		objButtonEventA_.SetActive(false);
		objButtonEventB_.SetActive(false);
		objButtonEventC_.SetActive(false);
		objButtonEventScrollView_.SetActive(false);
		objButtonEventArrow_.SetActive(false);
		
		// ここにバナーの情報がはいる
		List<GameObject> bannerObjList = new List<GameObject>(bannerDatas.Length);
		
		// Layout by count: none shows the quest button, one uses button C, two use A and B, and
		// three or more fill the scroll view with one spawned prefab per banner.
		switch(bannerDatas.Length)
		{
		case 0:
			// 通常クエストボタン
			objButtonQuest_.SetActive(true);
			break;

		case 1:
			// バナー1つでイベントボタンC有効化
			objButtonEventC_.SetActive(true);
			bannerObjList.Add(objButtonEventC_);
			break;

		case 2:
			// バナー2つでイベントボタンA,B有効化
			objButtonEventA_.SetActive(true);
			objButtonEventB_.SetActive(true);
			bannerObjList.Add(objButtonEventA_);
			bannerObjList.Add(objButtonEventB_);
			break;

		default:
			// 複数バナーなのでスクロールビューを有効化
			objButtonEventScrollView_.SetActive(true);
			objButtonEventArrow_.SetActive(true);

			// 取得してグリッド構造
			UIGrid bannerGrid = objButtonEventScrollView_.GetComponentInChildren<UIGrid>();

			bannerGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();

			UIScrollView bannerScrollView = objButtonEventScrollView_.GetComponent<UIScrollView>();

			// アニメーション中にDisable->Enableされると負の方向へ動く事があるので、
			// 強制的に初期座標へ戻すようにする。
			bannerScrollView.transform.localPosition = eventScrollPos_;
			bannerScrollView.panel.clipOffset = eventScrollOffset_;

			// バナーの数だけボタンをロードする
			UnityEngine.Object baseObj = Resources.Load("Prefabs/GUI/Menu/HomeBanner_Tip_01");
			for(int i = 0; i < bannerDatas.Length; i++)
			{   
				// Spawned banners also go into eventButtonList_ so OnEnable, Update and
				// FinalizeParts can reach them.
				GameObject obj = Instantiate(baseObj) as GameObject;
				Utility.setParent(obj, bannerGrid.transform);
				eventButtonList_.Add(obj);
				
				bannerObjList.Add(obj);
			}

			// 要素が増えたので並べ直す
			bannerGrid.repositionNow = true;
			// Waits one frame so the grid can reposition the new children before the wrap content
			// is sorted and wrapped.
			yield return null;
			
			// UIGridの生成時に、下にあるUIGridスクリプトのStart関数が呼ばれず、最初のバナー画像が表示されない問題の対策
			bannerGrid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
			bannerGrid.GetComponent<UIWrapContent>().WrapContent();
			
			bannerGrid.GetComponent<UICenterOnChild>().Recenter();

			// イベント間隔測定
			eventScrollView_ = objButtonEventScrollView_.GetComponent<UIScrollView>();
			// Starts the five-second auto-scroll interval from now.
			eventScrollTime_ = Time.time;

			break;
		}

		// バナーボタンの登録とテクスチャ設定
		eventIndexDic_.Clear();
		for(int i = 0; i < bannerObjList.Count; i++)
		{
			GameObject bannerObj = bannerObjList[i];
			Param.BannerData bannerData = bannerDatas[i];

			// ボタン初期化
			Utility.setupButtonWithArgument(bannerObj, true, eButtonTrigger.Click, this, "OnButtonEvent");

			// テクスチャはっつけ
			UITexture uiTex = bannerObj.GetComponentInChildren<UITexture>();
			yield return Loader.Instance.load<Texture2D>(
						"_Outside/Texture/Event_Banner/" + bannerData.banner_image,
						(Texture2D tex) =>{ uiTex.mainTexture = tex; });

			// 閉鎖なら閉鎖マークつける
			CheckClosedMark(bannerData.banner_type, bannerObj.transform);
			
			// Instance ids differ per object, so each banner adds a distinct key and Add does not
			// throw.
			eventIndexDic_.Add(bannerObj.GetInstanceID(), i);
		}

		for (int i = 0; i < bannerObjList.Count; ++i)
		{
			var bannerObj = bannerObjList[i];
			var bannerData = bannerDatas[i];
			
			// The banner's "Icon" child is shown until local save data records that this banner id
			// was pressed.
			bannerObj.transform.Find("Icon").gameObject.SetActive(!LocalSaveData.Instance.checkPressHomeBanner(bannerData.id));
		}

		// ランキングイベント生存確認
		Param.EvRankingInfo rankingInfo = GetServer_RankingInfoMng.GetRankingInfo();
		bool isValidRankingEvent = false;
		if (rankingInfo != null
			&& rankingInfo.m_colosseum_ev_id > 0
			&& rankingInfo.status != 0
			&& GetServer_RankingInfoMng.enableJoin == GetServer_RankingInfoMng.eJoin.Enabled
			&& MasterData.isColossumEvPeriodOfOpen(rankingInfo.m_colosseum_ev_id)
			)
		{
			isValidRankingEvent = true;
		}

		// ランキングボタンのテクスチャ
		if(rankingButtonTex_ != null)
		{
			// The first texture is always loaded; when the ranking type is Updating, a second
			// texture replaces it.
			yield return Loader.Instance.load<Texture2D>(
					"_Outside/Texture/Event_Banner/home_colosseum_0001",
					(Texture2D t) =>{ rankingButtonTex_.mainTexture = t; });
			
			if (rankingInfo != null
				&& rankingInfo.m_colosseum_ev_id > 0
			) {
				var mColosseumEv = MasterData.getColosseumEvDataFromId(rankingInfo.m_colosseum_ev_id);
				if (mColosseumEv != null)
				{
					switch ((CommonDefine.Ev_Ranking_Define)mColosseumEv.ranking_type)
					{
						case CommonDefine.Ev_Ranking_Define.Ev_Ranking_Status_Updating:
							yield return Loader.Instance.load<Texture2D>(
								"_Outside/Texture/Event_Banner/home_colosseum_0002",
								(Texture2D t) => { rankingButtonTex_.mainTexture = t; });
							break;
					}
				}
			}
		}
		
		// 停止中は停止テクスチャ出してイベント機能OFFる
		if(rankingStopObj_ != null) {
			rankingStopObj_.SetActive(true);
			
			// ランキング停止判定
			if(isValidRankingEvent)
				rankingStopObj_.SetActive(false);
		}
		
		// NEWマーク
		if(rankingButtonNewIcon_ != null)
		{
			rankingButtonNewIcon_.gameObject.SetActive(false);
			
			// isValidRankingEvent is checked first, so rankingInfo is known to be non-null when
			// its id is read.
			if(isValidRankingEvent && 
				LocalSaveData.Instance.checkPressNewRankingBannerColosseumEvId(rankingInfo.m_colosseum_ev_id) == false)
			{
				rankingButtonNewIcon_.gameObject.SetActive(true);
			}
		}
		
		// フレンドマーク出したり出さなかったり
		if(friendButtonNewMark_ != null) {
			// The friend mark is shown when either the unchecked friend count or the unchecked
			// approval count is positive.
			if(LocalSaveData.Instance.no_checked_friend_num_ > 0 || LocalSaveData.Instance.no_checked_approval_friend_num > 0)
				friendButtonNewMark_.SetActive(true);
			else
				friendButtonNewMark_.SetActive(false);
		}

		// スクロール用矢印をアクティベートしたらColliderを有効化してボタンの状態をリセットしておく
		if(objButtonEventArrow_.activeSelf)
		{
			foreach(var col in objButtonEventArrow_.GetComponentsInChildren<Collider>()) col.enabled = true;
			foreach(var button in objButtonEventArrow_.GetComponentsInChildren<UIButton>()) button.SetState(UIButtonColor.State.Normal, true);

			if(panelButtonEventArrow_ == null)
			{
				panelButtonEventArrow_ = objButtonEventArrow_.GetComponent<UIPanel>();
			}
			panelButtonEventArrow_.SetDirty();
		}
	}
	/// <summary>
	/// Maps a banner type to the feature that guards it and adds a closed mark when that feature is
	/// closed; types not listed get no mark.
	/// </summary>
	public void CheckClosedMark(int eventType,Transform parentTrans)
	{
		switch((CommonDefine.Home_Banner_Type)eventType)
		{

		// The monster gacha case falls through to the crane gacha case, so both check the same
		// gacha flag.
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Monster:	// モンスターガチャ
			// ガチャ関連の鍵
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Gacha_Crane:
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Gacha))
			{
				ClosedFuncWindow.Instance.CloseMarkEnable(parentTrans);
			}
			break;
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_New_Event:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Day:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Dungeon_Present:
			// クエスト関連
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Quest))
			{
				ClosedFuncWindow.Instance.CloseMarkEnable(parentTrans);
			}
			break;
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Unit_Upgrade:
			// 隊長進化
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Team_Upgrade))
			{
				ClosedFuncWindow.Instance.CloseMarkEnable(parentTrans);
			}
			break;
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Costdown:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Itemup:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Mine_Limit_Areaup:
			// 基地マイン強化
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Mine))
			{
				ClosedFuncWindow.Instance.CloseMarkEnable(parentTrans);
			}
			break;
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Usedown:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Bell_Usedown:
		case CommonDefine.Home_Banner_Type.Home_Banner_Type_Labo_Scrap_Bell_Usedown:
			// ラボ強化
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Base_Cranelab))
			{
				ClosedFuncWindow.Instance.CloseMarkEnable(parentTrans);
			}
			break;
		
		}
	}
	// 内部パーツの初期化処理
	public IEnumerator InitializeTweenParts()
	{
		// tweenの初期化
		for(int i = 0; i < tweenMainUnitPosition_.Count; i++) {
			tweenMainUnitPosition_[i].enabled = false;
		}

		tweenCraneInfoPosition_.enabled = true;
		
		// 位置の初期化
		for(int i = 0; i < tweenMainUnitPosition_.Count; i++) {
			tweenMainUnitPosition_[i].ResetToBeginning();
		}

		tweenCraneInfoPosition_.ResetToBeginning();
		
		// 再生
		for(int i = 0; i < tweenMainUnitPosition_.Count; i++) {
			tweenMainUnitPosition_[i].PlayForward();
		}

		tweenCraneInfoPosition_.PlayForward();
		
		StartCoroutine(OnClick_Crane_root(0));
		yield break;
	}

	/// <summary>
	/// UICameraのCB書き換え
	/// </summary>
	public void SetUICameraCB()
	{
		// NGUIイベント分岐
		UICamera.onPress = OnPress;
		UICamera.onDrag = OnDrag;

	}

	/// <summary>
	/// ホーム画面の終了時
	/// </summary>
	public override void FinalizeParts()
	{
		if(bannerScrollRoutine_ != null)
			StopCoroutine(bannerScrollRoutine_);
		
		// 表示中のクレーンを破棄
		Destroy(_crane_disp_obj);
		
		for(int i = 0; i < tweenMainUnitPosition_.Count; i++)
		{
			tweenMainUnitPosition_[i].enabled = false;
		}

		tweenCraneInfoPosition_.enabled = false;

		if (_crane_disp_script != null)
		{
			_crane_disp_script.SetSelectedInMenu(false);
			
			StopCoroutine(_crane_disp_script.MenuUpdate());
		}
		
		// UICameraのCBを解除
		UICamera.onPress = null;
		UICamera.onDrag = null;
		
		// バナーの片付け
		objButtonEventScrollView_.SetActive(false);
		// Only the spawned scroll view banners are destroyed; buttons A, B and C are fixed
		// children and stay.
		foreach(var go in eventButtonList_)
		{
			 Destroy(go);
		}
		
		eventButtonList_.Clear();
		eventIndexDic_.Clear();
	}
	
	/// <summary>
	/// Clears the crane press flag so the hold timer cannot fire during the switch. It then snaps
	/// the crane and its info to fixed start positions, waits for InitCrane to finish loading,
	/// plays both "in" groups and polls every frame until neither is playing.
	/// </summary>
	IEnumerator OnClick_Crane_root(int index_move)
	{
		isPressCrane_ = false;
		in_crane_tweens_ =true;

		Sound.Instance.playSe( eSe.b_se35, false, 1.0f );
		_crane_root.localPosition = new Vector3(-812.0f,-10.0f,0.0f);
		_crane_info_root.localPosition = new Vector3(-450.0f,105.0f,0.0f);

		yield return StartCoroutine(InitCrane(index_move));
		NGUITweenUtility.Play(_crane_ui_tweens, "in");
		NGUITweenUtility.Play(_crane_tweens, "in");
		// in_crane_tweens_ is released only after both tween groups finish, so crane swipes stay
		// blocked for the whole animation.
		while(NGUITweenUtility.IsPlaying(_crane_tweens, "in") || NGUITweenUtility.IsPlaying(_crane_ui_tweens, "in"))
		{
			yield return 0;
		}
		in_crane_tweens_ = false;
	}
	
	void OnClick_Button_Quest()
	{
		Debug.Log("ホームのクエストボタン押された");
		if(buttonCB_Quest != null)
		{
			buttonCB_Quest();
		}
	}

	/// <summary>
	/// When the feature is closed, a sound plays and the closed-feature window opens instead of the
	/// callback; message uses the same pattern.
	/// </summary>
	void OnClick_Button_mission()
	{
		Debug.Log("ミッション一覧ボタンおされた");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Mission))
		{
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f );
			ClosedFuncWindow.Instance.openAndCloseWait();
			
		}
		else{
			if(buttonCB_Mission != null)
			{
				buttonCB_Mission();
			}
		}
	}
	void OnClick_Button_menu()
	{
		Debug.Log("メニュー一覧(ヘルプ一覧?)ボタン押された");
		if(buttonCB_Menu != null)
		{
			buttonCB_Menu();
		}
	}
	void OnClick_Button_message()
	{
		Debug.Log("メール一覧ボタン押された");
		if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Mail))
		{
			Sound.Instance.playSe( eSe.c_se2, false, 1.0f );
			ClosedFuncWindow.Instance.openAndCloseWait();
			
		}
		else{
			if(buttonCB_Message != null)
			{
				buttonCB_Message();
			}
		}
	}
	void OnClick_Button_info()
	{
		Debug.Log("お知らせボタン押された");
		
		if(buttonCB_Info != null)
		{
			buttonCB_Info();
		}
	}
	
	// イベントボタン
	void OnButtonEvent(GameObject arg)
	{
		if(buttonCB_Event == null) return;
		if(eventIndexDic_.ContainsKey(arg.GetInstanceID()) == false) return;

		buttonCB_Event(eventIndexDic_[arg.GetInstanceID()]);
	}
	
	void OnClick_Button_Col()
	{
		if(buttonCB_RankingButton != null)
		{
			buttonCB_RankingButton();
		}
	}

	void OnClick_Button_Friend()
	{
		if (buttonCB_FriendButton != null)
		{
			buttonCB_FriendButton();
		}
	}
	
	/// <summary>
	/// Each setter replaces the previously stored callback; passing null disables that button's
	/// action.
	/// </summary>
	public void SetButtonCB_QuestChoice(ButtonCB method)
	{
		buttonCB_Quest = method;
	}

	public void SetButtonCB_MissionChoice(ButtonCB method)
	{
		buttonCB_Mission = method;
	}
	public void SetButtonCB_MessageChoice(ButtonCB method)
	{
		buttonCB_Message = method;
	}
	public void SetButtonCB_MenuChoice(ButtonCB method)
	{
		buttonCB_Menu = method;
	}
	public void SetButtonCB_InfoChoice(ButtonCB method)
	{
		buttonCB_Info = method;
	}
	public void SetButtonCB_EventBanner(Action<int> method)
	{
		buttonCB_Event = method;
	}

	public void SetButtonCB_RankingButton(Action method)
	{
		buttonCB_RankingButton = method;
	}


	public void SetButtonCB_FriendButton(Action method)
	{
		buttonCB_FriendButton = method;
	}

	/// <summary>
	/// Loads the unit image and sizes the widget to it. The id is padded to five digits, so unit
	/// 123 loads "m00123".
	/// </summary>
	IEnumerator SetChangeMainUnitTexture(int unit_m_id)
	{
		if(textureMainUnit_ == null) yield break;

		yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + 
					unit_m_id.ToString("00000"),
					(Texture2D tex) =>{ textureMainUnit_.mainTexture = tex; });
		textureMainUnit_.MakePixelPerfect();
		
		// 高レアならエフェクト追加
		if( UnitDetailEffect.AttachUnitDetailEffect( effectRootUnit, unit_m_id, true) )
		{
			split_eff_widget_.alpha = 0.4f;
		}
		else
		{
			split_eff_widget_.alpha = 1.0f;
		}

		yield break;
	}

	/// <summary>
	/// Finds the first non-null unit with this master id, falling back to index 0 when none
	/// matches. It then fills in the name, race, element sprite and slayer icons from the master
	/// data.
	/// </summary>
	void SetChangeUnitInfo(int unit_m_id)
	{
		if(userCurrentUnits_ == null) return;
		
		// ユニットのインデックスをとる
		int unitIdx = 0;
		for (int i = 0; i < userCurrentUnits_.Length; ++i)
		{
			if(userCurrentUnits_[i] == null) continue;
			
			if(userCurrentUnits_[i].m_unit_id == unit_m_id)
			{
				unitIdx = i;
				break;
			}
		}


		Param_m_unit unit = MasterData.getUnitData(userCurrentUnits_[unitIdx].m_unit_id);
		
		// 名前
		labelUnitInfoName_.text = unit.name;
		// 状態
		labelUnitInfoState_.text = "種族：" + unit.RaceString();
		
		// 属性
		switch ((CommonDefine.Element)unit.attribute)
		{
			case CommonDefine.Element.Element_Fire:		// 火属性
				spriteUnitInfoElement_.spriteName = "icon_element_l_fire";
				break;
			case CommonDefine.Element.Element_Wood:
				spriteUnitInfoElement_.spriteName = "icon_element_l_wood";
				break;
			case CommonDefine.Element.Element_Water:
				spriteUnitInfoElement_.spriteName = "icon_element_l_water";
				break;
			case CommonDefine.Element.Element_Light:
				spriteUnitInfoElement_.spriteName = "icon_element_l_light";
				break;
			case CommonDefine.Element.Element_Darkness:
				spriteUnitInfoElement_.spriteName = "icon_element_l_dark";
				break;
		}
		
		// Attribute values outside the five handled cases keep the previous sprite name.
		spriteUnitInfoElement_.MakePixelPerfect();
		var unit_slayer = MasterData.getUnitSlayerData(unit_m_id);
		if( unit_slayer.Count > 0 )
		{
			_unit_slayer_icon.SetActive(true);
			
			var slayer_sync = _unit_slayer_icon.GetComponent<NGUISpriteSyncChanger>();
			if( slayer_sync == null )
			{
				slayer_sync = _unit_slayer_icon.AddComponent<NGUISpriteSyncChanger>();
			}
			
			slayer_sync.initialize(GetServer_UserUnitMng.getSlayerIconName(unit_slayer[0].slayer_type, false), 0.2f);

			for( int i = 1; i < unit_slayer.Count; i++ )
			{
				slayer_sync.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(unit_slayer[i].slayer_type, false));
			}
		}
		else
		{
			_unit_slayer_icon.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns quietly when the unit rarity part is not built or the master entry is missing.
	/// </summary>
	void SetChangeUnitRirity(Param.UserUnit unit)
	{
		if (rarityPartsMonster_ == null) return;

		Param_m_unit mUnit = MasterData.getUnitData(unit.m_unit_id);
		if (mUnit == null) return;

		rarityPartsMonster_.setRarity(mUnit.rarity, unit.create_reason_type);
	}

	/// <summary>
	/// Restarts both unit tweens from the beginning, then waits in TweenMainWaitRoutine to release
	/// the swipe lock.
	/// </summary>
	private void StartTweenMainUnit()
	{
		Sound.Instance.playSe( eSe.b_se35, false, 1.0f );

		for(int i = 0; i < tweenMainUnitPosition_.Count; i++)
		{
			tweenMainUnitPosition_[i].enabled = true;
			
			tweenMainUnitPosition_[i].ResetToBeginning();
			tweenMainUnitPosition_[i].PlayForward();
		}
		
		// 待つ
		StartCoroutine( TweenMainWaitRoutine() );
	}

	/// <summary>
	/// Polls once per frame until no unit tween is playing, then clears isMainImageTween_ so OnDrag
	/// accepts unit swipes again.
	/// </summary>
	IEnumerator TweenMainWaitRoutine()
	{
		while(NGUITweenUtility.IsPlaying(tweenMainUnitPosition_.ToArray(), string.Empty) == true)
		{
			yield return null;
		}
		
		isMainImageTween_ = false;

		yield break;
	}
	
	
	/// <summary>
	/// A null argument is ignored, so these hold setters cannot clear a callback that is already
	/// set.
	/// </summary>
	public void SetCB_UnitIconHold(Action<Param.UserUnit> cb){
		if(cb != null) iconHoldCB_ = cb;
	}

	public void SetCB_CraneHold(Action<Param.UserCrane> cb)
	{
		if (cb != null) craneHoldCB_ = cb;
	}

	/// <summary>
	/// Advances the banners the same way as the five-second auto-scroll; the left handler passes
	/// true and moves the other way.
	/// </summary>
	void OnClick_Team_right_Button()
	{
		Sound.Instance.playSe( eSe.c_se1, false, 1.0f );
		
		bannerScrollRoutine_ = SetMoveScrollBanner(false, 0.333f);
		StartCoroutine( bannerScrollRoutine_ );
	}

	void OnClick_Team_left_Button()
	{
		Sound.Instance.playSe( eSe.c_se1, false, 1.0f );

		bannerScrollRoutine_ = SetMoveScrollBanner(true, 0.333f);
		StartCoroutine( bannerScrollRoutine_ );
	}

	/// <summary>
	/// Moves the scroll view one grid cell, easing toward the target, and blocks banner and arrow
	/// taps until it arrives. If the coroutine is stopped early those colliders stay off, which
	/// OnEnable and InitializeParts undo.
	/// </summary>
	IEnumerator SetMoveScrollBanner(bool isMoveLeft, float scrollSpeed)
	{
		eventScrollView_   = objButtonEventScrollView_.GetComponent<UIScrollView>();
		UIGrid bannerGrid = objButtonEventScrollView_.GetComponentInChildren<UIGrid>();
		UIPanel uiscrollPanel = eventScrollView_.panel;
		UICenterOnChild centerOnChild_ = bannerGrid.GetComponent<UICenterOnChild>();
		
		float moveType = (isMoveLeft == true) ? -1.0f : 1.0f;
		Vector3 movingPos = eventScrollView_.transform.localPosition;
		// The target is current x minus cellWidth times moveType, so isMoveLeft true gives
		// +cellWidth and false gives -cellWidth. Example: cellWidth 400 at x 0 moving right gives
		// a target of -400.
		Vector3 targetPos = new Vector3(movingPos.x + (-bannerGrid.cellWidth * moveType), movingPos.y, movingPos.z);

		// 動いている間は各種ボタンを封じる
		foreach(var col in objButtonEventScrollView_.GetComponentsInChildren<Collider>()) {
			col.enabled = false;
		}
		foreach(var col in objButtonEventArrow_.GetComponentsInChildren<Collider>()) {
			col.enabled = false;
		}
		
		while(true)
		{
			// 目標位置へ毎フレーム一定割合ずつ近づける
			Vector3 diffPos = targetPos - movingPos;
			diffPos = diffPos * scrollSpeed;
			movingPos = movingPos + diffPos;
			eventScrollView_.transform.localPosition = movingPos;
			uiscrollPanel.clipOffset = new Vector2(movingPos.x * -1.0f, 0.0f);
			
			if(targetPos.x + 0.1f > movingPos.x && movingPos.x > targetPos.x - 0.1f)
			{
				eventScrollView_.transform.localPosition = targetPos;
				uiscrollPanel.clipOffset = new Vector2(targetPos.x * -1.0f, 0.0f);
				break;
			}

			// Refreshing the timer while moving keeps Update from starting another automatic
			// scroll on top of this one.
			eventScrollTime_ = Time.time;
			yield return null;
		}
		
		// Recenters on the nearest child after the snap, before the colliders come back.
		centerOnChild_.Recenter();

		// スクロール終了したので各ボタンを復帰させる
		foreach(var col in objButtonEventScrollView_.GetComponentsInChildren<Collider>()) {
			col.enabled = true;
		}
		foreach(var col in objButtonEventArrow_.GetComponentsInChildren<Collider>())
		{
			col.enabled = true;
		}
	}

	/// <summary>
	/// Reports stopped when the stop overlay is missing; otherwise it reports the overlay's active
	/// state set in InitializeParts.
	/// </summary>
	public bool GetIsRankingStoped()
	{
		if(rankingStopObj_ == null) return true;
		else return rankingStopObj_.activeSelf;
	}

	/// <summary>
	/// ノアオファーボタンコールバック
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void SetCB_NoahOfferButton(Action cb) {
		noahOfferButtonCB_ = cb;
	}

	/// <summary>
	/// ノアオファーボタンが押された
	/// </summary>
	void OnClick_Button_NoahPass() {
		if (noahOfferButtonCB_ != null) {
			noahOfferButtonCB_();
		}
	}

	/// <summary>
	/// ノアボタンの表示制御
	/// </summary>
	/// <param name="draw">If set to <c>true</c> draw.</param>
	public void SetNoahOfferButtonEnable(bool draw) {
		if (transNoahOfferButton_ != null) {
			transNoahOfferButton_.gameObject.SetActive(draw);
		}
	}
}
