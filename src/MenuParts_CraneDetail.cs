/*
 * Shows one user crane in detail: setDetail loads its model, falling back to model 1, and fills
 * the ID, name, slayer rows and rarity. It hands stats, skill and evolution steps to a
 * MenuParts_CraneDetailMini, which cycles between base stats, bonus stats and slayer values in
 * two-second phases from a coroutine that Update starts. wait then blocks until the back button, a
 * background tap, or any tap when bTap is set. updateLock sends the lock toggle to the server only
 * if it differs from the state setDetail recorded. Initialize must precede setDetail, and
 * FinalizeParts destroys the spawned model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_CraneDetail : MenuPartsBase
{
	/// <summary>
	/// References to one slayer row. The constructor finds four children by name, so every clone of
	/// the row must keep that layout.
	/// </summary>
	private class SlayerIcon{
		public GameObject obj;
		public Transform trans;

		public UILabel label_type;
		public UILabel label_rate;
		public UILabel label_x;
		public UISprite sprite;

		public SlayerIcon(GameObject obj, Transform trans){
			this.obj = obj;
			this.trans = trans;

			label_type = this.trans.FindChild ("Label_effects").GetComponent<UILabel>();
			label_rate = this.trans.FindChild ("Label_Num").GetComponent<UILabel>();
			label_x    = this.trans.FindChild ("Label_x").GetComponent<UILabel>();
			sprite     = this.trans.FindChild ("Icon").GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// ぬいぐるみのID.
	/// </summary>
	private UILabel		labelId_;
	
	/// <summary>
	/// ぬいぐるみの名前.
	/// </summary>
	private UILabel		labelName_;
	
	/// <summary>
	/// ゲームオブジェクト.
	/// </summary>
	private Transform		transform_;

	/// <summary>
	/// 戻るボタンを押したか.
	/// </summary>
	private bool			clickedBackButton_;

	/// <summary>
	/// レアリティ.
	/// </summary>
	private MenuParts_Rarity partsRarity_;
	
	/// <summary>
	/// ぬいぐるみ.
	/// </summary>
	private GameObject		craneObj_;
	
	/// <summary>
	/// 強化後詳細.
	/// </summary>
	private MenuParts_CraneDetailMini	craneDetailMini_;

	/// <summary>
	/// ロックアイコンの親.
	/// </summary>
	private GameObject lockIconBack_ = null;

	/// <summary>
	/// ボタン.
	/// </summary>
	private UIButton spriteButton_;

	/// <summary>
	/// クレーンのロック状態を示すスプライト.
	/// </summary>
	private UISprite spriteLockIcon_;

	/// <summary>
	/// 対象のクレーンがロック状態か.
	/// </summary>
	private int is_lock_ = 0;

	/// <summary>
	/// 前のシーンでのクレーンのロック状態.
	/// </summary>
	private int is_lock_start_ = 0;

	/// <summary>
	/// スレイヤー情報リスト.
	/// </summary>
	private List<Param_m_crane_slayer> _m_slayer_list;

	/// <summary>
	/// スレイヤーアイコンリスト.
	/// </summary>
	private List<SlayerIcon> _slayer_icon_list;

	/// <summary>
	/// クレーンのユーザーID.
	/// </summary>
	private int craneId_ = 0;

	/// <summary>
	/// ロック情報のポップアップ.
	/// </summary>
	private MenuParts_CommonWindowSmall lockInfoWindow_ = null;

	/// <summary>
	/// メッセージウィンドウが押されているか.
	/// </summary>
	private bool isMessageWindowPress_ = false;

	/// <summary>
	/// 鍵のクリック判定が開始されているか.
	/// </summary>
	private bool isStartLockRoutine_ = false;

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		// Repeat calls return early, so components and popups are created only once.
		if( isInit_ == true ){
			return;
		}
		
		transform_ = transform;
		
		Transform traTop = transform_.Find( "top_UI/title" );
		
		labelId_   = traTop.Find("Number_Label").GetComponent<UILabel>();
		labelName_ = traTop.Find("MonsterName_Label").GetComponent<UILabel>();
		
		// The mini panel is added at runtime and initialized at once so its labels exist before
		// setDetail.
		craneDetailMini_  = transform.Find("bottom_UI").gameObject.AddComponent<MenuParts_CraneDetailMini>();
		craneDetailMini_.Initialize();

		// レアリティ.
		GameObject objRarity = Instantiate( Resources.Load("Prefabs/GUI/Menu/Rarity_Set_Detail") ) as GameObject;
		Utility.setParent( objRarity, traTop.Find("Rarity_Grid"), true );
		partsRarity_ = objRarity.AddComponent<MenuParts_Rarity>();
		partsRarity_.Initialize();

		// The list starts with the single row in the scene, and setDetail clones that row when
		// master data has more slayers.
		_slayer_icon_list = new List<SlayerIcon> ();
		GameObject obj_slayer_icon = transform_.FindChild("bottom_UI/Slayer").gameObject;
		Transform trans_slayer_icon = transform_.FindChild("bottom_UI/Slayer");
		_slayer_icon_list.Add(new SlayerIcon(obj_slayer_icon, trans_slayer_icon));

		// Both the button's normal sprite and its child sprite are kept in step by
		// updateLockSprite.
		lockIconBack_ = transform.FindChild("top_UI/Lock_Button").gameObject;
		spriteButton_ = lockIconBack_.GetComponent<UIButton>();
		spriteLockIcon_ = lockIconBack_.GetComponentInChildren<UISprite>();

		// 戻るボタン.
		Utility.setupButton( transform_.Find( "top_UI/title/BackButton" ).gameObject, true, eButtonTrigger.Click, this );

		// 鍵アイコン.
		Utility.setupButton( lockIconBack_, true, eButtonTrigger.Click, this );

		// An object tagged MenuManager must exist, or this line throws a NullReferenceException.
		MenuManager menuMng = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>();

		// テロップの情報ポップアップのルート.
		lockInfoWindow_ = menuMng.GetMenuPartsComponent<MenuParts_CommonWindowSmall>("Prefabs/GUI/Menu/Panel_common_window_S");
		// The popup's setup runs as a coroutine and is not awaited here.
		StartCoroutine(lockInfoWindow_.InitializeParts(null));

		isInit_ = true;
	}
	
	
	/// <summary>
	/// メニューが生成されたタイミングで初期化
	/// </summary>
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		// The panel and the popup start hidden, and showing the panel is left to the caller.
		gameObject.SetActive( false );
		lockInfoWindow_.gameObject.SetActive(false);
		yield break;
	}
	
	
	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	private void OnClick_BackButton()
	{
		// wait polls this flag.
		clickedBackButton_ = true;
	}
	
	
	/// <summary>
	/// 鍵アイコンがクリックされた.
	/// </summary>
	private void OnClick_Lock_Button()
	{
		Sound.Instance.playSe( eSe.c_se1,false,1.0f);

		// The lock state flips only locally between 0 and 1. The server learns of it only when
		// updateLock runs.
		is_lock_ = is_lock_ == 0 ? 1 : 0;
		updateLockSprite();

		StartCoroutine(lockInfoRoutine());
	}

	/// <summary>
	/// ロックアイコンがクリックされた時の演出.
	/// </summary>
	/// <returns>The info routine.</returns>
	private IEnumerator lockInfoRoutine() 
	{
		// While this flag is set, OnClick ignores background taps, so a tap meant for the popup
		// does not also close the screen.
		isStartLockRoutine_ = true;
		isMessageWindowPress_ = false;

		// The popup is pushed to local z -100 while shown and returned to zero at the end of the
		// routine.
		lockInfoWindow_.transform.localPosition = Vector3.back * 100;
		// The message ID is offset by the new state: 4374 when unlocked, 4375 when locked.
		lockInfoWindow_.SetWindowMainText(TextMessage.Instance.getMessage(4374 + is_lock_), string.Empty); 

		yield return StartCoroutine(lockInfoWindow_.AppearCommonWindowPopUp());

		// It is started by name because StopCoroutine with a string only stops coroutines started
		// with the same string.
		StartCoroutine("LockIconClickMessageWindowWait");

		float time = 0.0f;
		// The popup stays up for at most one second, or until a click; for example, a click at 0.4
		// s ends the wait early.
		while(!isMessageWindowPress_ && time < 1f)
		{
			time += Time.deltaTime;
			yield return null;
		}

		StopCoroutine("LockIconClickMessageWindowWait");
		
		yield return StartCoroutine(lockInfoWindow_.DisapperCommonWindowPopUp("out"));

		lockInfoWindow_.transform.localPosition = Vector3.zero;
		isStartLockRoutine_ = false;
	}

	/// <summary>
	/// ロックアイコンメッセージウィンドウが押されるまで待つ.
	/// </summary>
	/// <returns>The message window wait.</returns>
	private IEnumerator LockIconClickMessageWindowWait()
	{
		// The flag is set after any click, which lets lockInfoRoutine end its wait early.
		yield return StartCoroutine (Utility.clickCoroutine());
		isMessageWindowPress_ = true;
	}

	/// <summary>
	/// 鍵ののスプライトを更新.
	/// </summary>
	private void updateLockSprite()
	{
		// State 0 uses "lock_button_02" and any other value uses "lock_button". MakePixelPerfect
		// then resizes the sprite to the new image.
		spriteButton_.normalSprite = is_lock_ == 0 ? "lock_button_02" : "lock_button";
		spriteLockIcon_.spriteName = spriteButton_.normalSprite;

		spriteLockIcon_.MakePixelPerfect();
	}
	
	
	/// <summary>
	/// 詳細を設定
	/// </summary>
	public IEnumerator setDetail( Param.UserCrane crane, bool isHideLockIcon, bool isResult )
	{
		// This master record supplies the name, the slayer list and the rarity below.
		Param_m_crane m_crane = MasterData.getCraneData(crane.m_crane_id);
		
		// キャラ設定
		GameObject cranePrefab = null;
		int modelId = crane.m_crane_id;
		// The ID is zero-padded to three digits, so ID 7 loads a path ending in "crane007".
		yield return Loader.Instance.load<GameObject>( "_Outside/AssetBundle/Crane/crane" + crane.m_crane_id.ToString("D3"), delegate( GameObject obj ){
			cranePrefab = obj;
		});
		
		// If the load yields nothing, model 1 is loaded instead, and modelId follows so
		// MenuInitialize matches the model actually shown.
		if( cranePrefab == null ){
			modelId = 1;
			yield return Loader.Instance.load<GameObject>( "_Outside/AssetBundle/Crane/crane001", delegate( GameObject obj ){
				cranePrefab = obj;
			});
		}
		
		// The model is placed under Crane_root, and every child is moved to the NGUIFrontUI layer.
		craneObj_ = Instantiate( cranePrefab ) as GameObject;
		Utility.setParent( craneObj_, transform_.Find("Crane_root") ,true);
		Utility.setLayerChildAll( craneObj_, "NGUIFrontUI" );
		
		
		Crane craneScript = craneObj_.GetComponent<Crane>();
		craneScript.MenuInitialize( modelId );
		craneScript.SetSelectedInMenu( true );
		
		
		TextMessage textMsg = TextMessage.Instance;
		
		// ぬいぐるみIDを拡張してラベルに設定
		labelId_.text = textMsg.castCtrlCode( textMsg.getMessage( 3155 ), 1, crane.m_crane_id.ToString("D4") );
		
		// ぬいぐるみの名前
		labelName_.text = m_crane.name;

		_m_slayer_list = MasterData.getCraneSlayerData (m_crane.id);
		// The loop runs to the larger of the slayer count and the row count. With 1 row and 3
		// slayers, rows 1 and 2 are cloned. With 3 rows and 1 slayer, rows 1 and 2 are hidden.
		for (int i = 0; i < Mathf.Max(_m_slayer_list.Count, _slayer_icon_list.Count); i++) {
			if(i >= _m_slayer_list.Count){
				_slayer_icon_list[i].obj.SetActive(false);
			}
			else{
				// Each clone copies row 0's parent and scale and sits 50 units higher per index,
				// so i=2 is placed 100 units above row 0. Clones stay in the list for later calls.
				if(i > 0 && i >= _slayer_icon_list.Count){
					GameObject obj_slayer_icon = (GameObject)Instantiate(_slayer_icon_list[0].obj);
					Transform trans_slayer_icon = obj_slayer_icon.transform;
					trans_slayer_icon.parent = _slayer_icon_list[0].trans.parent;
					trans_slayer_icon.localScale =_slayer_icon_list[0].trans.localScale;
					trans_slayer_icon.localPosition = _slayer_icon_list[0].trans.localPosition + Vector3.up * 50 * i;
					_slayer_icon_list.Add(new SlayerIcon(obj_slayer_icon, trans_slayer_icon));
				}

				// The colours are reset to white on every call before the text is set.
				_slayer_icon_list[i].obj.SetActive(true);
				_slayer_icon_list[i].label_type.color = Color.white;
				_slayer_icon_list[i].label_rate.color = Color.white;
				_slayer_icon_list[i].label_x.color = Color.white;

				_slayer_icon_list[i].label_type.text = getSlayerIconStr(_m_slayer_list[i].slayer_type);
				// The rate is a hundredths value formatted by getSlayerIconRateStr, for example
				// 150 becomes "1.50".
				_slayer_icon_list[i].label_rate.text = getSlayerIconRateStr(_m_slayer_list[i].slayer_type, _m_slayer_list[i].slayer_rate);
				_slayer_icon_list[i].label_x.text = GetServer_UserCraneMng.getSlayerStrColor(textMsg.getMessage(3159), _m_slayer_list[i].slayer_type);
				_slayer_icon_list[i].sprite.spriteName = GetServer_UserCraneMng.getSlayerIconName(_m_slayer_list[i].slayer_type, false);
			}
		}

		// レアリティ.
		partsRarity_.setRarity(m_crane.crane_rarity, crane.create_reason_type);
		
		// No compare crane is passed, so the mini panel highlights nothing.
		craneDetailMini_.setDetail(crane);

		// クレーンアイコンを非表示にするか.
		if (isHideLockIcon) {
			lockIconBack_.SetActive(false);
		} else {
			lockIconBack_.SetActive(true);
		}

		// is_lock_start_ keeps the state as loaded, and updateLock compares against it to decide
		// whether a request is needed.
		is_lock_start_ = is_lock_ = crane.is_lock;
		updateLockSprite();

		craneId_ = crane.id;

		if( isResult == false ){
			// Outside the results screen, the crane is recorded as checked in local save data.
			LocalSaveData.Instance.updateCheckedCraneIdAdd( craneId_,true );
		}

		// The local reference to the loaded prefab is cleared before UnloadUnusedAssets runs.
		cranePrefab = null;
		
		yield return Resources.UnloadUnusedAssets();
	}
	
	
	/// <summary>
	/// 入力待ち.
	/// </summary>
	public IEnumerator wait( bool bTap = false )
	{
		// setDetail must have run first, since craneObj_ is the model it spawned.
		Crane craneScript = craneObj_.GetComponent<Crane>();
		craneScript.StartCoroutine( craneScript.MenuUpdate() );
		
		// 画面をタップしたら戻る
		UICamera.onClick = this.OnClick;
		if( bTap == true )
		{
			// With bTap, any click ends the wait.
			yield return StartCoroutine( Utility.clickCoroutine() );
			Sound.Instance.playSe( eSe.c_se2,false,1.0f );
		}
		else
		{
			// The flag is reset so an earlier back press does not end this wait immediately.
			clickedBackButton_ = false;
			while( clickedBackButton_ == false ) yield return 0;
		}
		Sound.Instance.playSe( eSe.c_se2,false,1.0f );
		UICamera.onClick = null;
	}
	
	
	/// <summary>
	/// 終了.
	/// </summary>
	public override void FinalizeParts()
	{
		// The model is destroyed and the lock popup is hidden.
		lockInfoWindow_.gameObject.SetActive(false);
		Destroy( craneObj_ );
	}

	/// <summary>
	/// ロック状態を更新する.
	/// </summary>
	/// <returns>The update lock.</returns>
	public IEnumerator updateLock()
	{
		// No request is sent when the state is unchanged, for example after toggling twice.
		if(is_lock_ == is_lock_start_){
			yield break;
		}

		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		wwwMng.addPostParameter("u_crane_id", craneId_.ToString());
		wwwMng.addPostParameter("is_lock", is_lock_.ToString());
		wwwMng.sendRequest(URL.SET_USER_CRANE_IS_LOCK);

		// The coroutine polls once per frame until the request completes.
		while(wwwMng.isDone() == false) { yield return null; }

		// A negative error code means failure. The error window is shown, then a one-second popup
		// at z -50, and its position is restored. The cached crane keeps its old lock value.
		if(wwwMng.getError() < 0) 
		{
			Transform trans = lockInfoWindow_.transform;
			Vector3 backupPos = trans.localPosition;

			trans.localPosition = new Vector3(0,0,-50);
			yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			lockInfoWindow_.SetWindowMainText("ロックの更新に失敗しました", "");
			yield return StartCoroutine(lockInfoWindow_.AppearCommonWindowPopUp());

			yield return new WaitForSeconds(1);
			yield return StartCoroutine(lockInfoWindow_.DisapperCommonWindowPopUp("out"));

			trans.localPosition = backupPos;
		}
		else
		{
			// On success, the cached user crane takes the new value so later screens show it.
			GetServer_UserCraneMng.GetUserCrane(craneId_).is_lock = is_lock_;
		}
	}
	
	/// <summary>
	/// クリック処理.
	/// </summary>
	private void OnClick( GameObject go )
	{
		// デフォルトのonClick無効
		if(go != null && go.name != "Lock_Button" && go.name != "BackButton" && go.name == "Bg" && isStartLockRoutine_ == false){
			clickedBackButton_ = true;
		}
	}

	/// <summary>
	/// スレイヤータイプ文字.
	/// </summary>
	/// <returns>The slayer icon string.</returns>
	/// <param name="slayer_type">Slayer_type.</param>
	private string getSlayerIconStr(int slayer_type){
		// Slayer types 1 and 2 map to messages 4470 and 4471, coloured per type. Any other type
		// gives an empty string.
		switch(slayer_type){
		case 1: return GetServer_UserCraneMng.getSlayerStrColor(TextMessage.Instance.getMessage(4470), slayer_type);
		case 2: return GetServer_UserCraneMng.getSlayerStrColor(TextMessage.Instance.getMessage(4471), slayer_type);
		default: return string.Empty;
		}
	}

	/// <summary>
	/// スレイヤー倍率.
	/// </summary>
	/// <returns>The slayer icon rate string.</returns>
	/// <param name="slayer_type">Slayer_type.</param>
	/// <param name="slayer_rate">Slayer_rate.</param>
	private string getSlayerIconRateStr(int slayer_type, int slayer_rate){
		// The rate is split into a whole part and two decimals, so 150 becomes "1.50" and 205
		// becomes "2.05".
		string rateStr = (slayer_rate / 100) + "." + (slayer_rate % 100).ToString("00");
		return GetServer_UserCraneMng.getSlayerStrColor(rateStr, slayer_type);
	}
}

/// <summary>
/// クレーンの予定されるステータス表示.
/// </summary>
public class MenuParts_CraneDetailMini : MonoBehaviour 
{
	/// <summary>
	/// This is the length of each display phase in UpdateParameterRoutine.
	/// </summary>
	private const float DRAW_PARAMETER_INTERVAL_SEC = 2f;
		
	/// <summary>
	/// ゲームオブジェクト.
	/// </summary>
	private Transform	transform_;
	
	/// <summary>
	/// Lv.
	/// </summary>
	private UILabel		labelLv_;
		
	/// <summary>
	/// クレーンタイプ.
	/// </summary>
	private UILabel		labelType_;
		
	/// <summary>
	/// HP.
	/// </summary>
	private UILabel		labelHP_;
		
	/// <summary>
	/// 防御力.
	/// </summary>
	private UILabel		labelDef_;
		
	/// <summary>
	/// 回復力.
	/// </summary>
	private UILabel		labelRecovery_;
		
	/// <summary>
	/// 進化レベル.
	/// </summary>
	private int	 		evoLv_;
		
	/// <summary>
	/// パワー.
	/// </summary>
	private UILabel		labelPower_;

	/// <summary>
	/// おもさ.
	/// </summary>
	private UILabel		labelWeight_;
	
	/// <summary>
	/// スキル名.
	/// </summary>
	private UILabel		labelSkillName_;
	
	/// <summary>
	/// スキル詳細.
	/// </summary>
	private UILabel		labelSkillDetail_;

	/// <summary>
	/// The count of evolution steps across the crane's whole chain, set by setDetail.
	/// </summary>
	private int evoLvMax_ = 0;

	/// <summary>
	/// 最大進化レベル.
	/// </summary>
	public int EvoLvMax
	{
		get{ return evoLvMax_; }
	}

	/// <summary>
	/// ステータス表示再帰セットが予約されているか.
	/// </summary>
	private bool isSetParameterReserve_ = false;

	/// <summary>
	/// ユーザークレーン.
	/// </summary>
	private Param.UserCrane uCrane_;

	/// <summary>
	/// 比較用クレーン.
	/// </summary>
	private Param.UserCrane uCompareCrane_;

	/// <summary>
	/// スレイヤー情報リスト.
	/// </summary>
	private List<Param_m_crane_slayer> _slayer_data;


	/// <summary>
	/// The slayer phase swaps these title labels, and each cycle restores them.
	/// </summary>
	private UILabel labelHP_Title_ = null;
	private UILabel labelDeff_Title_ = null;

	/// <summary>
	/// 無効化時.
	/// </summary>
	private void OnDisable()
	{
		// Only a pending reservation is cancelled here, so Update does not start the routine
		// later.
		if(isSetParameterReserve_){
			isSetParameterReserve_ = false;
			StopCoroutine("UpdateParameterRoutine");
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		transform_ = transform;
		isSetParameterReserve_ = false;

		Transform traParam = transform_.Find( "Param" );
		Transform traSkill = transform_.Find( "Crane_Skill/skill" );
			
		// Lv.
		Transform labelLvTransform = transform_.Find("Lv/Label_Lv_before");
		// The Lv and Type labels are optional and null-checked. The other labels must exist, or
		// GetComponent on a null Transform throws.
		if (labelLvTransform != null) 
		{
			labelLv_   = labelLvTransform.GetComponent<UILabel>();
		}

		// クレーンタイプ.
		Transform labelTypeTransform = traParam.Find ("label_Crane_Type");
		if (labelTypeTransform != null) 
		{
			labelType_ = labelTypeTransform.GetComponent<UILabel>();
		}

		// ステータス表示.
		labelHP_       = traParam.Find("01/Label_HP_Num").GetComponent<UILabel>();
		labelDef_      = traParam.Find("01/Label_Guard_Num").GetComponent<UILabel>();
		labelRecovery_ = traParam.Find("01/Label_Cure_Num").GetComponent<UILabel>();
		labelPower_    = traParam.Find("02/Label_Power_Num").GetComponent<UILabel>();
		labelWeight_   = traParam.Find("02/Label_Weight_Num").GetComponent<UILabel>();

		labelHP_Title_    = traParam.Find("01/Label_HP").GetComponent<UILabel>();
		labelDeff_Title_  = traParam.Find("01/Label_Guard").GetComponent<UILabel>();

		// スキル表示.
		labelSkillName_    = traSkill.Find("skill_name_Label").GetComponent<UILabel>();
		labelSkillDetail_  = traSkill.Find("skill_Detail_Label").GetComponent<UILabel>();
	}

	/// <summary>
	/// 進化アイコンのUpdate
	/// </summary>
	/// <param name="crane">クレーン</param>
	/// <param name="compare_crane">比較用クレーン</param>
	public void setDetail( Param.UserCrane crane, Param.UserCrane compare_crane = null )
	{
		TextMessage textMsg = TextMessage.Instance;

		Transform evo_Icon = transform_.Find ("Evo_Icon");
		
		// Both cranes are kept for UpdateParameterRoutine, which reads them when it starts.
		uCrane_ = crane;
		uCompareCrane_ = compare_crane;
			
		if( uCrane_ != null )
		{
			Param_m_crane m_crane = MasterData.getCraneData( crane.m_crane_id );
			Param_m_crane_rarity m_rarity = MasterData.getCraneRarityData( m_crane.crane_rarity );
			// The plain values are shown at once. The routine later rewrites them with highlight
			// colours.
			CalcedUserCraneParam param = GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, m_crane);

			// calcEvoLv counts earlier forms, and calcEvoLvMax continues from there through later
			// forms. In a chain A→B→C, B gets evoLv_ 1 and evoLvMax_ 2.
			evoLv_ = 0;
			calcEvoLv (m_crane.prev_crane_id);

			evoLvMax_ = evoLv_;
			calcEvoLvMax (m_crane.id);

			if( labelLv_ != null )
			{
				labelLv_.text = textMsg.castCtrlCode( textMsg.castCtrlCode( textMsg.getMessage( 3152 ), 1, crane.lv.ToString() ), 2, m_rarity.max_lv.ToString() );
			}
				
			if( labelType_ != null )
			{
				// The type and arm type are message offsets from 4360 and 4370, filled into
				// message 4357 as control codes 1 and 2.
				string type_name = textMsg.getMessage(4360 + m_crane.crane_type);
				string arm_type_name = textMsg.getMessage(4370 + m_crane.crane_arm_type);

				labelType_.text = textMsg.castCtrlCode( textMsg.castCtrlCode( textMsg.getMessage( 4357 ), 1, type_name ), 2, arm_type_name );
			}
				
			labelHP_.text       = param.calced_hp.ToString();
			labelDef_.text      = param.calced_def.ToString();
			labelRecovery_.text = param.calced_recovery.ToString();
			labelPower_.text    = param.calced_power.ToString();
			labelWeight_.text   = param.calced_weight.ToString();

			_slayer_data = MasterData.getCraneSlayerData(m_crane.id);

			Param_m_crane_skill m_skill = null;
			if( m_crane != null ){
				m_skill = MasterData.getCraneSkillData( m_crane.m_crane_skill_id );
			}

			// スキル情報が見つからないときは、No Skill表示.
			if( m_skill == null ){
				m_skill = MasterData.getCraneSkillData( 1 );
			}
				
			labelSkillName_.text    = m_skill.name;
			labelSkillDetail_.text  = m_skill.description;
				
			if( evo_Icon != null )
			{
				evo_Icon.Find( "Icon_01" ).GetComponent<UISprite>().spriteName = "Crane_Evo_01_On";
			}
		}
		else
		{
			// A null crane shows dashes and zero evolution. Reservation still happens, and the
			// routine then only idles.
			evoLvMax_ = evoLv_ = 0;

			if( labelLv_ != null )
			{
				labelLv_.text = textMsg.castCtrlCode( textMsg.castCtrlCode( textMsg.getMessage( 3152 ), 1, "- " ), 2, "- " );
			}
				
			if( labelType_ != null )
			{
				string type_name = "-";
				string arm_type_name = "-";
				
				labelType_.text = textMsg.castCtrlCode( textMsg.castCtrlCode( textMsg.getMessage( 4357 ), 1, type_name ), 2, arm_type_name );
			}

			labelHP_.text       = "-";
			labelDef_.text      = "-";
			labelRecovery_.text = "-";
			labelPower_.text    = "-";
			labelWeight_.text   = "-";

			labelSkillName_.text    = "-";
			labelSkillDetail_.text  = "-";

			if( evo_Icon != null )
			{
				evo_Icon.Find( "Icon_01" ).GetComponent<UISprite>().spriteName = "Crane_Evo_01_Off";
			}
		}
		
		if( evo_Icon != null )
		{
			// Icons 2 and 3 and their backs appear when the chain has at least 1 or 2 steps. They
			// are lit when the crane is at least at that step, for example evoLv_ 1 with evoLvMax_
			// 2 shows Icon_03 unlit.
			evo_Icon.Find( "Icon_02" ).gameObject.SetActive( evoLvMax_ >= 1 );
			evo_Icon.Find( "Icon_03" ).gameObject.SetActive( evoLvMax_ >= 2 );

			evo_Icon.Find( "Back_1to2" ).gameObject.SetActive( evoLvMax_ >= 1 );
			evo_Icon.Find( "Back_1to3" ).gameObject.SetActive( evoLvMax_ >= 2 );

			evo_Icon.Find( "Icon_02" ).GetComponent<UISprite>().spriteName = ( evoLv_ >= 1 )? ( "Crane_Evo_02_On" ) : ( "Crane_Evo_02_Off" );
			evo_Icon.Find( "Icon_03" ).GetComponent<UISprite>().spriteName = ( evoLv_ >= 2 )? ( "Crane_Evo_03_On" ) : ( "Crane_Evo_03_Off" );
		}

		// ステータス表示を予約
		isSetParameterReserve_ = true;
	}

	/// <summary>
	/// 進化レベル算出.
	/// </summary>
	/// <param name="prev_crane_id">Param_m_crane.prev_crane_id.</param>
	private void calcEvoLv(int prev_crane_id)
	{
		// The recursion ends when the previous ID has no master record.
		Param_m_crane prev_crane_data = MasterData.getCraneData (prev_crane_id);
		if (prev_crane_data != null) {
			evoLv_ ++;
			calcEvoLv(prev_crane_data.prev_crane_id);
		}
	}

	/// <summary>
	/// 進化レベル最大算出.
	/// </summary>
	/// <param name="crane_id">Param_m_crane.id.</param>
	private void calcEvoLvMax(int crane_id)
	{
		// This looks up the crane whose previous form is crane_id, stepping forward one form per
		// call.
		Param_m_crane prev_crane_data = MasterData.getCraneDataFromPrevId (crane_id);
		if (prev_crane_data != null) {
			evoLvMax_ ++;
			calcEvoLvMax(prev_crane_data.id);
		}
	}


	
	//----------- Coroutine ------------

	private void Update()
	{
		// A reservation waits until the object is active. The routine is then restarted, replacing
		// any running cycle.
		if( isSetParameterReserve_ == true && gameObject.activeInHierarchy == true )
		{
			// ステータス表示
			StopCoroutine( "UpdateParameterRoutine" );
			StartCoroutine( "UpdateParameterRoutine" );

			isSetParameterReserve_ = false;
		}
	}
	
	/// <summary>
	/// ステータス表示の更新
	/// </summary>
	private IEnumerator UpdateParameterRoutine()
	{
		TextMessage textMsg = TextMessage.Instance;
		Param_m_crane m_crane = null;
		CalcedUserCraneParam calcedParam = null;

		// 表示するステータスの色
		string colorCode_hp = string.Empty;
		string colorCode_def = string.Empty;
		string colorCode_recovery = string.Empty;
		string colorCode_power = string.Empty;
		string colorCode_weight = string.Empty;
		
		Param_m_crane compare_m_crane = null;
		CalcedUserCraneParam compare_calcedParam = null;

		// ユーザークレーン情報がある場合はステータスを再表示する
		if (uCrane_ != null) 
		{
			// Values and colours are computed once per start, so later changes take effect only
			// after setDetail reserves again.
			m_crane = MasterData.getCraneData( uCrane_.m_crane_id );
			calcedParam = GetServer_UserCraneMng.CalcUserCraneParam( uCrane_.lv, m_crane );
			
			if (uCompareCrane_ != null) 
			{
				compare_m_crane = MasterData.getCraneData( uCompareCrane_.m_crane_id );
				compare_calcedParam = GetServer_UserCraneMng.CalcUserCraneParam( uCompareCrane_.lv, compare_m_crane );
				
				// A stat is highlighted when this crane's total beats the compare crane's, with
				// negative extend values counted as 0. For example, 500+50 beats 520+0.
				string highlightColor = textMsg.getColorCode("[Yellow]"); // 比較用クレーンより数値が高い場合に使用するカラーコード
				

				// ステータスの上昇値も含んだ最終値を比べる
				if (calcedParam.calced_hp + Mathf.Max(uCrane_.extend_hp, 0) 
				    > compare_calcedParam.calced_hp + Mathf.Max(uCompareCrane_.extend_hp, 0)) 
				{
					colorCode_hp = highlightColor;
				}
				
				if (calcedParam.calced_def + Mathf.Max(uCrane_.extend_def, 0) 
				    > compare_calcedParam.calced_def + Mathf.Max(uCompareCrane_.extend_def, 0)) 
				{
					colorCode_def = highlightColor;
				}
				
				if (calcedParam.calced_recovery + Mathf.Max(uCrane_.extend_recovery, 0)
				    > compare_calcedParam.calced_recovery + Mathf.Max(uCompareCrane_.extend_recovery, 0)) 
				{
					colorCode_recovery = highlightColor;
				}
				
				if (calcedParam.calced_power + Mathf.Max(uCrane_.extend_catch, 0) 
				    > compare_calcedParam.calced_power + Mathf.Max(uCompareCrane_.extend_catch, 0)) 
				{
					colorCode_power = highlightColor;
				}
				
				if (calcedParam.calced_weight + Mathf.Max(uCrane_.extend_weight, 0)
				   > compare_calcedParam.calced_weight + Mathf.Max(uCompareCrane_.extend_weight, 0)) 
				{
					colorCode_weight = highlightColor;
				}
			}
		}

		// スレイヤー情報.
		Param_m_crane_slayer hp_slayer = null;
		Param_m_crane_slayer deff_slayer = null;
		if(_slayer_data != null){
			// Find returns the first entry of that type, or null.
			hp_slayer = _slayer_data.Find(a => a.slayer_type == 1);
			deff_slayer = _slayer_data.Find(a => a.slayer_type == 2);
		}

		// Each cycle lasts 2 s of base stats, then 2 s of bonus values, then 2 s of slayer values
		// if any slayer exists. With no crane, it yields every frame.
		while (true)
		{
			// ステータスの修正値が2秒間、再度ステータス表示→ステータスの修正値が2秒間・・・の繰り返し表示
			if( uCrane_ != null )
			{
				// ステータスの表示を更新する
				labelHP_Title_.text    = textMsg.getMessage( 4352 );
				// The titles are restored because the slayer phase of the previous cycle may have
				// changed them.
				labelDeff_Title_.text  = textMsg.getMessage( 4353 );
				labelHP_.text       = colorCode_hp + calcedParam.calced_hp.ToString();
				labelDef_.text      = colorCode_def + calcedParam.calced_def.ToString();
				labelRecovery_.text = colorCode_recovery + calcedParam.calced_recovery.ToString();
				labelPower_.text    = colorCode_power + calcedParam.calced_power.ToString();
				labelWeight_.text   = colorCode_weight + calcedParam.calced_weight.ToString();

				// ２秒表示.
				yield return new WaitForSeconds( DRAW_PARAMETER_INTERVAL_SEC );
				
				// 付加ステータスかっこつき表示
				string paramMsg = textMsg.getMessage( 4455 );
				// Bonuses are filled into message 4455 as control code 1, with negative values
				// shown as 0.
				labelHP_.text       = colorCode_hp + textMsg.castCtrlCode( paramMsg, 1, Mathf.Max(uCrane_.extend_hp,0).ToString() );
				labelDef_.text      = colorCode_def + textMsg.castCtrlCode( paramMsg, 1, Mathf.Max(uCrane_.extend_def,0).ToString() );
				labelRecovery_.text = colorCode_recovery + textMsg.castCtrlCode( paramMsg, 1, Mathf.Max(uCrane_.extend_recovery,0).ToString() );
				labelPower_.text    = colorCode_power + textMsg.castCtrlCode( paramMsg, 1, Mathf.Max(uCrane_.extend_catch,0).ToString() );
				labelWeight_.text   = colorCode_weight + textMsg.castCtrlCode( paramMsg, 1, Mathf.Max(uCrane_.extend_weight,0).ToString() );

				yield return new WaitForSeconds( DRAW_PARAMETER_INTERVAL_SEC );

				if(hp_slayer != null || deff_slayer != null){
					// スレイヤー時.

					if(hp_slayer != null){
						// The slayer value is (base + bonus) × rate / 100, truncated. For example,
						// (1000+200)×150/100 gives 1800.
						int slayer_hp = (int)((calcedParam.calced_hp + Mathf.Max(uCrane_.extend_hp, 0)) * (float)hp_slayer.slayer_rate / 100);
						labelHP_.text = textMsg.castColorCode( "[Yellow]" + slayer_hp.ToString() );
						labelHP_Title_.text    = textMsg.getMessage( 4480 );
					}
					else{
						// A crane with only a defence slayer keeps its normal HP text and title.
						labelHP_.text = colorCode_hp + calcedParam.calced_hp.ToString();
						labelHP_Title_.text = textMsg.getMessage( 4352 );
					}

					if(deff_slayer != null){
						int slayer_deff = (int)((calcedParam.calced_def + Mathf.Max(uCrane_.extend_def, 0)) * (float)deff_slayer.slayer_rate / 100);
						labelDef_.text = textMsg.castColorCode( "[Yellow]" + slayer_deff.ToString() );
						labelDeff_Title_.text    = textMsg.getMessage( 4481 );
					}
					else{
						labelDef_.text = colorCode_def + calcedParam.calced_def.ToString();
						labelDeff_Title_.text  = textMsg.getMessage( 4353 );
					}

					// The remaining stats return to their base values during the slayer phase.
					labelRecovery_.text = colorCode_recovery + calcedParam.calced_recovery.ToString();
					labelPower_.text    = colorCode_power + calcedParam.calced_power.ToString();
					labelWeight_.text   = colorCode_weight + calcedParam.calced_weight.ToString();

					// ２秒表示.
					yield return new WaitForSeconds( DRAW_PARAMETER_INTERVAL_SEC );
				}
			}
			else
			{
				// ぬいぐるみの情報がないステータスはスキップ
				yield return null;
			}
		}
	}
}
