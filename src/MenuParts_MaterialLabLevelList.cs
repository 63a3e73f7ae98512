/*
 * Shows the material lab's fixed list of combine levels, one prebuilt row per master combine-list
 * record, and reports the chosen record to a registered callback. Initialize binds the grid
 * children named Lv01, Lv02 and so on to master records and hides the children left over.
 * StartMatLabLevelList lays out the rows and slides in as many as the user's lab level allows.
 * StartMoveScroll animates the scroll position through iTween while input is blocked.
 * EndMatLabLevelList slides the rows out but keeps them for the next start, and MyOnClick passes a
 * visible row's record to the callback set with SetButtonCB_ChoiceLevelList.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MaterialLabLevelList : MenuPartsBase {

	/// <summary>
	/// Delay between starting one row's animation and the next.
	/// </summary>
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;	// リストの表示間隔時間

	private UnityEngine.Transform	transform_;					// とらんすふぉーむ
	private UIScrollView			listScrollView_;			// 進化素材リストのアタッチされているScrollViewコンポーネント参照変数
	private UIGrid					gridScrollDraggable_;		// 進化素材リストのアタッチされているGridコンポーネント参照変数
	private UISprite[]				scrollBarSprites_;			// スクロールバーのUIスプライトコンポーネント

	// スロット用コールバック
	public delegate void ButtonCB_ChoiceCreateLv(Param_m_material_combine_list m_comb_list);		// 生成レベル選択の設定後に呼ばれるコールバック
	/// <summary>
	/// Null until SetButtonCB_ChoiceLevelList runs; clicks are ignored while it is null.
	/// </summary>
	private ButtonCB_ChoiceCreateLv choiceCreateLv;

	private GameObject				objButton_EvoStoneCreate_;	// 「進化薬をつくる」ボタン生成メモリ
	private GameObject				objButton_EvoStoneList_;	// 「進化薬リストへ」ボタン生成メモリ

	/// <summary>
	/// True from StartMoveScroll until its iTween completes.
	/// </summary>
	public bool isScrollAutoMove_;

	// リストの素材生成可能一覧タイトルTIPのデータ
	private class MatLevelTipData{
		public GameObject	objMatTipRoot_;
		public TweenPosition		tweenPosIn_;
		public TweenPosition		tweenPosOut_;
		public TweenAlpha			tweenAlphaIn_;
		public TweenAlpha			tweenAlphaOut_;
		public UILabel				labelLevel_;
		public UILabel				labelMoney_;
		public UILabel				labelMatSrc_;
		public UILabel				labelMatDist_;

		/// <summary>
		/// The label templates are saved before substitution, so the original text with its control
		/// codes is kept.
		/// </summary>
		public string				msgSrc_Level_;
		public string				msgSrc_Bell_;
		public string				msgSrc_MatSrc_;
		public string				msgSrc_MatDist_;

		public Param_m_material_combine_list	m_MatLabCombList_;
	}
	/// <summary>
	/// Built once in Initialize from rows that already exist in the scene. Unlike in the create
	/// list, these rows are never destroyed.
	/// </summary>
	private MatLevelTipData[] matCreateTipData_;			// マテリアルラボ生成のレベルリストTIPデータ配列

	/// <summary>
	/// Number of rows that StartMatLabLevelList makes visible.
	/// </summary>
	private int userMaterialLabLevel_;

	// レベルTIPを作る
	private MatLevelTipData CreateMatTipData( GameObject tipRoot, Param_m_material_combine_list matlist ){
		MatLevelTipData data = new MatLevelTipData();
		UnityEngine.Transform transform = tipRoot.transform;
		data.objMatTipRoot_		= tipRoot;
		data.labelLevel_		= transform.FindChild("BG/Label/Lv").GetComponent<UILabel>();
		data.labelMoney_		= transform.FindChild("BG/Label/Money").GetComponent<UILabel>();
		data.labelMatSrc_		= transform.FindChild("BG/Label/Before").GetComponent<UILabel>();
		data.labelMatDist_		= transform.FindChild("BG/Label/After").GetComponent<UILabel>();
		data.msgSrc_Level_		= data.labelLevel_.text;
		data.msgSrc_Bell_		= data.labelMoney_.text;
		data.msgSrc_MatSrc_		= data.labelMatSrc_.text;
		data.msgSrc_MatDist_	= data.labelMatDist_.text;

		data.m_MatLabCombList_	= matlist;

		// Control code 1 in each saved template is filled with the lab level, the bell cost, the
		// source material name and the result material name.
		data.labelLevel_.text	= TextMessage.Instance.castCtrlCode(data.msgSrc_Level_,1,data.m_MatLabCombList_.m_material_lab_lv.ToString());
		data.labelMoney_.text	= TextMessage.Instance.castCtrlCode(data.msgSrc_Bell_,1,data.m_MatLabCombList_.consume_bell.ToString());
		data.labelMatSrc_.text	= TextMessage.Instance.castCtrlCode(data.msgSrc_MatSrc_,1,data.m_MatLabCombList_.source_material_name);
		data.labelMatDist_.text	= TextMessage.Instance.castCtrlCode(data.msgSrc_MatDist_,1,data.m_MatLabCombList_.combined_material_name);

		{	// TweenPosition取得
			// Tweens are found by group name. Each row must carry both "slide_in" and "slide_out"
			// tweens, because the slide coroutines use them without null checks.
			TweenPosition[] tps = tipRoot.GetComponents<TweenPosition>();
			foreach( TweenPosition tmpPos in tps ){
				if( tmpPos.tweenGroupName == "slide_in" ){
					data.tweenPosIn_	= tmpPos;
				}
				if( tmpPos.tweenGroupName == "slide_out" ){
					data.tweenPosOut_	= tmpPos;
				}
			}
			// TweenAlpha取得
			TweenAlpha[] tas = tipRoot.GetComponents<TweenAlpha>();
			foreach( TweenAlpha tmpAlpha in tas ){
				if( tmpAlpha.tweenGroupName == "slide_in" ){
					data.tweenAlphaIn_	= tmpAlpha;
				}
				if( tmpAlpha.tweenGroupName == "slide_out" ){
					data.tweenAlphaOut_	= tmpAlpha;
				}
			}
		}

		return data;
	}

	// 初期化
	public override void Initialize(){
		// Repeated calls return at once, so rows are bound to master data only on the first call.
		if( isInit_ ){ return; }
		transform_ = this.transform;
		{	// スクロールビューコンポーネント検索
			listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
			gridScrollDraggable_ = transform_.FindChild("ScrollView/Draggable").GetComponent<UIGrid>();
			scrollBarSprites_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();
		}
		{	// リストデータを先に読み込む
			Param_m_material_combine_list[] matlist = MasterData.getMatLabCombineList();
			UnityEngine.Transform grid_trans = gridScrollDraggable_.transform;
			// The length is the smaller of the master record count and the number of grid
			// children. Five records and seven children give five entries, and children 5 and 6
			// are hidden below.
			matCreateTipData_ = new MatLevelTipData[Mathf.Min(matlist.Length, grid_trans.childCount)];
			// リストのレベルTIPでマスタの個数と見た目の個数が合わなかった時の調整
			for( int i = 0; i < grid_trans.childCount; ++i ){
				if( matCreateTipData_.Length > i ){
					// リストデータの数だけ生成
					matCreateTipData_[i] = CreateMatTipData(transform_.FindChild("ScrollView/Draggable/Lv"+(i+1).ToString("00")).gameObject,matlist[i]);
					// MyOnClick later finds the row by comparing the clicked object with these
					// roots.
					Utility.setupButtonWithArgument(matCreateTipData_[i].objMatTipRoot_, true, eButtonTrigger.Click, this, null);
				}else{
					grid_trans.GetChild(i).gameObject.SetActive(false);
				}
			}
		}
		isInit_ = true;
	}
	
	// Partsの初期化
	public override IEnumerator InitializeParts(Hashtable args) {
		// Hides the scroll bar and the part, then waits for global input to be enabled.
		Initialize();

		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = false;
		}
		this.gameObject.SetActive(false);
		while( !Input.enable ){
			yield return 0;
		}
	}
	// 移動処理
	public void StartMoveScroll( float to_y ){
		// Input stays blocked and isScrollAutoMove_ stays true until iTweenOnCompleteScroll runs.
		Input.enable = false;
		isScrollAutoMove_ = true;
		// iTween moves the value from 0 to to_y over 1 second with cubic easing and calls
		// iTweenOnUpdateScroll at each step. The scroll therefore always starts from the top, not
		// from the current position.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", to_y, "time", 1f, "onupdate", "iTweenOnUpdateScroll","oncomplete","iTweenOnCompleteScroll","easetype",iTween.EaseType.easeInOutCubic));
	}
	private void iTweenOnUpdateScroll( float val ){
		// NGUI drag amounts run from 0 to 1, so to_y is expected to lie in that range.
		listScrollView_.SetDragAmount(0,val,true);
	}
	private void iTweenOnCompleteScroll(){
		Input.enable = true;
		isScrollAutoMove_ = false;
	}

	// マテリアルラボのメインメニュー開始
	public IEnumerator StartMatLabLevelList(){
		// Input stays blocked until every visible row has slid in and the scroll bar is back.
		Input.enable = false;
		this.gameObject.SetActive(true);
		listScrollView_.SetDragAmount(0,0,true);	// 一度表示位置を調整する

		// When CheckTutorialPlayed(15) returns false, the level is fixed at 7 instead of the
		// stored lab level.
		if( GetServer_UserDataMng.CheckTutorialPlayed(15) ){
			userMaterialLabLevel_ = GetServer_UserBaseMng.GetUserBase().material_lab_lv;
		}else{
			userMaterialLabLevel_ = 7;
		}
		Debug.Log("マテリアルラボのレベル = "+userMaterialLabLevel_);
			
		float cellHeight = gridScrollDraggable_.cellHeight;
		{	// それぞれの進化可能一覧Tipの位置を調整
			Vector3 reposition = new Vector3(0,0,0);
			for( int i = 0; i < matCreateTipData_.Length; ++i ){
				// With cellHeight 120, row 3 sits at y = -360.
				reposition.y = -cellHeight*i;
				matCreateTipData_[i].objMatTipRoot_.transform.localPosition = reposition;
			}
		}
		{	// 正しい位置に調整したTipのPositionTweenパラメータ調整
			for( int i = 0; i < matCreateTipData_.Length; ++i ){
				UnityEngine.Transform rootTrans = matCreateTipData_[i].objMatTipRoot_.transform;
				// The slide-in keeps its x range but aims at the row's own y. Every row is then
				// hidden until its turn comes.
				matCreateTipData_[i].tweenPosIn_.to		= new Vector3(matCreateTipData_[i].tweenPosIn_.to.x,rootTrans.localPosition.y,0);
				matCreateTipData_[i].tweenPosIn_.from	= new Vector3(matCreateTipData_[i].tweenPosIn_.from.x,rootTrans.localPosition.y,0);
				matCreateTipData_[i].objMatTipRoot_.SetActive(false);
			}
		}
		gridScrollDraggable_.gameObject.SetActive(true);

		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			// Rows are shown in order, and the loop stops at the first index that is not below the
			// level. Level 3 shows rows 0 to 2 only, and the rest stay hidden and cannot be
			// clicked.
			if( i < userMaterialLabLevel_ ){
				matCreateTipData_[i].objMatTipRoot_.SetActive(true);
			}else{
				break;
			}
			matCreateTipData_[i].tweenAlphaIn_.enabled		=
			matCreateTipData_[i].tweenPosIn_.enabled		= true;
			matCreateTipData_[i].tweenAlphaIn_.ResetToBeginning();
			matCreateTipData_[i].tweenPosIn_.ResetToBeginning();
			matCreateTipData_[i].tweenAlphaIn_.PlayForward();
			matCreateTipData_[i].tweenPosIn_.PlayForward();
			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}
		// A final 0.2 s lets the last row's tweens run before the scroll bar and input return.
		yield return new WaitForSeconds(0.2f);
		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = true;
		}
		Input.enable = true;
		yield break;
	}

	IEnumerator StartMonsterListSelectSlideOutAnimation(){
		Input.enable = false;
		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = false;
		}
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			UnityEngine.Transform rootTrans = matCreateTipData_[i].objMatTipRoot_.transform;
			matCreateTipData_[i].tweenPosOut_.to	= new Vector3(matCreateTipData_[i].tweenPosOut_.to.x,rootTrans.localPosition.y,0);
			matCreateTipData_[i].tweenPosOut_.from	= new Vector3(matCreateTipData_[i].tweenPosOut_.from.x,rootTrans.localPosition.y,0);
		}

		// Rows at or beyond the user's level are hidden and skipped, so only visible rows animate
		// out, last row first.
		for( int i = matCreateTipData_.Length-1; i > -1; --i ){
			if( matCreateTipData_[i].objMatTipRoot_.activeSelf ){
				matCreateTipData_[i].tweenPosOut_.worldSpace = false;

				matCreateTipData_[i].tweenAlphaOut_.enabled		=
				matCreateTipData_[i].tweenPosOut_.enabled		= true;

				matCreateTipData_[i].tweenAlphaOut_.ResetToBeginning();
				matCreateTipData_[i].tweenAlphaOut_.PlayForward();
				matCreateTipData_[i].tweenPosOut_.ResetToBeginning();
				matCreateTipData_[i].tweenPosOut_.PlayForward();
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}
		// Rows stay in place after the slide-out so StartMatLabLevelList can reuse them; the whole
		// part is deactivated instead.
		yield return new WaitForSeconds(0.2f);
		Input.enable = true;
		this.gameObject.SetActive(false);
		yield break;
	}

	// マテリアルラボを終了する
	public IEnumerator EndMatLabLevelList(){
		yield return StartCoroutine(StartMonsterListSelectSlideOutAnimation());
	}

	// 進化可能一覧Tipを選択されたときの判定
	private void MyOnClick( GameObject arg ){
		int type = -1;
		// 選択されたTipの番号を判定
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			// Only visible rows can match, so rows beyond the user's level never reach the
			// callback.
			if( matCreateTipData_[i].objMatTipRoot_.activeSelf && matCreateTipData_[i].objMatTipRoot_ == arg ){
				type = i;
				break;
			}
		}
		Debug.Log("選択された生成レベル = "+type);

		if( choiceCreateLv != null && type > -1 ){
			// Passes the master record that was bound to this row in Initialize.
			choiceCreateLv(matCreateTipData_[type].m_MatLabCombList_);
		}
	}

	// ボタン押下CBを登録する
	public void SetButtonCB_ChoiceLevelList( ButtonCB_ChoiceCreateLv method ){
		choiceCreateLv = method;
	}

	// Partsの終了
		public override void FinalizeParts() {
	}
}
