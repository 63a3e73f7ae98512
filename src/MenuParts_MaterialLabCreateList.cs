/*
 * Builds and animates a scrolling list of material combinations for one chosen combine list. Each
 * tip shows the source stone and the amount needed next to the resulting stone, with the counts
 * the user owns. Initialize finds the scroll view and loads the tip prefab once.
 * StartMatLabCreateList then instantiates one tip per detail record through CreateMatTipData, lays
 * the tips out and slides them in. A click goes through MyOnClick to the callback set with
 * SetButtonCB_ChoiceCreateList. EndMatLabCreateList slides the tips out and destroys them, and
 * FinalizeParts destroys any tips still present.
 */
using System;
using UnityEngine;
using System.Collections;

public class MenuParts_MaterialLabCreateList : MenuPartsBase {

	/// <summary>
	/// Delay between starting one tip's slide and the next. Ten tips take 0.375 s, plus a final 0.2
	/// s wait.
	/// </summary>
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;	// リストの表示間隔時間

	private GameObject				objListTipResource_;		// リストTIPのリソース
	private UnityEngine.Transform	transform_;					// とらんすふぉーむ
	private UIScrollView			listScrollView_;			// 進化素材リストのアタッチされているScrollViewコンポーネント参照変数
	private UIGrid					gridScrollDraggable_;		// 進化素材リストのアタッチされているGridコンポーネント参照変数
	private UISprite[]				scrollBarSprites_;			// スクロールバーのUIスプライトコンポーネント
	/// <summary>
	/// Set by StartMatLabCreateList before any tip is built, because CreateMatTipData reads its
	/// consume_bell.
	/// </summary>
	private Param_m_material_combine_list	m_currentCombList_;		// 現在のマテリアルラボで編集中のリストレコード
	/// <summary>
	/// Refreshed in StartMatLabCreateList before the tips are built. CreateMatTipData compares its
	/// bell_now with the list's bell cost.
	/// </summary>
	private Param.UserData			userData_;					// ユーザデータ

	// スロット用コールバック
	public delegate void ButtonCB_ChoiceCreateLIst(Param_m_material_combine_list_detail m_ditail, eMaterialLab_FailedType failedType);	// 生成詳細情報選択後のコールバック
	/// <summary>
	/// Null until SetButtonCB_ChoiceCreateList is called; clicks are ignored while it is null.
	/// </summary>
	private ButtonCB_ChoiceCreateLIst choiceCreateRecipe;

	// リストの素材生成可能一覧タイトルTIPのデータ
	private class MatCreateTipData{
		public GameObject			objMatTipRoot_;
		public GameObject			objFade_;
		public TweenPosition		tweenPosIn_;
		public TweenPosition		tweenPosOut_;
		public TweenAlpha			tweenAlphaIn_;
		public TweenAlpha			tweenAlphaOut_;
		public UILabel				labelSrcItemName_;
		public UILabel				labelDestItemName_;
		public UILabel				labelSrcNeedNum_;
		public UILabel				labelSrcHaveNum_;
		public UILabel				labelDestHaveNum_;
		public UISprite				spriteSrcItem_;
		public UISprite				spriteDestItem_;
		public Param_m_material_combine_list_detail	m_MatLabCombDitail_;
		public Param_m_material_combine_recipe[]	m_MatLabCombRecipe_;

		/// <summary>
		/// Type_None when every check in CreateMatTipData passes; otherwise the last check that
		/// failed.
		/// </summary>
		public eMaterialLab_FailedType	failedType_;
	}
	/// <summary>
	/// One entry per detail record given to StartMatLabCreateList, in the same order as the grid
	/// rows. It is null before the first start and after a slide-out or FinalizeParts.
	/// </summary>
	private MatCreateTipData[] matCreateTipData_;				// 進化リストのアイテムTIPデータ配列

