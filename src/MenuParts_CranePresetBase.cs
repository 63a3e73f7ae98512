/*
 * Builds and runs a horizontally scrolling picker of crane presets, one slot per preset, each with
 * a 3D crane model, stat labels, rarity stars and page icons. SetUserCranePreset or SetCraneData
 * must run after InitializeParts to fill craneDeckData_; SettingDeckSelect then shows the slots
 * and starts CoroutineUpdate. Each frame that loop derives the centered slot from the panel clip
 * offset and refreshes the labels when it changes. Arrow buttons, taps and SetMoveScrollCrane ease
 * the scroll view toward a target slot, and a press held 0.5 s on the centered filled slot fires
 * the holding callback. setCrane rebuilds a slot's model in place, and the selected preset index
 * is saved to LocalSaveData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MenuParts_CranePresetBase : MenuPartsBase
{
	/// <summary>
	/// Holds everything for one slot: the root that takes input, the model under it, its
	/// parameters, and cached renderers, sprites and particles. When userCraneParam_ is null the
	/// slot counts as empty everywhere in this class.
	/// </summary>
	protected class UserDeckCraneData
	{
		public GameObject objCraneRoot_; 
		public GameObject objCrane_;
		public Param.UserCrane userCraneParam_;
		public Param_m_crane m_crane_;
		public CalcedUserCraneParam calcedParam_;
		public Renderer[] renderers_;
		public UISprite[] sprites_;
		public ParticleSystem[] particles_;
		/// <summary>
		/// Original particle start colors, cached so that SetDeckCraneColor can multiply from them
		/// and repeated tints do not compound.
		/// </summary>
		public Color[] particleColors_;
		public Crane craneScript_;
		public NGUISpriteSyncChanger slayer_icon_syncer_;
	};
	/// <summary>
	/// These two values give the Cursor enum its first members, so SPRITE_MAX comes out as 2 and
	/// sizes spriteSelectButton_.
	/// </summary>
	protected const int CURSOR_SPRITE_CRANE_L = 0;
	protected const int CURSOR_SPRITE_CRANE_R = 1;

	// 押しっぱなし対処用
	protected const float ONPRESS_ENABLE_TIME_ = 0.5f;

	protected Transform transform_;
	private UITweener[] tweens_;

	private GameObject objCraneSelectGrid_;
	private UIGrid craneSelectGrid_;
	protected UICenterOnChild craneCenterOnChild_;
	protected UserDeckCraneData[] craneDeckData_;
	protected UIScrollView craneSelectScrollView_;
	private UIPanel craneSelectScrollPanel_;
	/// <summary>
	/// Resource paths read by index: 0 slot root, 1 page icon, 2 the selector set, 3 the rarity
	/// set.
	/// </summary>
	private string[] usePartsChildName_ = new string[]{ 
		"Prefabs/GUI/Quest/Deck_crane_root",
		"Prefabs/GUI/Menu/Page_Icon_orange",
		"Prefabs/GUI/Menu/Select_Crane_Set",
		"Prefabs/GUI/Menu/Rarity_Set",
	};
	/// <summary>
	/// Denominator of the "n/max" page label. It starts at 5, is raised by SetUserCranePreset when
	/// there are more presets, and is never lowered.
	/// </summary>
	private int selectCraneMaxNum_ = 5;
	/// <summary>
	/// 1-based number of the centered slot; subtract 1 to index craneDeckData_.
	/// </summary>
	protected int selectCraneCurrentNum_ = 1;
	protected int currentUserCraneId_ = 1;
	/// <summary>
	/// Last slot shown by SetupDisplayData; -1 forces the next CheckCurrentCrane to refresh.
	/// </summary>
	private int old_select_crane_ = -1;
	protected UISprite[] spriteSelectButton_;
	protected UILabel labelCranePageNum_;
	protected UILabel labelCraneHP_;
	protected UILabel labelCraneHP_title_;
	protected UILabel labelCraneDefense_;
	protected UILabel labelCraneDefense_title_;
	protected UILabel labelCraneHeal_;
	protected UILabel labelCraneName_;
	private UIGrid craneRarityGrid_;
	protected MenuParts_Rarity partsRarity_;
	private UISprite[] spritesCranePageIcon_;
	protected UIGrid pageCraneIconGrid_;
	private GameObject objCraneRootResource_;
	protected GameObject objPageIconResource_;
	private GameObject craneStatus_;
	protected MenuParts_CraneDetailMini craneDetailMini_;
	private UIAtlas _atlas_menu;
	
	protected Param.UserCrane craneButtonHolding_ = null;

	public delegate void SelectCraneCB();
	protected SelectCraneCB selectCraneCB_ChoiceCrane = null;
	public delegate void ButtonCB_CraneHoliding(Param.UserCrane crane);
	protected ButtonCB_CraneHoliding buttonCB_CraneHolding = null;
	
	protected bool bDispCraneStatus_ = true;

	// クレーン削除ボタン
	protected MenuParts_Button removeButton_ = null;
	public int presetCraneCount_ = 0;
	
	// 押しっぱなし対処用
	protected float onPressEnableTimeCurrent_ = -1;

	public int currentUserCraneId()
	{
		return currentUserCraneId_;
	}

	public int currentPresetNum()
	{
		return selectCraneCurrentNum_;
	}

	/// <summary>
	/// Creates a slot root under the scroll grid and registers this component for its click, press
	/// and release. It waits for CreateCraneObj on the screen's coroutine runner, then passes the
	/// finished slot to action.
	/// </summary>
	private IEnumerator CreateDeckCraneData( MenuScreenBase screen, Param.UserCrane param_user_crane, System.Action<UserDeckCraneData> action )
	{
		UserDeckCraneData deckCrane = new UserDeckCraneData();

		deckCrane.objCraneRoot_ = Instantiate( objCraneRootResource_ ) as GameObject;
		Utility.setParent( deckCrane.objCraneRoot_, objCraneSelectGrid_.transform, false );
		Utility.setupButtonWithArgument( deckCrane.objCraneRoot_, true, eButtonTrigger.Click, this, null );
		Utility.setupButtonWithArgument( deckCrane.objCraneRoot_, true, eButtonTrigger.Press, this, null );
		Utility.setupButtonWithArgument( deckCrane.objCraneRoot_, true, eButtonTrigger.Release, this, null );
		
		yield return screen.StartCoroutine( CreateCraneObj( deckCrane, param_user_crane ) );
		
		action( deckCrane );
	}

	/// <summary>
	/// A null crane uses id 999, which loads the built-in empty placeholder from Resources instead
	/// of an asset bundle.
	/// </summary>
	private IEnumerator CreateCraneObj( UserDeckCraneData deckCrane, Param.UserCrane param_user_crane )
	{
		int craneId = 999;

		if( param_user_crane != null ){
			craneId = param_user_crane.m_crane_id;
		}
		
		GameObject cranePrefab = null;

		int modelId = craneId;

		// The root is reused when setCrane rebuilds a slot, so a slayer icon left from the
		// previous crane is removed first.
		var old_slayer = deckCrane.objCraneRoot_.transform.FindChild("Slayer_Icon");

		if( old_slayer != null ){
			Destroy( old_slayer.gameObject );
		}

		if( modelId == 999 ) {
			cranePrefab = Resources.Load<GameObject>( "Prefabs/GUI/Menu/crane999" );
		}
		else {
			// The bundle name pads the id to three digits, so id 12 loads "crane012".
			yield return Loader.Instance.load<GameObject>( "_Outside/AssetBundle/Crane/crane" + modelId.ToString( "D3" ), 
				(GameObject obj)=>{
					cranePrefab = obj;
			} );
			// If the bundle gives no prefab, crane001 is loaded instead. modelId becomes 1 for
			// MenuInitialize, while craneId keeps the real id for the master data lookups.
			if( cranePrefab == null ){
				modelId = 1;
				yield return Loader.Instance.load<GameObject>( "_Outside/AssetBundle/Crane/crane001", (GameObject obj)=>{
					cranePrefab = obj;
				} );
			}
		}
		
		deckCrane.objCrane_ = Instantiate( cranePrefab ) as GameObject;
		deckCrane.renderers_ = deckCrane.objCrane_.GetComponentsInChildren<Renderer>();
		deckCrane.sprites_ = deckCrane.objCrane_.GetComponentsInChildren<UISprite>();
		// Inactive particle systems are included so that tinting also reaches effects that are
		// currently switched off.
		deckCrane.particles_ = deckCrane.objCrane_.GetComponentsInChildren<ParticleSystem>( true );
		deckCrane.particleColors_ = new Color[deckCrane.particles_.Length];
		for( int i = 0; i < deckCrane.particles_.Length; i++ ) {
			deckCrane.particleColors_[i] = deckCrane.particles_[i].startColor;
		}
		Utility.setParent( deckCrane.objCrane_, deckCrane.objCraneRoot_.transform, true );

		// An empty slot stops here, so its parameter fields stay null, which is what marks it
		// empty elsewhere.
		if( param_user_crane == null ) {
			yield break;
		}
		
		deckCrane.userCraneParam_ = param_user_crane;
		deckCrane.m_crane_ = MasterData.getCraneData( param_user_crane.m_crane_id );
		deckCrane.calcedParam_ = GetServer_UserCraneMng.CalcUserCraneParam( param_user_crane.lv, deckCrane.m_crane_ );
		deckCrane.craneScript_ = deckCrane.objCrane_.GetComponent<Crane>();
		deckCrane.craneScript_.MenuInitialize( modelId );

		// スレイヤーアイコン
		var m_slayer_list = MasterData.getCraneSlayerData( craneId );

		// With one or more slayer entries, a 40x40 sprite from the menu atlas is added to the
		// root. The first type initializes the syncer and each further type is added as another
		// sprite name for it to cycle through.
		if( m_slayer_list.Count > 0 ){
			var slayer_icon = new GameObject("Slayer_Icon");
			slayer_icon.layer = LayerMask.NameToLayer("NGUIFrontUI");
			slayer_icon.transform.parent = deckCrane.objCraneRoot_.transform;
			var slayer_sprite = slayer_icon.AddComponent<UISprite>();
			slayer_sprite.atlas = _atlas_menu;
			slayer_sprite.width = 40;
			slayer_sprite.height = 40;
			slayer_icon.transform.localScale = new Vector3(0.012f,0.012f,1);
			slayer_icon.transform.localPosition = new Vector3( 0.55f, -0.4f, -5 );

			deckCrane.slayer_icon_syncer_ = slayer_icon.AddComponent<NGUISpriteSyncChanger>();
			deckCrane.slayer_icon_syncer_.initialize( GetServer_UserCraneMng.getSlayerIconName( m_slayer_list[0].slayer_type ), 0.2f );
			for( int sprite_idx = 1; sprite_idx < m_slayer_list.Count; sprite_idx ++ ){
				deckCrane.slayer_icon_syncer_.addSpriteName( GetServer_UserCraneMng.getSlayerIconName( m_slayer_list[sprite_idx].slayer_type ) );
			}
		}

		Utility.setLayerChildAll( deckCrane.objCrane_, "NGUIFrontUI" );
	}

	/// <summary>
	/// Rebuilds the model of slot preset_num (1-based) for user crane u_crane_id; a value of 0 or
	/// less empties the slot. The optional second pair rebuilds another slot the same way without
	/// touching the labels. currentUserCraneId_ takes u_crane_id as given, so an emptied slot
	/// leaves it 0 or negative, which keeps the remove button disabled.
	/// </summary>
	public IEnumerator setCrane( MenuScreenBase screen, int preset_num, int u_crane_id, int preset_num2 = -1, int u_crane_id2 = -1 )
	{
		UserDeckCraneData deckCrane = craneDeckData_[preset_num-1];

		craneDelete( deckCrane );
		
		if( 0 < u_crane_id ){
			Param.UserCrane uCrane = GetServer_UserCraneMng.GetUserCrane( u_crane_id );
			
			yield return screen.StartCoroutine( CreateCraneObj( deckCrane, uCrane ) );

			// The saved index is the centered page, not preset_num.
			LocalSaveData.Instance.lastSelectCranePresetIdx_ = selectCraneCurrentNum_ - 1;
			LocalSaveData.Instance.save();
			Param_m_crane mCrane = MasterData.getCraneData( uCrane.m_crane_id );
			labelCraneName_.text = mCrane.name;
			partsRarity_.gameObject.SetActive( true );
			partsRarity_.setRarity( mCrane.crane_rarity, uCrane.create_reason_type );
			// Rarity stars sit further left as rarity grows: rarity 3 gives x = 11 - 16.2 = -5.2.
			partsRarity_.transform.localPosition = new Vector3( 11.0f - 5.4f*mCrane.crane_rarity, 0.0f, 0.0f );
		}
		else {
			yield return screen.StartCoroutine( CreateCraneObj( deckCrane, null ) );
			// After emptying, the saved index moves to the first slot that still holds a crane;
			// FindIndex gives -1 if none does.
			LocalSaveData.Instance.lastSelectCranePresetIdx_ =
					System.Array.FindIndex( craneDeckData_, (UserDeckCraneData a) => a.userCraneParam_ != null );
			LocalSaveData.Instance.save();
			labelCraneName_.text = "-";
			partsRarity_.gameObject.SetActive( true );
			partsRarity_.gameObject.SetActive( false );
		}

		currentUserCraneId_ = u_crane_id;

		if( 0 < preset_num2 ){
			deckCrane = craneDeckData_[preset_num2-1];
			
			craneDelete( deckCrane );
			
			if( 0 < u_crane_id2 ){
				yield return screen.StartCoroutine( CreateCraneObj( deckCrane, GetServer_UserCraneMng.GetUserCrane( u_crane_id2 ) ) );
			}
			else {
				yield return screen.StartCoroutine( CreateCraneObj( deckCrane, null ) );
			}
		}
		
		updateCraneDetailMini();

		updateRemoveButton();
	}

	/// <summary>
	/// A slot without a model has nothing to tear down. The slayer icon under the root is not
	/// destroyed here; CreateCraneObj removes it on the next rebuild.
	/// </summary>
	private void craneDelete( UserDeckCraneData deckCrane )
	{
		if( deckCrane.objCrane_ == null ){
			return;
		}

		Destroy( deckCrane.objCrane_ );
		deckCrane.userCraneParam_ = null;
		deckCrane.m_crane_ = null;
		deckCrane.calcedParam_ = null;
		deckCrane.objCrane_ = null;
		deckCrane.renderers_ = null;
		deckCrane.sprites_ = null;
		deckCrane.particles_ = null;
		deckCrane.particleColors_ = null;
		deckCrane.craneScript_ = null;
	}

	/// <summary>
	/// Counts the filled slots, which updateRemoveButton needs to tell whether the current crane is
	/// the last one.
	/// </summary>
	private void updatePresetCraneCount()
	{
		presetCraneCount_ = 0;
		foreach( UserDeckCraneData crane in craneDeckData_ )
		{
			if( crane.userCraneParam_ != null ){
				presetCraneCount_++;
			}
		}
	}

	/// <summary>
	/// The button is enabled whenever the current slot has a crane. It is forced to the disabled
	/// color when that crane is the only filled preset; with two filled presets the flag is false.
	/// </summary>
	private void updateRemoveButton()
	{
		if( removeButton_ != null ){
			updatePresetCraneCount();
			removeButton_.setEnable( !(currentUserCraneId_ == 0),false );
			removeButton_.setDisabledColorAlways( currentUserCraneId_ != 0 && !(presetCraneCount_ > 1) );
		}
	}

	protected bool isAppearTweenEnabled_ = true;

	/// <summary>
	/// Runs once per instance because of isInit_. It looks up the labels and buttons inside the
	/// freshly added selector prefab, so the child paths below must match that prefab.
	/// </summary>
	public override void Initialize() {
		
		if( isInit_ ) return;
		
		transform_ = transform;
		// リソースの読み込みと、子オブジェクトの生成はメニューインスタンスへ
		objCraneRootResource_ = Resources.Load( usePartsChildName_[0] ) as GameObject;
		objPageIconResource_ = Resources.Load( usePartsChildName_[1] ) as GameObject;

		Transform selectSetRoot = transform_.Find("Select_Crane_Set_Root");
		// The selector root may use either of two names, so both are tried.
		if( selectSetRoot == null ){
			selectSetRoot = transform_.Find("Root_Select_Crane_Set");
		}
		GameObject objSetCraneSelect = NGUITools.AddChild( selectSetRoot.gameObject,
						Resources.Load( usePartsChildName_[2] ) as GameObject );
		
		Transform topTrsf = objSetCraneSelect.transform;
		
		tweens_ = NGUITweenUtility.GetTweeners( transform_, string.Empty );
		
		objCraneSelectGrid_ = topTrsf.Find("Crane_scroll/Grid").gameObject;
		craneSelectGrid_ = objCraneSelectGrid_.GetComponent<UIGrid>();
		craneCenterOnChild_ = objCraneSelectGrid_.GetComponent<UICenterOnChild>();
		craneCenterOnChild_.onFinished = ScrollFinishCB_Crane;
		craneSelectScrollView_ = topTrsf.Find("Crane_scroll").GetComponent<UIScrollView>();
		craneSelectScrollPanel_ = craneSelectScrollView_.GetComponent<UIPanel>();
		
		craneStatus_ = topTrsf.Find("Crane_select/Crane_status").gameObject;
		labelCranePageNum_ = topTrsf.Find("Crane_page/Page_Label").GetComponent<UILabel>();
		labelCraneHP_ = topTrsf.Find("Crane_select/Crane_status/HP_param_Label").GetComponent<UILabel>();
		labelCraneDefense_ = topTrsf.Find("Crane_select/Crane_status/Defense_param_Label").GetComponent<UILabel>();
		labelCraneHeal_ = topTrsf.Find("Crane_select/Crane_status/Heal_param_Label").GetComponent<UILabel>();
		labelCraneName_ = topTrsf.Find("Crane_select/Title_crane/Crane_Label").GetComponent<UILabel>();
		labelCraneHP_title_ = topTrsf.Find("Crane_select/Crane_status/HP_Label").GetComponent<UILabel>();
		labelCraneDefense_title_ = topTrsf.Find("Crane_select/Crane_status/Defense_Label").GetComponent<UILabel>();
		// レアリティ
		craneRarityGrid_ = topTrsf.Find("Crane_select/Title_crane/Rarity_Root").GetComponent<UIGrid>();
		// Only the UIGrid component is destroyed; its transform stays as the parent for the rarity
		// part, which is then positioned by hand with the rarity formula rather than by the grid.
		Destroy( craneRarityGrid_ );
		GameObject objRarity = Instantiate( Resources.Load( usePartsChildName_[3] ) ) as GameObject;
		Utility.setParent( objRarity, craneRarityGrid_.transform, true );
		partsRarity_ = objRarity.AddComponent<MenuParts_Rarity>();
		partsRarity_.Initialize();
		
		Utility.setupButton( topTrsf.Find("Crane_select/Crane_right_Button").gameObject, true, eButtonTrigger.Click, this );
		Utility.setupButton( topTrsf.Find("Crane_select/Crane_left_Button").gameObject, true, eButtonTrigger.Click, this );
		spriteSelectButton_ = new UISprite[(int)Cursor.SPRITE_MAX];
		spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L] = topTrsf.Find("Crane_select/Crane_left_Button/Background").GetComponent<UISprite>();
		spriteSelectButton_[(int)Cursor.SPRITE_CRANE_R] = topTrsf.Find("Crane_select/Crane_right_Button/Background").GetComponent<UISprite>();
		// The menu atlas is taken from the arrow sprite and later used for the slayer icons.
		_atlas_menu = spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L].atlas;
		
		labelCranePageNum_.text = "1/" + selectCraneMaxNum_.ToString();
		pageCraneIconGrid_ = topTrsf.Find("Crane_page/Crane_Page_Root").GetComponent<UIGrid>();
		
		craneStatus_.SetActive ( false );
		
		isInit_ = true;
	}

	/// <summary>
	/// Restores the centered preset from the saved index (saved 2 gives page 3). The
	/// "enable_appear_tween" key, when present, turns the appear tween off and is removed from
	/// args.
	/// </summary>
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		selectCraneCurrentNum_ = LocalSaveData.Instance.lastSelectCranePresetIdx_ + 1;

		if( args.ContainsKey( "enable_appear_tween" )){
			isAppearTweenEnabled_ = false;
			args.Remove( "enable_appear_tween" );
		}
		else {
			isAppearTweenEnabled_ = true;
		}

		var try_label = transform_.Find( "Challenge_Button/Challenge_Label" );

		if( try_label != null ){
			try_label.GetComponent<UILabel>().text = TextMessage.Instance.getMessage( 2202 );
		}

		yield break;
	}

	/// <summary>
	/// Creates one slot per preset, one after another. The lambda can capture the loop variable i
	/// because action runs before the yielded coroutine finishes, so i still names the current
	/// slot.
	/// </summary>
	public IEnumerator SetUserCranePreset( MenuScreenBase screen, Param.UserCranePreset[] userCrane )
	{
		craneDeckData_ = new UserDeckCraneData[userCrane.Length];
		for( int i = 0; i < userCrane.Length; i++ ){
			yield return screen.StartCoroutine( CreateDeckCraneData( screen, GetServer_UserCraneMng.GetUserCrane( userCrane[i].u_crane_id ), ( UserDeckCraneData data )=>{
				craneDeckData_[i] = data;
			} ) );
			
			// Roots are named "00", "01" and so on, and isCurrentCrane and diffCurrentCrane parse
			// these names back into slot indices. The roots stay inactive until SettingDeckSelect.
			craneDeckData_[i].objCraneRoot_.name = i.ToString( "D2" );
			craneDeckData_[i].objCraneRoot_.SetActive( false );
		}
		
		GameObject[] craneIcon = new GameObject[userCrane.Length];
		spritesCranePageIcon_ = new UISprite[userCrane.Length];
		for( int i = 0; i < userCrane.Length; i++ ){
			craneIcon[i] = Instantiate( objPageIconResource_ ) as GameObject;
			Utility.setParent( craneIcon[i], pageCraneIconGrid_.transform, true );
			
			spritesCranePageIcon_[i] = craneIcon[i].GetComponent<UISprite>();
		}

		if( userCrane.Length > selectCraneMaxNum_ ){
			labelCranePageNum_.text = "1/" + userCrane.Length.ToString();
			selectCraneMaxNum_ = userCrane.Length;
		}
	}

	/// <summary>
	/// Single-slot variant of SetUserCranePreset for showing one given crane. Because
	/// selectCraneMaxNum_ is at least 1 after its default, the page label keeps its current
	/// maximum.
	/// </summary>
	protected IEnumerator SetCraneData( MenuScreenBase screen, Param.UserCrane userCrane )
	{
		craneDeckData_ = new UserDeckCraneData[1];
		for( int i = 0; i < 1; i++ ){
			yield return screen.StartCoroutine( CreateDeckCraneData( screen, userCrane, ( UserDeckCraneData data )=>{
				craneDeckData_[i] = data;
			} ) );
			
			craneDeckData_[i].objCraneRoot_.name = i.ToString( "D2" );
			craneDeckData_[i].objCraneRoot_.SetActive( false );
		}
		
		GameObject[] craneIcon = new GameObject[1];
		spritesCranePageIcon_ = new UISprite[1];
		for( int i = 0; i < 1; i++ ){
			craneIcon[i] = Instantiate( objPageIconResource_ ) as GameObject;
			Utility.setParent( craneIcon[i], pageCraneIconGrid_.transform, true );
			
			spritesCranePageIcon_[i] = craneIcon[i].GetComponent<UISprite>();
		}

		if( 1 > selectCraneMaxNum_ ){
			labelCranePageNum_.text = "1/" + 1.ToString();
			selectCraneMaxNum_ = 1;
		}
	}

	/// <summary>
	/// Shows the prepared slots: it starts the appear animation, waits one frame, resets every page
	/// icon to the unselected sprite, activates roots and models, lays out and recenters the grid,
	/// clears the labels, then starts the update loop.
	/// </summary>
	public virtual IEnumerator SettingDeckSelect()
	{
		// アニメーション開始
		StartCoroutine( AppearCraneSelect() );

		yield return null;
		
		pageCraneIconGrid_.Reposition();
		for( int i = 0; i < spritesCranePageIcon_.Length; i++ ){
			spritesCranePageIcon_[i].spriteName = "deck_select_page_02";
			spritesCranePageIcon_[i].MakePixelPerfect();
		}
		
		for( int i = 0; i < craneDeckData_.Length; i++ ){
			craneDeckData_[i].objCraneRoot_.SetActive( true );
			if( craneDeckData_[i].objCrane_ != null ){
				craneDeckData_[i].objCrane_.SetActive( true );
			}
		}

		craneSelectGrid_.Reposition();
		craneCenterOnChild_.Recenter();

		labelCraneName_.text = string.Empty;
		partsRarity_.gameObject.SetActive( false );
		craneStatus_.SetActive(false);

		requestStartCoroutine();
	}

	/// <summary>
	/// Scrolling and input are off while the "in" tween plays. MenuUpdate is started only once a
	/// slot's root is active, because Unity cannot start a coroutine on an inactive object. The
	/// labels of the saved slot are then restored and the loop restarted, which resets
	/// old_select_crane_ so the next check refreshes the display.
	/// </summary>
	private IEnumerator AppearCraneSelect()
	{
		craneSelectScrollView_.enabled = false;
		Input.enable = false;

		if( isAppearTweenEnabled_ ){
			NGUITweenUtility.Play( tweens_, "in" );
			
			while( NGUITweenUtility.IsPlaying( tweens_, "in" ) ) {
				yield return null;
			}
		}
		craneSelectScrollView_.enabled = true;
		Input.enable = true;

		for( int i = 0; i < craneDeckData_.Length; i++ ){
			if( craneDeckData_[i].craneScript_ != null ){
				while( !craneDeckData_[i].objCraneRoot_.activeSelf ){
					yield return 0;
				}
				craneDeckData_[i].craneScript_.StartCoroutine( craneDeckData_[i].craneScript_.MenuUpdate() );
			}
		}

		int selectIndex = LocalSaveData.Instance.lastSelectCranePresetIdx_;
		if( selectIndex >= 0 && selectIndex < craneDeckData_.Length && craneDeckData_[selectIndex].m_crane_ != null ){
			Param_m_crane mCrane = craneDeckData_[selectIndex].m_crane_;
			labelCraneName_.text = mCrane.name;
			partsRarity_.gameObject.SetActive( true );
			partsRarity_.setRarity( mCrane.crane_rarity, craneDeckData_[selectIndex].userCraneParam_.create_reason_type );
			partsRarity_.transform.localPosition = new Vector3( 11.0f - 5.4f*mCrane.crane_rarity, 0.0f, 0.0f );
		}
		requestStartCoroutine();
	}

	/// <summary>
	/// Reverses the appear step: it hides the models, plays the "out" tween with input off, stops
	/// the update loop, re-arms the appear tween for next time and deactivates this object.
	/// </summary>
	public IEnumerator DisapperCraneSelect()
	{
		Input.enable = false;
		
		for( int i = 0; i < craneDeckData_.Length; i++ ){
			if( craneDeckData_[i].craneScript_ == null ){
				continue;
			}
			craneDeckData_[i].craneScript_.selectedInMenu = false;
			craneDeckData_[i].objCrane_.SetActive( false );
		}

		NGUITweenUtility.Play( tweens_, "out" );
		
		while( NGUITweenUtility.IsPlaying( tweens_, "out" ) ) {
			yield return null;
		}
		
		StopCoroutine( "CoroutineUpdate" );
		
		Input.enable = true;

		isAppearTweenEnabled_ = true;

		gameObject.SetActive( false );
	}

	protected enum Cursor
	{
		SPRITE_CRANE_L = CURSOR_SPRITE_CRANE_L,
		SPRITE_CRANE_R = CURSOR_SPRITE_CRANE_R,

		SPRITE_MAX,
	}

	/// <summary>
	/// Runs every frame until stopped by name. Besides tracking the centered slot, it advances the
	/// hold timer started by MyOnPress, but only while the list is not being dragged. At 60 fps the
	/// timer passes 0.5 s after about 30 frames; the callback then fires once and the timer resets
	/// to -1 until the next press.
	/// </summary>
	private IEnumerator CoroutineUpdate()
	{
		while( true ) {
			CheckCurrentCrane();

			// 押しっぱなし検知
			if( onPressEnableTimeCurrent_ > 0 && !craneSelectScrollView_.isDragging ){
				onPressEnableTimeCurrent_ += Time.deltaTime;
				if( onPressEnableTimeCurrent_ > ONPRESS_ENABLE_TIME_ ){
					onPressEnableTimeCurrent_ = -1;
					if( this.buttonCB_CraneHolding != null ){
						Sound.Instance.playSe( eSe.c_se1 );
						this.buttonCB_CraneHolding( craneButtonHolding_ );
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Marks only the centered slot's model as selected in the menu. Empty slots have no Crane
	/// script and are skipped.
	/// </summary>
	private void ScrollFinishCB_Crane()
	{
		CheckCurrentCrane();

		for( int i = 0; i < craneDeckData_.Length; i++ )
		{
			UserDeckCraneData crane = craneDeckData_[i];
			if( crane.craneScript_ == null ){
				continue;
			}
			
			if( i == selectCraneCurrentNum_-1 ){
				crane.craneScript_.selectedInMenu = true;
			}
			else {
				crane.craneScript_.selectedInMenu = false;
			}
		}
	}

	/// <summary>
	/// The centered slot is the first one whose cell span, its x plus or minus half the cell width,
	/// contains the panel clip offset. With cellWidth 200 and clip x 390, the slot at x 400 spans
	/// 300 to 500, so it becomes page 3 if it is index 2. If no slot matches, the previous number
	/// stays.
	/// </summary>
	protected virtual void CheckCurrentCrane()
	{
		if( craneDeckData_ == null || craneDeckData_.Length <= 0 ){
			return;
		}

		for( int i = 0; i < craneDeckData_.Length; i++ )
		{
			UserDeckCraneData crane = craneDeckData_[i];
			Transform t = crane.objCraneRoot_.transform;
			if( craneSelectScrollPanel_.clipOffset.x > t.localPosition.x - craneSelectGrid_.cellWidth * 0.5f ){
				if( t.localPosition.x + craneSelectGrid_.cellWidth * 0.5f > craneSelectScrollPanel_.clipOffset.x ){
					if( bDispCraneStatus_ ){
						craneStatus_.SetActive ( true );
					}
					selectCraneCurrentNum_ = i + 1;
					break;
				}
			}
		}

		// The display is rebuilt only when the centered slot changes, not every frame.
		if( old_select_crane_ != selectCraneCurrentNum_ )
		{
			SetupDisplayData( craneDeckData_[selectCraneCurrentNum_ - 1] );
		}
		old_select_crane_= selectCraneCurrentNum_;
	}

	/// <summary>
	/// Fills the labels, page icons, arrows and tints for the centered slot. An empty slot sets
	/// currentUserCraneId_ to 0 and shows dashes, and a filled slot saves its index.
	/// </summary>
	protected virtual void SetupDisplayData( UserDeckCraneData craneDeckData )
	{
		updateCraneDetailMini();
		
		labelCranePageNum_.text = selectCraneCurrentNum_.ToString() + "/" + selectCraneMaxNum_.ToString();
		
		if( craneDeckData.userCraneParam_ == null ){
			currentUserCraneId_ = 0;
			labelCraneHP_title_.text = TextMessage.Instance.getMessage( 4352 );
			labelCraneDefense_title_.text = TextMessage.Instance.getMessage( 4353 );
			labelCraneHP_.text = "-";
			labelCraneDefense_.text = "-";
			labelCraneHeal_.text = "-";
			labelCraneName_.text = "-";
			
			partsRarity_.gameObject.SetActive( false );
		}
		else
		{
			currentUserCraneId_ = craneDeckData.userCraneParam_.id;
			LocalSaveData.Instance.lastSelectCranePresetIdx_ = selectCraneCurrentNum_ - 1;
			LocalSaveData.Instance.save ();

			var slayer_hp = MasterData.getCraneSlayerData( craneDeckData.m_crane_.id ).Find( a=>a.slayer_type==1 );
			// Displayed HP is the level-based value plus extend_hp, with a negative extend_hp
			// counted as 0.
			var disp_hp = craneDeckData.calcedParam_.calced_hp + Mathf.Max( craneDeckData.userCraneParam_.extend_hp, 0 );

			if( slayer_hp != null ){
				labelCraneHP_title_.text = TextMessage.Instance.castColorCode( "[Yellow]" ) + TextMessage.Instance.getMessage( 4480 );
				// A slayer entry of type 1 scales HP by a percent rate, truncated by the int cast:
				// 1000 HP at rate 125 shows 1250 in yellow.
				disp_hp = (int)((float)disp_hp * (float)slayer_hp.slayer_rate / 100.0f );
				labelCraneHP_.text = TextMessage.Instance.castColorCode( "[Yellow]" ) + disp_hp.ToString();
			}
			else{
				labelCraneHP_title_.text = TextMessage.Instance.getMessage( 4352 );
				labelCraneHP_.text = disp_hp.ToString();
			}

			// Defense follows the same rule as HP, using slayer type 2.
			var slayer_def = MasterData.getCraneSlayerData( craneDeckData.m_crane_.id ).Find( a=>a.slayer_type==2 );
			var disp_def = craneDeckData.calcedParam_.calced_def + Mathf.Max( craneDeckData.userCraneParam_.extend_def, 0 );

			if( slayer_def != null ){
				labelCraneDefense_title_.text = TextMessage.Instance.castColorCode( "[Yellow]" ) + TextMessage.Instance.getMessage( 4481 );
				disp_def = (int)((float)disp_def * (float)slayer_def.slayer_rate / 100.0f );
				labelCraneDefense_.text = TextMessage.Instance.castColorCode( "[Yellow]" ) + disp_def.ToString();
			}
			else{
				labelCraneDefense_title_.text = TextMessage.Instance.getMessage( 2301 );
				labelCraneDefense_.text = disp_def.ToString();
			}

			labelCraneHeal_.text = ( craneDeckData.calcedParam_.calced_recovery + Mathf.Max( craneDeckData.userCraneParam_.extend_recovery, 0 ) ).ToString();
			labelCraneName_.text = craneDeckData.m_crane_.name;
			
			partsRarity_.gameObject.SetActive( true );
			partsRarity_.setRarity( craneDeckData.m_crane_.crane_rarity, craneDeckData.userCraneParam_.create_reason_type );
			partsRarity_.transform.localPosition = new Vector3( 11.0f - 5.4f*craneDeckData.m_crane_.crane_rarity, 0.0f, 0.0f );
		}

		updateRemoveButton();
		
		for( int i = 0; i < spritesCranePageIcon_.Length; i++ ){
			if( selectCraneCurrentNum_ - 1 == i ){
				spritesCranePageIcon_[i].spriteName = "deck_select_page_01";
			}
			else{
				spritesCranePageIcon_[i].spriteName = "deck_select_page_02";
			}
			spritesCranePageIcon_[i].MakePixelPerfect();
		}
		
		// The right arrow sprite is hidden on the last slot and the left one on the first.
		if( selectCraneCurrentNum_ == craneDeckData_.Length ){
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_R].enabled = false;
		}
		else {
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_R].enabled = true;
		}
		
		if( selectCraneCurrentNum_ == 1 ){
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L].enabled = false;
		}
		else {
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L].enabled = true;
		}
		
		int currentCrane = selectCraneCurrentNum_ - 1;
		for( int i = 0; i < craneDeckData_.Length; i++ ){
			// Slots more than one step away become fully transparent, the centered one is drawn at
			// full color, and its direct neighbors are dimmed to 45% grey.
			if( Mathf.Abs( i - currentCrane ) > 1 ){
				SetDeckCraneColor( i, new Color( 1, 1, 1, 0 ) );
			}
			else if( i == currentCrane ){
				SetDeckCraneColor( i, new Color( 1, 1, 1, 1 ) );
				if(craneDeckData_[i].slayer_icon_syncer_!=null){
					craneDeckData_[i].slayer_icon_syncer_.setColor( Color.white );
				}
			}
			else {
				// 暗く
				SetDeckCraneColor( i, new Color( 0.45f, 0.45f, 0.45f, 1 ) );
				if(craneDeckData_[i].slayer_icon_syncer_!=null){
					craneDeckData_[i].slayer_icon_syncer_.setColor( Color.gray );
				}
			}
		}
	}
	
	/// <summary>
	/// Accessing Renderer.material gives each renderer its own material instance, so tinting one
	/// slot does not change others that share the material. Particle colors are multiplied from the
	/// cached originals.
	/// </summary>
	private void SetDeckCraneColor( int crane_deck_idx,  Color setColor )
	{
		UserDeckCraneData crane = craneDeckData_[crane_deck_idx];
		if( crane.renderers_ != null ){
			for( int i = 0; i < crane.renderers_.Length; i++ ){
				crane.renderers_[i].material.SetColor( "_Color", setColor );
			}
		}
		if( crane.sprites_ != null ){
			for( int i = 0; i < crane.sprites_.Length; i++ ){
				crane.sprites_[i].color = setColor;
			}
		}
		if( crane.particles_ != null ){
			for( int i = 0; i < crane.particles_.Length; i++ ){
				crane.particles_[i].startColor = crane.particleColors_[i] * setColor;
			}
		}
	}

	/// <summary>
	/// Does nothing on the last slot; otherwise it scrolls one cell toward the next slot.
	/// </summary>
	private void OnClick_Crane_right_Button()
	{
		if( selectCraneCurrentNum_ < craneDeckData_.Length ){
			Sound.Instance.playSe( eSe.c_se1 );
			StartCoroutine( SetMoveScroll( false, 0.333f ) );
		}
	}
	
	private void OnClick_Crane_left_Button()
	{
		if( selectCraneCurrentNum_ > 1 ){
			Sound.Instance.playSe( eSe.c_se1 );
			StartCoroutine( SetMoveScroll( true, 0.333f ) );
		}
	}
	
	/// <summary>
	/// The scroll view moves by one cell width against moveType, so moving right shifts the content
	/// left. Each frame covers scrollSpeed of the remaining distance: with 0.333 and 300 units
	/// left, about 200 remain after one frame and 133 after two. It snaps once within 0.1 units.
	/// clipOffset is kept as the negated position so CheckCurrentCrane sees the move.
	/// </summary>
	private IEnumerator SetMoveScroll( bool isMoveLeft, float scrollSpeed )
	{
		float moveType = isMoveLeft ? -1.0f : 1.0f;

		UIScrollView uiScrollView = craneSelectScrollView_;
		UIGrid uiGrid = craneSelectGrid_;
		UIPanel uiscrollPanel = craneSelectScrollPanel_;
		UICenterOnChild centerOnChild_ = craneCenterOnChild_;
		
		Vector3 movingPos = uiScrollView.transform.localPosition;
		Vector3 targetPos = new Vector3( ( movingPos.x + ( -uiGrid.cellWidth ) * moveType ), movingPos.y, movingPos.z ); 
		
		Input.enable = false;
		
		while ( true ) {
			Vector3 diffPos = targetPos - movingPos;
			diffPos *= scrollSpeed;
			movingPos = movingPos + diffPos;
			uiScrollView.transform.localPosition = movingPos;
			uiscrollPanel.clipOffset = new Vector2( movingPos.x * -1, 0 );
			
			if ( targetPos.x + 0.1f > movingPos.x && movingPos.x > targetPos.x - 0.1f ) {
				uiScrollView.transform.localPosition = targetPos;
				uiscrollPanel.clipOffset = new Vector2( targetPos.x * -1, 0 );
				break;
			}
			yield return null;
		}
		
		// Selection flags and recentering run after the snap. Input stays disabled until they are
		// done.
		ScrollFinishCB_Crane();
		centerOnChild_.Recenter();
		Input.enable = true;

		if( selectCraneCurrentNum_ == craneDeckData_.Length ){
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_R].enabled = false;
		}
		else {
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_R].enabled = true;
		}
		
		if( selectCraneCurrentNum_ == 1 ){
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L].enabled = false;
		}
		else {
			spriteSelectButton_[(int)Cursor.SPRITE_CRANE_L].enabled = true;
		}
	}

	/// <summary>
	/// Scrolls to an absolute slot: cranePrisetNumIdx is 0-based, so index 2 targets x = -2 *
	/// cellWidth. It uses the same easing and snapping as SetMoveScroll and highlights that slot's
	/// page icon when done.
	/// </summary>
	public IEnumerator SetMoveScrollCrane( int cranePrisetNumIdx, float scrollSpeed )
	{
		UIScrollView uiScrollView = craneSelectScrollView_;
		UIGrid uiGrid = craneSelectGrid_;
		UIPanel uiscrollPanel = craneSelectScrollPanel_;
		UICenterOnChild centerOnChild_ = craneCenterOnChild_;
		
		Vector3 movingPos = uiScrollView.transform.localPosition;
		Vector3 targetPos = new Vector3( ( -uiGrid.cellWidth * cranePrisetNumIdx ), movingPos.y, movingPos.z );

		Input.enable = false;
		
		while ( true ) {
			Vector3 diffPos = targetPos - movingPos;
			diffPos *= scrollSpeed;
			movingPos = movingPos + diffPos;
			uiScrollView.transform.localPosition = movingPos;
			uiscrollPanel.clipOffset = new Vector2( movingPos.x * -1, 0 );
			
			if ( targetPos.x + 0.1f > movingPos.x &&
				 movingPos.x > targetPos.x - 0.1f ) {
				uiScrollView.transform.localPosition = targetPos;
				uiscrollPanel.clipOffset = new Vector2( targetPos.x * -1, 0 );
				break;
			}
			
			yield return null;
		}

		spritesCranePageIcon_[cranePrisetNumIdx].spriteName = "deck_select_page_01";

		ScrollFinishCB_Crane();
		centerOnChild_.Recenter();

		Input.enable = true;
	}

	/// <summary>
	/// Destroying each root also removes the model and slayer icon under it. The callbacks are
	/// cleared so no caller is invoked after teardown.
	/// </summary>
	public override void FinalizeParts()
	{
		buttonCB_CraneHolding = null;
		selectCraneCB_ChoiceCrane = null;
		if( craneDeckData_ != null ){
			for( int i = 0; i < craneDeckData_.Length; i++ ){
				Destroy( craneDeckData_[i].objCraneRoot_ );
			}
			craneDeckData_ = null;
		}
		
		if( spritesCranePageIcon_ != null ){
			for( int i = 0; i < spritesCranePageIcon_.Length; i++ ){
				Destroy( spritesCranePageIcon_[i].gameObject );
			}
			spritesCranePageIcon_ = null;
		}
	}

	/// <summary>
	/// Shows the centered slot's crane in the mini detail panel, if one is attached; for an empty
	/// slot the value passed is null.
	/// </summary>
	public void updateCraneDetailMini()
	{
		if( craneDetailMini_ != null ){
			craneDetailMini_.setDetail( craneDeckData_[selectCraneCurrentNum_-1].userCraneParam_ );
		}
	}
	
	/// <summary>
	/// Returns null when the centered slot is empty.
	/// </summary>
	public Param.UserCrane currentUserCrane()
	{	
		return craneDeckData_[selectCraneCurrentNum_-1].userCraneParam_;
	}

	/// <summary>
	/// Stopping by name before starting keeps only one CoroutineUpdate loop running. The -1 reset
	/// makes the next check refresh the display.
	/// </summary>
	public virtual void requestStartCoroutine()
	{
		old_select_crane_ = -1;
		StopCoroutine( "CoroutineUpdate" );
		StartCoroutine( "CoroutineUpdate" );
	}

	public void SetSelectCraneCB_ChoiceCrane( SelectCraneCB method ){
		selectCraneCB_ChoiceCrane = method;
	}
	public void SetButtonCB_CraneHolding( ButtonCB_CraneHoliding method ){
		buttonCB_CraneHolding = method;
	}


	/// <summary>
	/// True only when the object's name parses as the 0-based index of the centered slot; a
	/// non-numeric name gives false.
	/// </summary>
	private bool isCurrentCrane(GameObject obj)
	{
		int result = 0;
		if(!int.TryParse(obj.name, out result)){
			return false;
		}
		if( result + 1 != selectCraneCurrentNum_ ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Signed distance from the centered slot, based on the parsed name: root "03" with page 2
	/// centered gives 3 - 1 = 2. A name that does not parse gives 0, the same value as the centered
	/// slot itself.
	/// </summary>
	private int diffCurrentCrane(GameObject obj)
	{
		int result = 0;
		if(!int.TryParse(obj.name, out result)){
			return 0;
		}
		return result - ( selectCraneCurrentNum_ - 1 );
	}

	/// <summary>
	/// Tapping the centered slot invokes the choice callback. Tapping any other slot moves only one
	/// step toward it, whatever its distance.
	/// </summary>
	public virtual void MyOnClick( GameObject arg )
	{
		int diffClick = diffCurrentCrane(arg);
		if( diffClick == 0 ){
			if( selectCraneCB_ChoiceCrane != null ){
				Sound.Instance.playSe( eSe.c_se1 );
				selectCraneCB_ChoiceCrane();
			}
		}
		else if( diffClick < 0 ){
			OnClick_Crane_left_Button();
		}
		else {
			OnClick_Crane_right_Button();
		}
	}

	/// <summary>
	/// Starts hold timing only on the centered, filled slot and only when no timer is already
	/// running. Starting at Time.deltaTime makes the timer positive so CoroutineUpdate advances it.
	/// The held crane is found by matching the pressed root.
	/// </summary>
	public virtual void MyOnPress( GameObject arg )
	{
		if( !isCurrentCrane(arg) )
		{
			return;
		}
		if( currentUserCraneId_ == 0 )
		{
			return;
		}
		if( onPressEnableTimeCurrent_ < 0 ){
			onPressEnableTimeCurrent_ = Time.deltaTime;
			for( int i = 0; i < craneDeckData_.Length; i++ )
			{
				if(craneDeckData_[i].objCraneRoot_ != arg ){
					continue;
				}
				craneButtonHolding_ = craneDeckData_[i].userCraneParam_;
				break;
			}
		}
	}
	/// <summary>
	/// Any release cancels a pending hold, so the callback needs the press to last the full 0.5 s.
	/// </summary>
	public virtual void MyOnRelease( GameObject arg )
	{
		onPressEnableTimeCurrent_ = -1;
	}

}
