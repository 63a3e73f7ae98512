/*
 * Shows a detail screen for one owned monster. Initialize finds and caches the widgets once,
 * InitializeParts fills them from the user unit and master data, and the two MonsterDetailRoutine
 * variants wrap that in open, fade, wait-for-back, save-lock and close steps. The label texts read
 * at init act as templates whose control codes are replaced on every display. While the screen is
 * open, CoroutineUpdate cycles the attack label, Update shows or hides the scroll arrows, and the
 * lock button flips the unit's lock flag locally; UpdateUnitLock later sends that flag to the
 * server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

public class MenuParts_MonsterDetail : MenuPartsBase {

	/// <summary>
	/// The unit currently displayed, set by InitializeParts; the lock toggle and UpdateUnitLock
	/// change and read its is_lock.
	/// </summary>
	public Param.UserUnit unit_ {
		get;
		private set;
	}
	private Transform transform_     = null;

	private GameObject	objUnitIconRoot_   = null;	//	アイコン表示
	private GameObject	objGaugeRoot_      = null;	//	アタックゲージ
	private GameObject	objLockIconRoot_   = null;	//	ロックオンオフアイコン

	private GameObject	objRarityResource_ = null;	//	Rarity表示
	private UITexture	texMonsterImage_ = null;	//	テクスチャ読み込む
	
	private GameObject  effectRootUnit = null; // モンスター詳細のエフェクト用オブジェクト

	// エレチェン表示
	private UISprite spriteElementIcon_;
	
	private UISprite spriteLockIcon_;		//	ロックオンオフ
	private UIButton buttonLockIcon_;
	
	private UILabel  labelMonsterNumber_;	//	モンスター番号
	private UILabel  labelMonsterName_;		//	モンスター名
	private UILabel  labelMonsterType_;		//	モンスタ属性
	private UILabel  labelStatusLevel_;		//	ステータス　レベル
	private UILabel  labelStatusWeight_;	//	ステータス　重量
	private UILabel  labelStatusAttack_;	//	ステータス　攻撃力
	private UILabel  labelLSkillName_;		//	L.リーダースキル名	
	private UILabel  labelLSkillDetail_;	//	リーダースキル説明文
	private UILabel  labelSkillName_;		//	特技
	private UILabel  labelSkillDetail_;		//	特技　説明文
	private UILabel  labelSkillTurn_;		//	特技のターン表記

	/// <summary>
	/// Starts with the one icon found in the scene; InitializeParts clones that first entry when a
	/// unit has more slayer entries than there are icons, so the list only grows.
	/// </summary>
	private List<SlayerIcon> _slayer_icon_list { get; set; } // スレイヤー系アイコン		
	private class SlayerIcon
	{
		public GameObject	obj;
		public Transform	trans;
		public UILabel		label_type;
		public UILabel		label_rate;
		public UILabel		label_x;
		public UISprite		sprite;
		/// <summary>
		/// Caches the three labels and the sprite of one icon; the child names must exist under
		/// trans or the lookups throw.
		/// </summary>
		public SlayerIcon(GameObject obj, Transform trans)
		{
			this.obj		= obj;
			this.trans		= trans;
			label_type		= trans.FindChild("Label_effects").GetComponent<UILabel>();
			label_rate		= trans.FindChild("Label_Num").GetComponent<UILabel>();
			label_x			= trans.FindChild("Label_x").GetComponent<UILabel>();
			sprite			= trans.GetComponentInChildren<UISprite>();
		}
	}

	private MenuParts_IconUnit menuParts_IconUnit_ = null;	//	ユニットアイコン表示に使う
	private MenuParts_CommonWindowSmall menuParts_CommonWindowS_ = null;	//	共通小ウィンドウ表示に使う
	private MenuParts_Rarity raritySet_ = null;	//	Rarityレアを表示

	/// <summary>
	/// Reflection-based back callback, invoked together with buttonCB_Back when the back button
	/// fires; both are cleared by FinalizeParts.
	/// </summary>
	private MethodInfo execMethod_;
	private MonoBehaviour targetMono_;

	private MenuManager menuManager_;

	public delegate void ButtonCB();
	private ButtonCB buttonCB_Back;

	/// <summary>
	/// Seconds each attack variant stays on screen in CoroutineUpdate.
	/// </summary>
	private const float INTERVAL_POWER_TIME = 2.0f;
		
	/// <summary>
	/// Template texts captured from the labels in InitializeLabel before any substitution, so each
	/// display starts again from the control codes.
	/// </summary>
	private string messegeSource_Weight_	 = string.Empty;
	private string messageSource_SkillTurn_  = string.Empty;
	private string messageSource_UnitNo_	 = string.Empty;
	private string messageSource_Level_		 = string.Empty;
	private string messageSource_Type_		 = string.Empty;
	private string messageSource_Attack_	 = string.Empty;

	/// <summary>
	/// Index 0 is the unit icon prefab and index 2 the small common window prefab used by
	/// Initialize.
	/// </summary>
	private string[] usePartsChildName_ = new string[]{
		"Prefabs/GUI/Menu/hang_item_01",		//	IconUnitの読み込み
		"Prefabs/GUI/Menu/Rarity_Set",			//	rariyのプレハブ
		"Prefabs/GUI/Menu/Panel_common_window_S",
	};
	
	/// <summary>
	/// Lock state when the screen was opened; UpdateUnitLock only contacts the server when the
	/// current state differs from it, and restores it on a failed request.
	/// </summary>
	private int unitBeforeIsLock_ = 0;
	/// <summary>
	/// Set by LockIconClickMessageWindowWait when the popup is tapped, which ends the wait in
	/// LockButton early.
	/// </summary>
	private bool isMessageWindowPress_ = false;
	/// <summary>
	/// True while LockButton runs; OnClick ignores background taps during that time so the screen
	/// cannot close mid-popup.
	/// </summary>
	private bool isStartCoroutine_ = false;

	/// <summary>
	/// Anchor objects of top_UI and bottom_UI cached in Initialize, so the NoMenuPart routine can
	/// shift their absolute offsets.
	/// </summary>
	private UIRect.AnchorPoint TopUI_anchorTop_ = null;
	private UIRect.AnchorPoint TopUI_anchorBottom_ = null;
	private UIRect.AnchorPoint BottomUI_anchorTop_ = null;
	private UIRect.AnchorPoint BottomUI_anchorBottom_ = null;
	/// <summary>
	/// Created or fetched only when the screen is used outside the menu; FinalizeParts destroys its
	/// atlas.
	/// </summary>
	private UnitAtlasManager unitAtlasMng_NoMenuPart_ = null;	//	メニュー外での使用時に使う

	//-------------------------------------------------------
	// スレイヤー
	private List<Param_m_unit_slayer> mUnitSlayer_			{ get; set; } // 対応スレイヤー情報

	// 詳細スクロールビュー系
	private UIScrollView	detail_data_scrollview_		= null; // スクロールビュー
	private Transform		detail_data_scrollview_trans_ = null; // スクロールビュートランスフォーム
	private UIGrid			detail_data_grid_			= null; // スクロールビューのグリッド
	private UISprite		detail_data_arrow_next_sprite_ = null; // スクロールビュー進むボタン用スプライト
	private UISprite		detail_data_arrow_prev_sprite_ = null; // スクロールビュー戻るボタン用スプライト
	private TweenPosition	detail_data_arrow_next_tween_ = null; // スクロールビュー進むボタン用Tween
	private TweenPosition	detail_data_arrow_prev_tween_ = null; // スクロールビュー戻るボタン用Tween
	
	// サイズ表示
	private UISprite		unit_size_sprite_ = null;

	// 最大追加値
	private const int		RESTOVERATTACK_LABEL_COUNT = 6;
	/// <summary>
	/// Slot 0 holds a header and slots 1 to 5 hold one line per rarity that can add attack.
	/// </summary>
	private UILabel[]		rest_over_attack_label_ = new UILabel[RESTOVERATTACK_LABEL_COUNT];

	// 最大Attack
	private int				_max_over_attack_max = 0;
	//-------------------------------------------------------



	public bool isLockChange_ {
		get;
		private set;
	}
	
	/// <summary>
	/// Runs once per object thanks to the isInit_ guard. With isMenuPart the small window is taken
	/// from the MenuManager; otherwise a copy of the window prefab is created and parented here.
	/// </summary>
	public void Initialize( bool isMenuPart = true ){
		
		if( isInit_ ) {
			return;
		}
		transform_ = transform;	
	
		{
			// The rarity display prefab is created fresh and placed under the title's Rarity_Grid
			// before its own Initialize runs.
			GameObject goRarity = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/GUI/Menu/Rarity_Set_Detail")) as GameObject;
			Utility.setParent( goRarity,  transform_.FindChild("top_UI/title/Rarity_Grid"), true );
			raritySet_ = goRarity.AddComponent<MenuParts_Rarity>();
			raritySet_.Initialize();
		}


		//	アイコンパーツ読み込み
		GameObject objPrefabIconRoot = (GameObject)UnityEngine.Resources.Load(usePartsChildName_[0]);
		objUnitIconRoot_ = (GameObject)Instantiate( objPrefabIconRoot );
		Utility.setParent( objUnitIconRoot_, transform_.FindChild("bottom_UI/unit_root"), true );
		
		//	ゲージの載ってるオブジェクト
		objGaugeRoot_    = transform_.FindChild("bottom_UI/status/Attack_Gauge").gameObject;

		//	ロックアイコン生成元			
		objLockIconRoot_ = transform_.FindChild("top_UI/Lock_Button").gameObject;

		// スレイヤー系アイコンの表示
		Transform trans_slayer_family = transform_.FindChild("bottom_UI/Slayer");
		_slayer_icon_list = new List<SlayerIcon>();
		// The icon placed in the scene becomes entry 0, the template for any cloned icons.
		_slayer_icon_list.Add( new SlayerIcon(trans_slayer_family.gameObject, trans_slayer_family) );

		unit_size_sprite_ = transform_.FindChild("bottom_UI/unit_size").GetComponent<UISprite>();
		detail_data_scrollview_trans_	= transform_.FindChild("bottom_UI/ScrollView");
		detail_data_scrollview_  = detail_data_scrollview_trans_.GetComponent<UIScrollView>();
		detail_data_grid_		 = transform_.FindChild("bottom_UI/ScrollView/Draggable").GetComponent<UIGrid>();
		Transform trans_arrow_button		= transform_.FindChild("bottom_UI/Front/Button");
		GameObject obj_arrow_button			= trans_arrow_button.gameObject;
		// The arrow button is wired for press, release and click so the OnPress_, OnRelease_ and
		// OnClick_ arrow handlers below receive its events.
		Utility.setupButton( obj_arrow_button, true, eButtonTrigger.Press,   this );
		Utility.setupButton( obj_arrow_button, true, eButtonTrigger.Release, this );
		Utility.setupButton( obj_arrow_button, true, eButtonTrigger.Click,   this );
		
		// Arrow系
		Transform trans_arrow_next	= trans_arrow_button.FindChild("Arrow_Next");
		detail_data_arrow_next_sprite_	= trans_arrow_next.GetComponent<UISprite>();
		detail_data_arrow_next_tween_	= trans_arrow_next.GetComponent<TweenPosition>();
		Transform trans_arrow_prev	= trans_arrow_button.FindChild("Arrow_Prev");
		detail_data_arrow_prev_sprite_	= trans_arrow_prev.GetComponent<UISprite>();
		detail_data_arrow_prev_tween_	= trans_arrow_prev.GetComponent<TweenPosition>();

		// InitializeLabel must run before InitializeImage, which reads objLockIconRoot_ set above.
		InitializeLabel();
		InitializeImage();

		buttonLockIcon_ = objLockIconRoot_.GetComponent<UIButton>();
		Utility.setupButton( objLockIconRoot_, true , eButtonTrigger.Click, this );
		
		//	objUnitIconRootに生えてるコンポーネントを接ぎ木してからInit
		menuParts_IconUnit_ = objUnitIconRoot_.AddComponent<MenuParts_IconUnit>();
		menuParts_IconUnit_.InitializeParts(null);

		if(isMenuPart) {
			menuManager_ = GameObject.Find("MenuManager").GetComponent<MenuManager>();
			menuParts_CommonWindowS_ = menuManager_.GetMenuPartsComponent<MenuParts_CommonWindowSmall>(usePartsChildName_[2]);
		}
		else {
			GameObject obj = (GameObject)Instantiate( Resources.Load( usePartsChildName_[2] ) ) as GameObject;
			menuParts_CommonWindowS_ = obj.GetComponent<MenuParts_CommonWindowSmall>();
			if( menuParts_CommonWindowS_ == null ) {
				menuParts_CommonWindowS_ = obj.AddComponent<MenuParts_CommonWindowSmall>();
			}
			Utility.setParent( obj, transform_, true );
		}
		
		UIWidget widget = transform_.FindChild("top_UI").GetComponent<UIWidget>();
		if( widget != null ) {
			TopUI_anchorTop_ = widget.topAnchor;
			TopUI_anchorBottom_ = widget.bottomAnchor;
		}
		UIWidget bottom_widget = transform_.FindChild("bottom_UI").GetComponent<UIWidget>();
		// Caches the bottom widget's anchors for SetBottomUIAnchorOffset.
		if( widget != null ) {
			BottomUI_anchorTop_ = bottom_widget.topAnchor;
			BottomUI_anchorBottom_ = bottom_widget.bottomAnchor;
		}


		// Set last, so Update only starts touching the arrow sprites after every lookup above has
		// finished.
		isInit_ = true;
	}
	
	//	LabelまわりのInit
	private void InitializeLabel(){
		
		// 表示するもろもろのユニット情報
		labelMonsterNumber_  = transform_.FindChild("top_UI/title/Number_Label").GetComponent<UILabel>();
		labelMonsterName_    = transform_.FindChild("top_UI/title/MonsterName_Label").GetComponent<UILabel>();
		labelMonsterType_    = transform_.FindChild("top_UI/type/Type_Label").GetComponent<UILabel>();
		labelStatusLevel_    = transform_.FindChild("bottom_UI/status/LV_Label").GetComponent<UILabel>();
		labelStatusWeight_   = transform_.FindChild("bottom_UI/status/Weight_Label").GetComponent<UILabel>();
		labelStatusAttack_   = transform_.FindChild("bottom_UI/status/Attack_Label").GetComponent<UILabel>();
		labelLSkillName_     = transform_.FindChild("bottom_UI/ScrollView/Draggable/skills/Skill_detail/L_skill/L_skill_name_Label").GetComponent<UILabel>();
		labelLSkillDetail_   = transform_.FindChild("bottom_UI/ScrollView/Draggable/skills/Skill_detail/L_skill/L_skill_Detail_Label").GetComponent<UILabel>();
		labelSkillName_      = transform_.FindChild("bottom_UI/ScrollView/Draggable/skills/Skill_detail/skill/skill_name_Label").GetComponent<UILabel>();
		labelSkillDetail_    = transform_.FindChild("bottom_UI/ScrollView/Draggable/skills/Skill_detail/skill/skill_Detail_Label").GetComponent<UILabel>();
		labelSkillTurn_      = transform_.FindChild("bottom_UI/ScrollView/Draggable/skills/Skill_detail/skill/skill_turn_Label").GetComponent<UILabel>();

		// 追加攻撃力系
		Transform rest_count_trans = transform_.FindChild("bottom_UI/ScrollView/Draggable/Limit/count_transform/Count_all");
		for(int i = 0; i < rest_over_attack_label_.Length; i++) {
			// Builds names Count01_Label to Count06_Label from the two-digit format, e.g. i = 0
			// gives "Count01_Label".
			rest_over_attack_label_[i] = rest_count_trans.FindChild("Count" + (i + 1).ToString("00") + "_Label").GetComponent<UILabel>();
		}

		//	初期入力文字を保持
		messegeSource_Weight_	 = labelStatusWeight_.text;
		messageSource_Level_	 = labelStatusLevel_.text;
		messageSource_UnitNo_	 = labelMonsterNumber_.text;
		messageSource_SkillTurn_ = labelSkillTurn_.text;
		messageSource_Type_		 = labelMonsterType_.text;
		messageSource_Attack_	 = labelStatusAttack_.text;
		
	}
	//	画像関連Init
	private void InitializeImage(){
		
		// モンスター画像
		texMonsterImage_ = transform_.FindChild("Monster_pos/Image").GetComponent<UITexture>();
		
		effectRootUnit = transform_.FindChild("Monster_pos/AllRare_pos").gameObject;

		// エレチェン表示
		spriteElementIcon_ = transform_.FindChild("bottom_UI/status/element_icon").GetComponent<UISprite>();
		
		// ロックオンオフ
		spriteLockIcon_    = objLockIconRoot_.transform.FindChild("Background").GetComponent<UISprite>();
	}
	
	/// <summary>
	/// Fills the screen for one unit. unit may be null, in which case it is taken from
	/// args["user_unit"]; if still null the coroutine ends before hooking clicks. FinalizeParts
	/// runs first so callbacks and atlases from a previous display are dropped before new ones are
	/// set.
	/// </summary>
	public IEnumerator InitializeParts( Hashtable args, Param.UserUnit unit, bool isResult = false, bool isMenuPart = true ) {
		
		Initialize( isMenuPart );
		FinalizeParts ();

		StartCoroutine( menuParts_CommonWindowS_.InitializeParts( args ) );

		//---------------------------
		//	モンスター情報切り出し
		TextMessage tmg = TextMessage.Instance;
		
		if( unit == null ){
			// Throws if args is null while unit is also null.
			unit = (Param.UserUnit)args["user_unit"];
			Debug.Log(unit);
		}
		
		if( unit == null ){
			yield break;
		}
		UICamera.onClick = OnClick;

		unit_							= unit;
		unitBeforeIsLock_				= unit.is_lock;
		// Records the unit id locally as checked, except for result screens and ids of zero or
		// below.
		if( unit_.id > 0 && isResult == false ) {
			LocalSaveData.Instance.updateCheckedUnitIdAdd( unit_.id );
		}
		isLockChange_ = false;
		
		
		Param_m_unit m_unit				= MasterData.getUnitData(unit.m_unit_id);					//	ローカル読み込み

		//	画像
		texMonsterImage_.mainTexture = null;

		// Clearing the texture and unloading unused assets first lets the previous monster image
		// be freed before the next one loads.
		yield return Resources.UnloadUnusedAssets();

		// The path uses the master id padded to five digits, e.g. id 123 gives ".../m00123".
		yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + unit.m_unit_id.ToString("00000"), (tex) => texMonsterImage_.mainTexture = tex );

		texMonsterImage_.MakePixelPerfect();
		
		UnitDetailEffect.AttachUnitDetailEffect( effectRootUnit, unit.m_unit_id );

		// エレチェン表示
		MenuPartsUtility.SetUnitElementIcon( unit.m_unit_id, spriteElementIcon_ );
		
		//	アイコン生成
		if (!isMenuPart) {
			// Outside the menu no shared atlas manager exists, so one is fetched or added on this
			// object and handed to the icon before SetUnitIcon.
			if (unitAtlasMng_NoMenuPart_ == null) {
				unitAtlasMng_NoMenuPart_ = GetComponent<UnitAtlasManager>();
				if (unitAtlasMng_NoMenuPart_ == null) {
					unitAtlasMng_NoMenuPart_ = gameObject.AddComponent<UnitAtlasManager>();
				}
			}
			//	事前にアイコンAtlasの取得とロックアイコンの読込
			yield return StartCoroutine( unitAtlasMng_NoMenuPart_.LoadAtlas("_Outside/AssetBundle/Atras/Monster_mini_", 1, true, 2) );
			menuParts_IconUnit_.SetUnitAtlasManager(unitAtlasMng_NoMenuPart_);
		}

		menuParts_IconUnit_.SetUnitIcon(unit.m_unit_id, false);

		yield return StartCoroutine( menuParts_IconUnit_.LoadCatchPoint() );

		menuParts_IconUnit_.SetDrawCatchPoint(true);
		menuParts_IconUnit_.SetDrawBack(false);
		menuParts_IconUnit_.SetDrawLevel(false);

		menuParts_IconUnit_.DisableSlayerIcon();

		//	アタックゲージ表示
		MenuPartsUtility.SetUnitAttackGauge(
			objGaugeRoot_.transform, 
			unit 
		);
		//-------

		//	レアリティ
		raritySet_.setRarity(m_unit.rarity, unit.create_reason_type);
		
		// The lock button is hidden when there are no args or when HideLockIcon is present;
		// otherwise it shows the unit's current state.
		if( args == null || args.ContainsKey("HideLockIcon") ) {
			objLockIconRoot_.SetActive(false);
		}
		else {
			objLockIconRoot_.SetActive(true);
			SetLockIcon( unit_.is_lock );
		}

		// サイズ表示
		if( m_unit.size == 2 ) {
			unit_size_sprite_.spriteName = "Monster_Detail_Size_l";
		}
		else if( m_unit.size == 1 ) {
			unit_size_sprite_.spriteName = "Monster_Detail_Size_m";
		}
		else {
			unit_size_sprite_.spriteName = "Monster_Detail_Size_s";
		}

		// モンスター情報の表示
		labelMonsterNumber_.text	= tmg.castCtrlCode( messageSource_UnitNo_, 1, unit.m_unit_id.ToString("0000") );
		labelStatusLevel_.text		= tmg.castCtrlCode( messageSource_Level_,  1, unit.level.ToString() );
		// Second substitution on the already filled text: code 1 is the current level and code 2
		// the maximum level.
		labelStatusLevel_.text		= tmg.castCtrlCode( labelStatusLevel_.text,  2, GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id).ToString() ); // ステータス　レベル
		labelMonsterName_.text		= m_unit.name;
		labelMonsterType_.text		= tmg.castCtrlCode( messageSource_Type_, 1, m_unit.RaceString() );
		labelStatusWeight_.text		= tmg.castCtrlCode( messegeSource_Weight_, 1, m_unit.weight.ToString() );
		// Code 1 gets base attack plus gauge_lvup and code 2 gets gauge_bonus; CoroutineUpdate
		// rewrites this label in a loop.
		labelStatusAttack_.text		= tmg.castCtrlCode( messageSource_Attack_, 1, (m_unit.base_attack + unit.gauge_lvup ).ToString() );
		labelStatusAttack_.text		= tmg.castCtrlCode( labelStatusAttack_.text, 2, unit.gauge_bonus.ToString() );

		Param_m_unit_skill skill	= MasterData.getUnitSkillData ( m_unit.normal_skill_no );			//	パシパシ引っ張る用
		// 特技の設定
		labelSkillName_.text		= skill.name;											//	特技の名前
		labelSkillDetail_.text		= skill.description;									//　スキルの説明文
		// A skill number of 1 or less hides the turn count label.
		if( m_unit.normal_skill_no > 1) {
			// 特技番号が1より大きい場合はターン数を表示
			labelSkillTurn_.enabled = true;
			labelSkillTurn_.text	= tmg.castCtrlCode( messageSource_SkillTurn_, 1, MasterData.getUnitSkillData ( m_unit.normal_skill_no ).turn.ToString() ) ;
		}
		else {
			labelSkillTurn_.enabled = false;
		}
		
		Param_m_leader_skill skillLeader = MasterData.getLeaderSkillData( m_unit.leader_skill_no );
		labelLSkillDetail_.text			 = skillLeader.description;								
		labelLSkillName_.text			 = skillLeader.name;

		//------------
		isLockChange_ = false;

		// スレイヤー系アイコン情報の表示		
		mUnitSlayer_ = MasterData.getUnitSlayerData(m_unit.id);
		// Walks up to the larger of the two counts. Icons beyond the unit's slayer entries are
		// hidden; missing icons are cloned from entry 0 and stacked 50 units higher per index,
		// e.g. with three entries and one icon, index 1 sits at +50 and index 2 at +100. With no
		// entries, even icon 0 is hidden.
		for( int i=0; i<Mathf.Max(mUnitSlayer_.Count, _slayer_icon_list.Count); ++i ) {
			if( i >= mUnitSlayer_.Count ) {
				_slayer_icon_list[i].obj.SetActive(false);
			}
			else {
				if( i >= _slayer_icon_list.Count) {
					GameObject obj_slayer_icon = (GameObject)GameObject.Instantiate(_slayer_icon_list[0].obj);
					Transform trans_slayer_icon = obj_slayer_icon.transform;
					trans_slayer_icon.parent = _slayer_icon_list[0].trans.parent;
					trans_slayer_icon.localScale = _slayer_icon_list[0].trans.localScale;
					trans_slayer_icon.localPosition = _slayer_icon_list[0].trans.localPosition + new Vector3(0.0f, i * 50.0f, 0.0f);
					_slayer_icon_list.Add( new SlayerIcon(obj_slayer_icon, trans_slayer_icon) );
				}
				_slayer_icon_list[i].obj.SetActive(true);
				// Colors are reset to white because the texts set below carry their own color
				// markup.
				_slayer_icon_list[i].label_type.color = Color.white;
				_slayer_icon_list[i].label_rate.color = Color.white;
				_slayer_icon_list[i].label_x.color = Color.white;
				_slayer_icon_list[i].label_type.text = getSlayerIconStr(mUnitSlayer_[i].slayer_type);
				_slayer_icon_list[i].label_rate.text = getSlayerIconRateStr(mUnitSlayer_[i].slayer_type, mUnitSlayer_[i].slayer_rate);
				_slayer_icon_list[i].label_x.text = GetServer_UserUnitMng.getSlayerStrColor(TextMessage.Instance.getMessage(3159), mUnitSlayer_[i].slayer_type);
				_slayer_icon_list[i].sprite.spriteName = GetServer_UserUnitMng.getSlayerIconName(mUnitSlayer_[i].slayer_type);
			}
		}

		// 最大追加値の表記
		rest_over_attack_label_[0].text = TextMessage.Instance.getMessage(3161);	
		for(int i = 1; i < rest_over_attack_label_.Length; i++) {
			rest_over_attack_label_[i].text = string.Empty;
		}

		// 一度も覚醒したことがないモンスターなら取得できるデフォルト値を代入する
		int max_over_attack = m_unit.over_attack;
		if( max_over_attack <= 0 ) {
			Param_m_unit_rarity m_rarity = MasterData.getUnitRarityData(m_unit.rarity);
			max_over_attack = m_rarity.max_add_attack;
		}

		// Remaining addable attack, e.g. a maximum of 100 with gauge_over 75 leaves 25.
		int rest_over_attack_value = max_over_attack - unit.gauge_over;

		// 星2以下は追加攻撃力なしなので読み込む必要なし
		if( m_unit.rarity > 2 && m_unit.unit_kind == 0 ) {
			int[] overAttackRarityArray = MasterData.getUnitCanAddOverAttackRarityArray(m_unit.id);
			if( ( overAttackRarityArray != null )
			&&	( overAttackRarityArray.Length > 0 ) ) {
				// Label slot i+1 is filled by rarity entry i, below the header in slot 0. Entries
				// beyond the remaining labels are not shown.
				for( int i=0; i<overAttackRarityArray.Length && i+1<rest_over_attack_label_.Length; ++i ) {
					Param_m_unit_rarity m_rarity = MasterData.getUnitRarityData(overAttackRarityArray[i]);
					if( m_rarity == null ) {
						continue;
					}
				
					// 残り回数の表記変更
					int rest_num = rest_over_attack_value / m_rarity.add_attack_value;
					if( rest_over_attack_value % m_rarity.add_attack_value > 0 ) {
						rest_num++;
					}
					string disp_str = TextMessage.Instance.getMessage(3163);
					disp_str = TextMessage.Instance.castCtrlCode( disp_str, 1, overAttackRarityArray[i].ToString() );
					disp_str = TextMessage.Instance.castCtrlCode( disp_str, 2, rest_num.ToString() );
					// Template code 1 is the rarity number and code 2 the rounded-up count.
					rest_over_attack_label_[i+1].text = disp_str;
				}
			}
		}

		// 最大Attackの算出
		max_over_attack = m_unit.over_attack + m_unit.bonus_attack;
		if( max_over_attack <= 0 ) {
			Param_m_unit_rarity m_rarity = MasterData.getUnitRarityData(m_unit.rarity);
			max_over_attack = m_rarity.max_add_attack + m_rarity.add_attack;
		}
		_max_over_attack_max = max_over_attack + m_unit.lvup_attack + m_unit.base_attack;

		// スクロールを戻す
		detail_data_scrollview_.SetDragAmount(0f, 0f, false);

		// 元に戻るボタン
		Utility.setupButton( transform_.FindChild("top_UI/title/BackButton" ).gameObject, true, eButtonTrigger.Click, this );

		//　攻撃力の各表記を2秒ごとに切り替えて見せる処理
		if( this.gameObject.activeSelf ) {
			// Started by name so the StopCoroutine("CoroutineUpdate") calls elsewhere can stop it;
			// Unity does not start coroutines on an inactive object, hence the check.
			StartCoroutine( "CoroutineUpdate", unit );
		}

		isBackButtonPressed	= false;
		isBackKeyPressed	= false;

		// フェード
		if ( args != null && args.ContainsKey("Fade") ) {
			// Looks three parents up for MenuFadeMng, so this object must sit at that depth; the
			// mask is faded in white and then reset to black.
			var menuFadeMng = transform_.parent.parent.parent.Find("MenuFadeMng").GetComponent<FadeMng>();
			Fade_AllMask fade = menuFadeMng.getFade(FadeMng.eType.AllMask) as Fade_AllMask;
			fade.setColor(Color.white);
			menuFadeMng.setActive( FadeMng.eType.AllMask, true );
			yield return StartCoroutine( menuFadeMng.startFadeIn( FadeMng.eType.AllMask ) );
			menuFadeMng.setActive( FadeMng.eType.AllMask, false );
			fade.setColor(Color.black);
			StopCoroutine( "CoroutineUpdate" );
		}
	}

	/// <summary>
	/// Reached through OnClick on a background tap. Plays the sound, marks the back key, stops the
	/// attack cycle, then calls the delegate callback and the reflection callback, whichever are
	/// set.
	/// </summary>
	private void OnClick_BackButton() {
        Sound.Instance.playSe(eSe.c_se2);

		isBackKeyPressed = true;

		StopCoroutine( "CoroutineUpdate" );
		if ( buttonCB_Back != null ) {
			buttonCB_Back();
		}
		
		if ( execMethod_ != null && targetMono_ != null ) {
			execMethod_.Invoke( targetMono_, null );
		}
	}

	/// <summary>
	/// The reflection target is invoked with no arguments, so mi must name a parameterless method
	/// of mono.
	/// </summary>
	public void SetButtonCB_BackButton( MethodInfo mi, MonoBehaviour mono ) {
		execMethod_ = mi;
		targetMono_ = mono;
	}

	public void SetButtonCB_BackButton( ButtonCB method ) {
		buttonCB_Back = method;
	}

	//	攻撃力のステータス表記を一定間隔で切り替える
	public IEnumerator CoroutineUpdate( Param.UserUnit unit ) {

		//	パシパシ引っ張る用
		Param_m_unit mUnit = MasterData.getUnitData( unit.m_unit_id );
		int unitAddAttack = GetServer_UserUnitMng.GetUnitAddAttack(unit.m_unit_id);
		int maxLevel = GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id);
		int maxAttack;
		// Units whose max level is 1 show base attack alone as the maximum; otherwise lvup_attack,
		// the extra add attack and gauge_over are added.
		if(maxLevel > 1)
			maxAttack = mUnit.base_attack + mUnit.lvup_attack + unitAddAttack + unit.gauge_over;
		else
			maxAttack = mUnit.base_attack;

		TextMessage textMsg = TextMessage.Instance;

		// Reads mUnitSlayer_, so this must start after InitializeParts has filled it.
		Param_m_unit_slayer m_unit_slayer_attack = mUnitSlayer_.Find((Param_m_unit_slayer a) => a.slayer_type == 1);

		while(true) {
			//	UNIT_ATTACK_MAXステータス
			labelStatusAttack_.text = textMsg.castCtrlCode( messageSource_Attack_, 1, (mUnit.base_attack + unit.gauge_lvup ).ToString() );
			labelStatusAttack_.text = textMsg.castCtrlCode( labelStatusAttack_.text, 2, unit.gauge_bonus.ToString() );
			yield return new WaitForSeconds(INTERVAL_POWER_TIME);

			// スレイヤーの表示
			if( m_unit_slayer_attack != null ) {
				string colorCode = TextMessage.Instance.getColorCode("[Yellow]");
				// The rate is a percentage with integer division, e.g. base plus gauge 1200 at
				// rate 150 gives 1800; the whole text is then wrapped in the yellow color code and
				// closed with [-].
				labelStatusAttack_.text = textMsg.castCtrlCode( textMsg.getMessage(3160), 1, ((mUnit.base_attack + unit.gauge_lvup) * m_unit_slayer_attack.slayer_rate / 100 ).ToString() );
				labelStatusAttack_.text = textMsg.castCtrlCode( labelStatusAttack_.text, 2, ((unit.gauge_bonus) * m_unit_slayer_attack.slayer_rate / 100 ).ToString() );
				labelStatusAttack_.text = colorCode + labelStatusAttack_.text + "[-]";
				yield return new WaitForSeconds(INTERVAL_POWER_TIME);
			}

			//	施設補正を行ったLV_MAXステータス表記
			labelStatusAttack_.text = textMsg.castCtrlCode( textMsg.getMessage(3455), 1, maxAttack.ToString());
			yield return new WaitForSeconds(INTERVAL_POWER_TIME);

			//	覚醒によるステータス増減表記
			labelStatusAttack_.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage(3164) , 1,  _max_over_attack_max.ToString() );
			yield return new WaitForSeconds(INTERVAL_POWER_TIME);
		}
	}

	// ロックアイコン表示
	private void SetLockIcon( int is_lock ) {
		if( is_lock == 1 ) {
			buttonLockIcon_.normalSprite = "lock_button";
			spriteLockIcon_.spriteName   = buttonLockIcon_.normalSprite;
		}
		else {
			buttonLockIcon_.normalSprite = "lock_button_02";
			spriteLockIcon_.spriteName   = buttonLockIcon_.normalSprite;
		}
		spriteLockIcon_.MakePixelPerfect();
		
	}
	
	private void OnClick_Lock_Button(){
		StartCoroutine(LockButton());
	}
	
	/// <summary>
	/// Flips the lock flag on the local unit object only; the server is updated later by
	/// UpdateUnitLock. The popup closes on a tap or after about one second, whichever comes first.
	/// </summary>
	private IEnumerator LockButton(){
		isStartCoroutine_ = true;
		Sound.Instance.playSe(eSe.c_se1);

		isMessageWindowPress_ = false;

		if( unit_ != null ) {
			// Toggles between 1 and 0; any value other than 1 becomes 1.
			unit_.is_lock = unit_.is_lock == 1 ? 0 : 1;
			if( unit_.is_lock == 1 ) {
				menuParts_CommonWindowS_.SetWindowMainText( TextMessage.Instance.getMessage(4375), string.Empty );
			}
			else {
				menuParts_CommonWindowS_.SetWindowMainText( TextMessage.Instance.getMessage(4374), string.Empty );
			}

			isLockChange_ = true;
			SetLockIcon( unit_.is_lock );

			// When a menu manager is present, the change is reserved there right away, and cleared
			// only after a successful server save in UpdateUnitLock.
			if( menuManager_ != null ) {
				// With a menu manager the change is registered there right away; UpdateUnitLock
				// clears it only after a successful save.
				menuManager_.SetUnitLockUpdateReserve( unit_ );
			}

			yield return StartCoroutine( menuParts_CommonWindowS_.AppearCommonWindowPopUp() );
			// Started by name so it can be stopped once the one-second wait ends without a tap.
			StartCoroutine( "LockIconClickMessageWindowWait" );

			float time = 0;
			while( isMessageWindowPress_ == false && time < 1.0f ) {
				time += Time.deltaTime;
				yield return null;
			}
			StopCoroutine( "LockIconClickMessageWindowWait" );
			yield return StartCoroutine( menuParts_CommonWindowS_.DisapperCommonWindowPopUp("out") );
		}

		isStartCoroutine_ = false;
	}

	private IEnumerator LockIconClickMessageWindowWait() {
		yield return StartCoroutine( Utility.clickCoroutine() );
		isMessageWindowPress_ = true;
	}

	/// <summary>
	/// Also called at the start of InitializeParts. It clears the global UICamera.onClick, so any
	/// other screen's handler is lost too, and drops both back callbacks.
	/// </summary>
	public override void FinalizeParts() {
		if( unitAtlasMng_NoMenuPart_ != null ) {
			unitAtlasMng_NoMenuPart_.DestroyAtlas();
		}
		UICamera.onClick = null;
		buttonCB_Back = null;
		execMethod_ = null;
		targetMono_ = null;
	}

	/// <summary>
	/// Runs only after a toggle that leaves the flag different from its opening value; toggling
	/// twice sends nothing. Input is blocked during the request, and a negative error code restores
	/// the opening value.
	/// </summary>
	public IEnumerator UpdateUnitLock() {
		if( unit_ != null && isLockChange_ && unitBeforeIsLock_ != unit_.is_lock ) {
			Input.enable = false;
			yield return StartCoroutine( NetworkUtility.SetUserUnitIsLock( unit_.id, unit_.is_lock ) );
			Input.enable = true;
			if( WWWManager.Instance.getError() < 0 ) {
				unit_.is_lock = unitBeforeIsLock_;
			}
			else if( menuManager_ != null ) {
				menuManager_.SetUnitLockUpdateReserve( null );
			}
			isLockChange_ = false;
		}
	}

	public bool isBackButtonPressed {get; private set;}
	public bool isBackKeyPressed {get; private set;}

	/// <summary>
	/// Requires the menu version, because it reads menuManager_ set in Initialize with isMenuPart.
	/// Saves the main UI's info text and sub-window state, waits for the back flag, then saves the
	/// lock, restores that state and deactivates itself.
	/// </summary>
	public IEnumerator MonsterDetailRoutine( Param.UserUnit unit, bool hideLockIcon = false ) {

		Hashtable args = new Hashtable();
		bool isSubWindowActive_ = false;

		args.Add( "user_unit", unit );
		if( hideLockIcon )  {
			args.Add("HideLockIcon", true);
		}

		gameObject.SetActive(true);
		UICamera.onClick = OnClick;
		isBackButtonPressed = false;
		isBackKeyPressed	= false;
		
		Input.enable	= false;
		// Input stays disabled while the screen loads so no tap reaches half-built widgets.
		yield return StartCoroutine( InitializeParts( args, null, false, true ) );
		Input.enable	= true;

		MenuParts_MainUI mainUI = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
		string prevScreenInfoMessageStr = mainUI.GetScreenInfoMessageString();
		isSubWindowActive_ = mainUI.GetSubWindowObject().activeSelf;
		// Overrides any earlier back callback so a back tap only sets isBackButtonPressed for the
		// wait loop below.
		SetButtonCB_BackButton( OnButtonCB_BackButton_DetailRoutine );
		mainUI.GetSubWindowObject().SetActive( false );
		mainUI.SetScreenInfo( TextMessage.Instance.getMessage(40000) );		// メッセージ表示

		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));	//	フェード

		// Polls once per frame until OnButtonCB_BackButton_DetailRoutine or OnClick sets the flag.
		while( isBackButtonPressed == false ) {
			yield return null;
		}

		yield return StartCoroutine(menuManager_.RequestFadeOut (FadeMng.eType.AllMask));

		// Runs after the fade-out so the server request happens with the screen hidden.
		yield return StartCoroutine( UpdateUnitLock() );

		mainUI.GetSubWindowObject().SetActive( isSubWindowActive_ );
		StopCoroutine( "CoroutineUpdate" );
		mainUI.SetScreenInfo( prevScreenInfoMessageStr );
		FinalizeParts();
		gameObject.SetActive( false );

		yield break;
	}

	/**
	 * @brief フェードを引数で渡し、UIのAnchorをオフセットする必要があったら渡す版
	 * @param uiAnchorOffset x,y を TopUI の topAnchor, bottomAnchor に、z,w を BottomUI の topAnchor, bottomAnchor に適用。
	 **/ 
	public IEnumerator MonsterDetailRoutine_NoMenuPart( Param.UserUnit unit, FadeBase fade, Vector4 uiAnchorOffset, bool hideLockIcon = false ) {
		Hashtable args = new Hashtable();
		args.Add( "user_unit", unit );
		if( hideLockIcon )  {
			args.Add("HideLockIcon", true);
		}
		
		gameObject.SetActive(true);
		UICamera.onClick = OnClick;
		isBackButtonPressed = false;
		isBackKeyPressed	= false;
		
		Input.enable	= false;
		yield return StartCoroutine( InitializeParts( args, null, false, false ) );
		Input.enable	= true;
		
		// Anchor値のオフセット
		if( uiAnchorOffset.x != 0 && uiAnchorOffset.y != 0 ) {
			SetTopUIAnchorOffset( (int)uiAnchorOffset.x, (int)uiAnchorOffset.y );
		}
		if( uiAnchorOffset.z != 0 && uiAnchorOffset.w != 0 ) {
			SetBottomUIAnchorOffset( (int)uiAnchorOffset.z, (int)uiAnchorOffset.w );
		}

		SetButtonCB_BackButton( OnButtonCB_BackButton_DetailRoutine );
		
		Input.enable	= false;
		fade.gameObject.SetActive( true );
		yield return StartCoroutine (fade.startFadeIn());	//	フェード
		Input.enable	= true;

		while( isBackButtonPressed == false ) {
			yield return null;
		}

		Input.enable	= false;
		fade.gameObject.SetActive( true );
		yield return StartCoroutine (fade.startFadeOut());
		Input.enable	= true;

		yield return StartCoroutine( UpdateUnitLock() );

		StopCoroutine( "CoroutineUpdate" );
		FinalizeParts();
		gameObject.SetActive( false );


		yield break;
	}

	private void OnButtonCB_BackButton_DetailRoutine() {
		isBackButtonPressed = true;
	}

	/// <summary>
	/// Global click hook set while the screen is open. Lock_Button and BackButton are skipped
	/// because they have their own handlers; a tap on Bg acts as back unless the lock popup
	/// coroutine is running.
	/// </summary>
	private void OnClick( GameObject go ) {
		if( go == null ) {
			return;
		}

		if( go.name == "Lock_Button" || go.name == "BackButton" ) {
			return;
		}

		if( go.name == "Bg" ) {
			if(!isStartCoroutine_) {
				OnButtonCB_BackButton_DetailRoutine();
				OnClick_BackButton();
			}
		}
	}

	/// <summary>
	/// Writes the absolute offsets of the cached anchors; nothing happens if Initialize found no
	/// top widget.
	/// </summary>
	private void SetTopUIAnchorOffset(int topOffset, int bottomOffset) {
		if( TopUI_anchorTop_ != null && TopUI_anchorBottom_ != null ) {
			TopUI_anchorTop_.absolute = topOffset;
			TopUI_anchorBottom_.absolute = bottomOffset;
		}
	}

	private void SetBottomUIAnchorOffset(int topOffset, int bottomOffset) {
		if( BottomUI_anchorTop_ != null && BottomUI_anchorBottom_ != null ) {
			BottomUI_anchorTop_.absolute = topOffset;
			BottomUI_anchorBottom_.absolute = bottomOffset;
		}
	}

	/// <summary>
	/// Waits for Initialize because the arrow fields are null before it. The arrows are hidden
	/// while input is off or the view is dragging. Next shows when x is above -1 (first page); prev
	/// shows when x is below 1 minus the cell width, e.g. below -599 for 600.
	/// </summary>
	private void Update() {
		if( !isInit_ ) {
			return;
		}
		// スクロール可能・入力されてない場合は、矢印非表示	
		detail_data_arrow_next_sprite_.enabled = (Input.enable && !detail_data_scrollview_.isDragging && detail_data_scrollview_trans_.localPosition.x > -1.0f);
		detail_data_arrow_prev_sprite_.enabled = (Input.enable && !detail_data_scrollview_.isDragging && detail_data_scrollview_trans_.localPosition.x < (-detail_data_grid_.cellWidth + 1.0f));
	}

	/// <summary>
	/// Pausing both arrow tweens while the button is held stops them moving; release turns them
	/// back on.
	/// </summary>
	public void OnPress_Arrow_Next() {
		detail_data_arrow_next_tween_.enabled = false;
		detail_data_arrow_prev_tween_.enabled = false;
	}
	public void OnPress_Arrow_Prev() {
		detail_data_arrow_next_tween_.enabled = false;
		detail_data_arrow_prev_tween_.enabled = false;
	}
	public void OnRelease_Arrow_Next() {
		detail_data_arrow_next_tween_.enabled = true;
		detail_data_arrow_prev_tween_.enabled = true;
	}
	public void OnRelease_Arrow_Prev() {
		detail_data_arrow_next_tween_.enabled = true;
		detail_data_arrow_prev_tween_.enabled = true;
	}
	/// <summary>
	/// Ignored while the arrow is hidden or the view is dragging; the sound is stopped first so
	/// rapid taps restart it.
	/// </summary>
	public void OnClick_Arrow_Next() {
		if( detail_data_arrow_next_sprite_.enabled == false ) {
			return;
		}
		if( detail_data_scrollview_.isDragging == true ) {
			return;
		}
		if( Sound.Instance.isPlayingSe(eSe.c_se1) ) {
			Sound.Instance.stopSe(eSe.c_se1);
		}
		Sound.Instance.playSe(eSe.c_se1);
		StartCoroutine( ScrollDetails(true) );
	}
	public void OnClick_Arrow_Prev() {
		if( detail_data_arrow_prev_sprite_.enabled == false ) {
			return;
		}
		if( detail_data_scrollview_.isDragging == true ) {
			return;
		}
		if( Sound.Instance.isPlayingSe(eSe.c_se1) ) {
			Sound.Instance.stopSe(eSe.c_se1);
		}
		Sound.Instance.playSe(eSe.c_se1);
		StartCoroutine( ScrollDetails(false) );
	}

	#region スクロールビューのアニメーション処理
	/// <summary>
	/// Eases the drag amount from 0 to 1 for next and 1 to 0 for prev, each frame covering 12 ×
	/// deltaTime of the remaining distance, about 0.2 at 60 fps. It stops within 0.01 and snaps to
	/// the target; input is blocked meanwhile.
	/// </summary>
	private IEnumerator ScrollDetails(bool next_buttoned) {
		float from_x = 0.0f;
		float to_x   = 0.0f;
		if( next_buttoned == true ) {
			to_x   = 1.0f;
		}
		else {
			from_x = 1.0f;
		}
		float current_x = from_x;

		Input.enable = false;

		while( Mathf.Abs(current_x - to_x) > 0.01f ) {
			current_x = Mathf.Clamp(current_x + 12.0f * Time.deltaTime * (to_x - current_x), 0.0f, 1.0f);
			detail_data_scrollview_.SetDragAmount(current_x, 0f, false);
			yield return 0;
		}
		detail_data_scrollview_.SetDragAmount(to_x, 0f, false);

		Input.enable = true;
	}
	#endregion

	///////////////////////////////////////////////////////////////////////////////////////////////////////////
	#region Menu_MonsterDetail用プライベートメソッド
	private string getSlayerIconStr(int slayer_type) {
		switch( slayer_type ) {
		case 1 :	return GetServer_UserUnitMng.getSlayerStrColor(TextMessage.Instance.getMessage(3158), slayer_type);
		case 2 :	return GetServer_UserUnitMng.getSlayerStrColor(TextMessage.Instance.getMessage(3165), slayer_type);
		case 3 :	return GetServer_UserUnitMng.getSlayerStrColor(TextMessage.Instance.getMessage(3166), slayer_type);
		default: return string.Empty;
		}
	}

	private string getSlayerIconRateStr(int slayer_type, int slayer_rate) {
		// Formats a percentage rate as a multiplier with two decimals, e.g. 150 gives "1.50" and
		// 1005 gives "10.05", then applies the type's color.
		string col_str = slayer_rate / 100 + "." + (slayer_rate % 100).ToString("00");
		return GetServer_UserUnitMng.getSlayerStrColor(col_str, slayer_type);
	}
	#endregion
	///////////////////////////////////////////////////////////////////////////////////////////////////////////
}