	// 生成TIP情報を作る
	private MatCreateTipData CreateMatTipData( GameObject tipRoot, Param_m_material_combine_list_detail ditail ){

		// Only the first recipe entry is used below, for both the source stone and the amount
		// needed, so the recipe array must not be empty.
		Param_m_material_combine_recipe[] recipe = MasterData.getMatLabCombineRecipe(ditail);

		MatCreateTipData data = new MatCreateTipData();
		UnityEngine.Transform transform = tipRoot.transform;
		data.objMatTipRoot_		= tipRoot;
		data.objFade_			= transform.FindChild("BG/Fade").gameObject;
		data.labelSrcItemName_	= transform.FindChild("BG/Label/Before/ItemName").GetComponent<UILabel>();
		data.labelDestItemName_	= transform.FindChild("BG/Label/After/ItemName").GetComponent<UILabel>();
		data.labelSrcNeedNum_	= transform.FindChild("BG/Label/Before/need").GetComponent<UILabel>();
		data.labelSrcHaveNum_	= transform.FindChild("BG/Label/Before/have").GetComponent<UILabel>();
		data.labelDestHaveNum_	= transform.FindChild("BG/Label/After/have").GetComponent<UILabel>();
		data.spriteSrcItem_		= transform.FindChild("BG/Jewel/Tex_01").GetComponent<UISprite>();
		data.spriteDestItem_	= transform.FindChild("BG/Jewel/Tex_02").GetComponent<UISprite>();

		data.m_MatLabCombRecipe_	= recipe;
		data.m_MatLabCombDitail_	= ditail;

		// データ埋め[上]
		Param_m_evolution_stone es_src = MasterData.getEvoStoneData(data.m_MatLabCombRecipe_[0].object_id);
		// Sprite names pad the stone id to two digits, so id 7 becomes "item_07". MakePixelPerfect
		// then resizes the sprite to its atlas size.
		data.spriteSrcItem_.spriteName = "item_"+es_src.id.ToString("00");
		data.spriteSrcItem_.MakePixelPerfect();
		data.labelSrcItemName_.text	= es_src.name;
		// データ埋め[下]
		Param_m_evolution_stone es_dest = MasterData.getEvoStoneData(MasterData.getIncentiveFromId(data.m_MatLabCombDitail_.m_incentive_id).object_id);
		data.spriteDestItem_.spriteName = "item_"+es_dest.id.ToString("00");
		data.spriteDestItem_.MakePixelPerfect();
		data.labelDestItemName_.text = es_dest.name;

		// データ判定
		Param.UEvolutionItem ue_src	= GetServer_UserItemMng.GetUserItemEvolutionFromId(es_src.id);
		Param.UEvolutionItem ue_dest = GetServer_UserItemMng.GetUserItemEvolutionFromId(es_dest.id);

		// どの理由で操作が実行できないか判断
		data.failedType_ = eMaterialLab_FailedType.Type_None;
		if( ue_src.num < data.m_MatLabCombRecipe_[0].num ){
			data.objFade_.SetActive(true);
			data.failedType_ = eMaterialLab_FailedType.Type_SrcItemShortage;

			// 足りていないので、文字色を変更する
			data.labelSrcHaveNum_.text = data.labelSrcHaveNum_.text.Replace("%CTRL01%",TextMessage.Instance.colorCodePairs[0].code+"%CTRL01%");
			data.labelSrcHaveNum_.text += "[-]";
		}

		// ベル不足
		if( userData_.bell_now < m_currentCombList_.consume_bell ){
			data.objFade_.SetActive(true);
			data.failedType_ = eMaterialLab_FailedType.Type_BellShortage;
		}

		// 素材の所持数が999あるため、作れない
		if( ue_dest.num == 999 ){
			data.objFade_.SetActive(true);
			data.failedType_ = eMaterialLab_FailedType.Type_IncentiveItemMax;
		}

		// テキストメッセージ埋め込み
		data.labelSrcNeedNum_.text	= TextMessage.Instance.castCtrlCode(data.labelSrcNeedNum_.text,1,data.m_MatLabCombRecipe_[0].num.ToString());
		data.labelSrcHaveNum_.text	= TextMessage.Instance.castCtrlCode(data.labelSrcHaveNum_.text,1,ue_src.num.ToString());
		data.labelDestHaveNum_.text	= TextMessage.Instance.castCtrlCode(data.labelDestHaveNum_.text,1,ue_dest.num.ToString());

		{	// TweenPosition取得
			// Tweens are matched by group name. Each tip must carry both "slide_in" and
			// "slide_out" tweens, because the slide coroutines use these fields without null
			// checks.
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
	
		// Repeated calls return at once, so the prefab load and the component lookups happen only
		// once per instance.
		if( isInit_ ){ return; }
		transform_ = this.transform;

		{
			objListTipResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Material_Create_List_Tip");
		}
		{	// スクロールビューコンポーネント検索
			listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
			gridScrollDraggable_ = transform_.FindChild("ScrollView/Draggable").GetComponent<UIGrid>();
			// Collects every sprite under ScrollBar so the bar can be hidden while tips animate.
			scrollBarSprites_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();
		}
		isInit_ = true;
	}

	
	// Partsの初期化
	public override IEnumerator InitializeParts(Hashtable args) {
		// Hides the scroll bar and the whole part, then waits until global input is enabled before
		// finishing.
		Initialize();

		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = false;
		}
		this.gameObject.SetActive(false);
		while( !Input.enable ){
			yield return 0;
		}
	}

	// マテリアルラボのメインメニュー開始
	public IEnumerator StartMatLabCreateList( Param_m_material_combine_list combList, Param_m_material_combine_list_detail[] ditailData ){
	
		// Activated before any tween or wait starts, because Unity does not run coroutines or
		// component updates on an inactive object.
		this.gameObject.SetActive(true);

		m_currentCombList_ = combList;	// 現在編集中のリストデータを埋め込む
		userData_ = GetServer_UserDataMng.GetUserData();

		// 進化可能一覧Tipを作る
		matCreateTipData_ = new MatCreateTipData[ditailData.Length];
		UnityEngine.Transform gridTrans = gridScrollDraggable_.transform;
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			GameObject create_obj = GameObject.Instantiate(objListTipResource_) as GameObject;
			matCreateTipData_[i] = CreateMatTipData(create_obj,ditailData[i]);
			// MyOnClick later finds the chosen entry by comparing the clicked object with this
			// instance.
			Utility.setupButtonWithArgument(create_obj, true, eButtonTrigger.Click, this, null);
			Utility.setParent(create_obj, gridTrans, true);
		}
		// Scrolls back to the top before the rows are placed.
		listScrollView_.SetDragAmount(0,0,true);	// 一度表示位置を調整する
	
		float cellHeight = gridScrollDraggable_.cellHeight;
		{	// それぞれの進化可能一覧Tipの位置を調整
			Vector3 reposition = new Vector3(0,0,0);
			for( int i = 0; i < matCreateTipData_.Length; ++i ){
				// Rows stack downward from the grid origin: with cellHeight 100, tip 2 sits at y =
				// -200.
				reposition.y = -cellHeight*i;
				matCreateTipData_[i].objMatTipRoot_.transform.localPosition = reposition;
			}
		}
		{	// 正しい位置に調整したTipのPositionTweenパラメータ調整
			for( int i = 0; i < matCreateTipData_.Length; ++i ){
				UnityEngine.Transform rootTrans = matCreateTipData_[i].objMatTipRoot_.transform;
				// Keeps each slide-in tween's horizontal start and end but pins its y to the row's
				// position, so the tip slides sideways into its own row. The tip is then hidden
				// until its turn comes.
				matCreateTipData_[i].tweenPosIn_.to		= new Vector3(matCreateTipData_[i].tweenPosIn_.to.x,rootTrans.localPosition.y,0);
				matCreateTipData_[i].tweenPosIn_.from	= new Vector3(matCreateTipData_[i].tweenPosIn_.from.x,rootTrans.localPosition.y,0);
				matCreateTipData_[i].objMatTipRoot_.SetActive(false);
			}
		}
		gridScrollDraggable_.gameObject.SetActive(true);

		// TIPリストをスライドさせる
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			matCreateTipData_[i].objMatTipRoot_.SetActive(true);
			matCreateTipData_[i].tweenAlphaIn_.enabled		=
			matCreateTipData_[i].tweenPosIn_.enabled		= true;
			matCreateTipData_[i].tweenAlphaIn_.ResetToBeginning();
			matCreateTipData_[i].tweenPosIn_.ResetToBeginning();
			matCreateTipData_[i].tweenAlphaIn_.PlayForward();
			matCreateTipData_[i].tweenPosIn_.PlayForward();
			// The loop waits after every tip, so the tips start one after another.
			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}
		yield return new WaitForSeconds(0.2f);
		// The scroll bar returns only after the last tip has started and another 0.2 s has passed.
		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = true;
		}
		yield break;
	}

	IEnumerator StartMonsterListSelectSlideOutAnimation(){
		// Input stays off for the whole slide-out and is turned back on at the end.
		Input.enable = false;
		for( int i = 0; i < scrollBarSprites_.Length; ++i ){
			scrollBarSprites_[i].enabled = false;
		}
		// 位置調整方法はStartMenuと同じだよッ
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			UnityEngine.Transform rootTrans = matCreateTipData_[i].objMatTipRoot_.transform;
			matCreateTipData_[i].tweenPosOut_.to	= new Vector3(matCreateTipData_[i].tweenPosOut_.to.x,rootTrans.localPosition.y,0);
			matCreateTipData_[i].tweenPosOut_.from	= new Vector3(matCreateTipData_[i].tweenPosOut_.from.x,rootTrans.localPosition.y,0);
		}

		// Runs from the last tip to the first and animates only active tips, so the list leaves
		// from the bottom up.
		for( int i = matCreateTipData_.Length-1; i > -1; --i ){
			if( matCreateTipData_[i].objMatTipRoot_.activeSelf ){
				// Local-space tweening keeps the from and to values set above in the grid's
				// coordinates.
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
		yield return new WaitForSeconds(0.2f);
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			// Tips are destroyed only after the animations have had 0.2 s to finish. The array is
			// then cleared, so FinalizeParts skips them.
			GameObject.DestroyImmediate(matCreateTipData_[i].objMatTipRoot_);
		}
		matCreateTipData_ = null;
		Input.enable = true;
		this.gameObject.SetActive(false);
		yield break;
	}

	// マテリアルラボを終了する
	public IEnumerator EndMatLabCreateList(){
		yield return StartCoroutine(StartMonsterListSelectSlideOutAnimation());
	}

	// 進化可能一覧Tipを選択されたときの判定
	private void MyOnClick( GameObject arg ){
		// -1 means no active tip matches arg, and the callback is skipped in that case.
		int type = -1;
		// 選択されたTipの番号を判定
		for( int i = 0; i < matCreateTipData_.Length; ++i ){
			if( matCreateTipData_[i].objMatTipRoot_.activeSelf && matCreateTipData_[i].objMatTipRoot_ == arg ){
				type = i;
				break;
			}
		}
		Debug.Log("選択された生成レベル = "+type);

		if( choiceCreateRecipe != null && type > -1 ){
			// The failed type is passed on instead of blocking the call, so the callback decides
			// how to handle a recipe that cannot be made.
			choiceCreateRecipe(matCreateTipData_[type].m_MatLabCombDitail_,matCreateTipData_[type].failedType_);
		}
	}

	// ボタン押下CBを登録する
	public void SetButtonCB_ChoiceCreateList( ButtonCB_ChoiceCreateLIst method ){
		choiceCreateRecipe = method;
	}

	// Partsの終了
	public override void FinalizeParts() {
		// Null after a completed slide-out, in which case nothing is destroyed here.
		if( matCreateTipData_ != null ){
			for( int i = 0; i < matCreateTipData_.Length;++i ){
				GameObject.DestroyImmediate(matCreateTipData_[i].objMatTipRoot_);
			}
			matCreateTipData_ = null;
		}
	}
}
