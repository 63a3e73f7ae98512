/*
 * Builds a vertical, accordion-style list of gacha tips inside an NGUI scroll view and keeps it in
 * step with the user's scrolling, clicks and tween animations. InitializeParts reads the manage
 * data and step data from a Hashtable, and CreateGachaList instantiates one tip per entry. If a
 * first-draw key is present, one tip is then opened automatically. MyOnClick maps a clicked object
 * to its tip and pages the swipe tips, opens or closes the detail view, or forwards a draw to the
 * callback given to SetCB_GachaSelected. Each frame, Update pulls the list toward the open tip,
 * enables draw buttons by their position, and refreshes the paging arrows and tween timers. Flags
 * such as isGachaDetailAnimate_, forceFocusTipTransform_ and tipFocusDirectionTop_ are shared
 * between the tween events, the scroll bar callbacks and Update, and FinalizeParts destroys every
 * tip that was created.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Owns every tip object it instantiates under uiTable_, and removes them again in DeleteGachaList.
/// </summary>
public class MenuParts_GachaList : MenuPartsBase
{
#region Const Value
	// カーソル移動速度
	private const float CURSOR_SCROLL_SPEED = 0.2f;
	// バナー画像のファイルPath
	private const string GACHA_BANNER_PATH = "_Outside/Texture/Gacha_Banner/";
#endregion

	// Transform
	private Transform transform_					= null;
	// UITweener
	private UITweener[] uiTweens_ 					= null;
	// ガチャのステータスを示すTipのPrefabデータ
	private GameObject statusTipResource_ 			= null;
	// 現在のステップを表すアノテーションオブジェクトのPrefab
	private GameObject nowStepArrowPrefab_ 			= null;
	// ガチャTipのPrefabデータ
	private GameObject gachaListTipPrefab_			= null;
	// ガチャの管理データ
	private Param.GachaManageData[] gachaManageDatas_ = null;
	// pickupステップUPガチャのデータ
	private Param.UserStepGachaData[] gachaUserStepDatas_ = null;
	// ガチャのTipデータ
	private List<GachaListTipData> gachaTipDatas_	= null;
	// ScrollView
	private UIScrollView uiScrollView_				= null;
	// Scroll位置の矯正用コンポーネント
	private SpringPanel uiScrollViewSp_				= null;
	// ScrollのReposition用コンポーネント
	private UITable uiTable_						= null;
	// 詳細表示中にスクロールされているか
	private bool isGachaDetailDragging_				= false;

	// Menu_GachaのUpdate内でやるのはもったいないので、コールバックを登録しておく
	private Action<Param.GachaManageData, bool, bool> gachaSelectedCB_ = null;
	// Tweenが終了したタイミングを取るためのイベント。
	private EventDelegate evGachaDetailOpenFinish_		= null;
	/// <summary>
	/// A single instance of each event is shared by all tips; parameters[0] carries the tip root
	/// that OnDetailOpenFinish matches against.
	/// </summary>
	private EventDelegate evGachaDetailAnimFinish_		= null;
	// Tip背景のTransform
	private List<Transform> gachaTipBGSortedTransforms_	= null;
	// 中央にいるTip背景
	private Transform nearestTipBGTrans_			= null;
	// 詳細のアニメーション中か
	private bool isGachaDetailAnimate_				= false;

	// ScrollBarを掴んでいる
	private bool isScrollBarDragging_				= false;
	// UIScrollBar
	private UIScrollBar uiScrollBar_				= null;
	// スクロールバーの前回値
	private float uiScrollBarPrevValue_				= 0f;
	// 強制的にForcusを当てたいTip
	private Transform forceFocusTipTransform_		= null;
	// Tipを開く際の、詳細表示できる限界点(y軸で見る)
	private bool tipFocusDirectionTop_				= true;

	/* initialize */
	public override void Initialize()
	{
		// Guard so that repeated InitializeParts calls do not reload prefabs or register handlers
		// again.
		if(isInit_) return;

		transform_ = transform;

		uiScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		uiTable_      = transform_.FindChild("ScrollView/Draggable").GetComponent<UITable>();

		if(uiScrollView_ != null)
		{
			// ドラッグイベント
			uiScrollBar_ = uiScrollView_.verticalScrollBar as UIScrollBar;
			uiScrollBar_.onDragging = OnScrollBarDragging;
			uiScrollBar_.onDragFinished = OnScrollBarDragFinish;
		}

		// 各種リソースのロード
		statusTipResource_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Gacha_List_Status_Tip_01");
		gachaListTipPrefab_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Gacha_Accordion_List_Tip_01");
		nowStepArrowPrefab_ = Resources.Load("Prefabs/GUI/Menu/Gacha_List_Status_Arrow_01") as GameObject;

		// UITweener
		uiTweens_ = Array.FindAll(NGUITweenUtility.GetTweeners(transform_), delegate(UITweener tweener)
		{
			return !tweener.gameObject.name.Contains("Arrow_");			// 矢印Tipのアニメを除く
		});

		// Disabled so that nothing plays until slideIn starts the "in" group.
		foreach(var tweener in uiTweens_) tweener.enabled = false;
		
		Utility.setupButtonWithArgument(gameObject, true, eButtonTrigger.Click, this);
		
		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// The part is hidden while its tweens are stopped and the data is swapped, then shown
		// again before StartCoroutine, because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(false);

		NGUITweenUtility.Stop(uiTweens_, "");

		// A missing key yields null here; CreateGachaList then returns without building anything,
		// and a null step array only leaves step data unset.
		gachaManageDatas_ = (Param.GachaManageData[])args ["GachaManageData"];
		gachaUserStepDatas_ = (Param.UserStepGachaData[])args ["GachaUserStepData"];

		gameObject.SetActive(true);
		yield return StartCoroutine(CreateGachaList(gachaManageDatas_, gachaUserStepDatas_));

		// ステップUPガチャが初回引きを完了した直後にteipを自動的に開く
		if(gachaTipDatas_ != null && gachaTipDatas_.Count > 0)
		{
			// Only the first key present, in the order of the else-if chain below, decides the tip
			// to open.
			if(args.ContainsKey("FirstDrawUnitGacha") || args.ContainsKey("FirstDrawCraneGacha") || args.ContainsKey("FirstDrawGroupBattleGacha") || args.ContainsKey("FirstDrawStepUpUnitGacha") || args.ContainsKey("FirstDrawStepUpCraneGacha"))
			{
				int firstDrawGachaType = -1;
				int firstDrawGachaId = 0;
				
				if(args.ContainsKey("FirstDrawUnitGacha"))      { firstDrawGachaType = (int)eGachaTipType.UNIT;          firstDrawGachaId = (int)args["FirstDrawUnitGacha"];         }
				else if(args.ContainsKey("FirstDrawCraneGacha")){ firstDrawGachaType = (int)eGachaTipType.CRANE;         firstDrawGachaId = (int)args["FirstDrawCraneGacha"];        }
				else if(args.ContainsKey("FirstDrawGroupBattleGacha")){ firstDrawGachaType = (int)eGachaTipType.UNIT_SLAYER;  firstDrawGachaId = (int)args["FirstDrawGroupBattleGacha"]; }
				else if(args.ContainsKey("FirstDrawStepUpUnitGacha")){ firstDrawGachaType = (int)eGachaTipType.STEPUP_UNIT; firstDrawGachaId = (int)args["FirstDrawStepUpUnitGacha"]; }
				else if(args.ContainsKey("FirstDrawStepUpCraneGacha")){ firstDrawGachaType = (int)eGachaTipType.STEPUP_CRANE; firstDrawGachaId = (int)args["FirstDrawStepUpCraneGacha"]; }

				if(firstDrawGachaType < 0) yield break;

				// Tips are matched by type first. The id decides only when several tips share that
				// type, so with UNIT tips 5 and 8 and FirstDrawUnitGacha 8, tip 8 opens, while a
				// lone CRANE tip opens whatever id was passed.
				var matchGachaTipDatas = Array.FindAll(gachaTipDatas_.ToArray(), delegate(GachaListTipData data)
				{
					return (int)data.enumDrawTipsType_ == firstDrawGachaType;
				});

				if(matchGachaTipDatas != null && matchGachaTipDatas.Length > 0)
				{
					GachaListTipData openTipData = null;

					if(matchGachaTipDatas.Length > 1)
					{
						openTipData = Array.Find(matchGachaTipDatas, delegate(GachaListTipData a)
						{
							return a.gachaManageData_.id == firstDrawGachaId;
						});
					}
					else openTipData = matchGachaTipDatas[0];

					if(openTipData != null)
					{
						// Waits until GachaDetailAnimRoutine has built the status tips; it does
						// not wait for the open tween itself, which runs in its own coroutine.
						yield return StartCoroutine(GachaDetailAnimRoutine(openTipData));
					}
				}
			}
		}
	}

	/* アニメーション開始 */
	public IEnumerator slideIn()
	{
		if (!gameObject.activeSelf) gameObject.SetActive(true);

		// Resumes and then plays the "in" group, and waits until no "in" tween is still playing.
		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");

		while( NGUITweenUtility.IsPlaying(uiTweens_, "in"))
			yield return null;
	}
	
	/* アニメーション終了 */
	public IEnumerator slideOut()
	{
		// The global Input.enable flag blocks input for as long as any "out" tween is playing.
		Input.enable = false;

		NGUITweenUtility.Play(uiTweens_, "out");

		while( NGUITweenUtility.IsPlaying(uiTweens_, "out"))
			yield return null;

		Input.enable = true;
	}

	/* finalize */
	public override void FinalizeParts()
	{
		// Returns the tweens to their start pose so the next slideIn begins from the beginning.
		foreach(var uiTween in uiTweens_) { uiTween.ResetToBeginning(); }

		DeleteGachaList();
	}


	/// <summary>
	/// ガチャTipのリストを作成する
	/// </summary>
	/// <returns>The gacha list.</returns>
	/// <param name="manageDatas">Manage datas.</param>
	/// <param name="stepDatas">Step datas.</param>
	private IEnumerator CreateGachaList(Param.GachaManageData[] manageDatas, Param.UserStepGachaData[] stepDatas)
	{
		// With null or empty data no tip is built, and gachaTipDatas_ may stay null; Update then
		// returns at once.
		if(manageDatas == null || manageDatas.Length == 0){ yield break; }
		if(gachaTipDatas_ == null) gachaTipDatas_ = new List<GachaListTipData>();
		if(gachaListTipPrefab_ == null) gachaListTipPrefab_ = Resources.Load<GameObject>("Prefabs/GUI/Menu/Gacha_Accordion_List_Tip_01");
		if(evGachaDetailOpenFinish_ == null) evGachaDetailOpenFinish_ = new EventDelegate(this, "OnDetailOpenFinish");
		if(evGachaDetailAnimFinish_ == null) evGachaDetailAnimFinish_ = new EventDelegate(this, "OnDetailAnimationFinish");

		if(gachaTipBGSortedTransforms_ == null) gachaTipBGSortedTransforms_ = new List<Transform>();

		for(int i = 0; i < manageDatas.Length; i++)
		{
			// Null entries are skipped, so indices in gachaTipDatas_ can differ from indices in
			// manageDatas.
			if(manageDatas[i] == null) continue;

			GameObject obj = Instantiate(gachaListTipPrefab_) as GameObject;
			Utility.setParent(obj, uiTable_.transform, true);
			GachaListTipData addData = new GachaListTipData();

			addData.tipRootTrans_ = obj.transform;
			// The name is the sort key: sort_num 3 with id 12 gives "tip_0003_9987", so a higher
			// id sorts earlier among tips with equal sort_num.
			addData.tipRootTrans_.name = "tip_" + manageDatas[i].sort_num.ToString("D4") + "_" + (9999 - manageDatas[i].id).ToString("D4");
			addData.uiScrollView_ = addData.tipRootTrans_.FindChild("Tween_01/Scroll_Area").GetComponent<UIScrollView>();
			addData.uiGrid_ = addData.tipRootTrans_.FindChild("Tween_01/Scroll_Area/Draggable").GetComponent<UIGrid>();
			addData.uiTweens_ = addData.tipRootTrans_.GetComponentsInChildren<UIPlayTween>(true);
			addData.uiButtons_ = addData.tipRootTrans_.GetComponentsInChildren<UIButton>(true);
			addData.arrowStatusNext_ = addData.tipRootTrans_.FindChild("Tween_01/Front/Button/Arrow_Next").GetComponent<UISprite>();
			addData.arrowStatusPrev_ = addData.tipRootTrans_.FindChild("Tween_01/Front/Button/Arrow_Prev").GetComponent<UISprite>();
			addData.arrow_up_collider = addData.tipRootTrans_.FindChild("Tween_01/Front/Button/Arrow_Up").GetComponent<BoxCollider>();
			addData.bottomWidget_ = addData.tipRootTrans_.FindChild("BG").GetComponent<UIWidget>();

			addData.prevTipPostion_ = Vector3.one;
			addData.isScrollEnd_ = true;
			addData.nowStepArrowObj_ = null;
			// -1 marks the duration as unknown; it stays -1 if the tip has no UITweener, which
			// turns off the fallback timer in UpdateGachaListTip.
			addData.tweenLongestDuration_ = -1.0f;
			addData.tweenCurrentDuration_ = 0.0f;
			addData.statusTipList_ = new List<GameObject>();
			addData.statusTipDragScrollList_ = new List<UIDragScrollView>();
			addData.statusTipColliderList_ = new List<BoxCollider>();
			addData.uiGachaExecButtonList_ = new List<UIButton>();

			addData.gachaManageData_ = manageDatas[i];
			// ステップアップガチャなら
			if(stepDatas != null && stepDatas.Length > 0)
			{
				// The step data is matched by id and stays null when no entry has this gacha's id.
				addData.gachaUserStepData_ = Array.Find(stepDatas, delegate(Param.UserStepGachaData data) {
					return data.id == addData.gachaManageData_.id;
				});
			}

			addData.enumDrawTipsType_ = ConvertGachaTypeToTipType(addData.gachaManageData_.gacha_type);
			addData.isStepUp_ = (addData.gachaManageData_.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit || addData.gachaManageData_.gacha_type == (int)CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane);

			if(addData.uiTweens_ != null)
			{
				foreach(var t in addData.uiTweens_)
				{
					t.enabled = false;
					// Only the UIPlayTween whose target is named "BG" carries the shared finish
					// events, so the detail callbacks follow the background tween.
					if(t.tweenTarget.name == "BG")
					{
						t.onFinished.Add(evGachaDetailOpenFinish_);
						t.onFinished.Add(evGachaDetailAnimFinish_);
					}
				}
			}
			// ネストしているTweenの時間を算出
			var tween = addData.tipRootTrans_.GetComponentsInChildren<UITweener>(true);
			if(tween != null && tween.Length > 0)
			{
				foreach(var t in tween)
				{
					// Takes the largest duration of all tweeners, nested ones included; for
					// durations 0.3, 0.5 and 0.2 it gives 0.5 (delays are not added).
					if(addData.tweenLongestDuration_ < 0 || addData.tweenLongestDuration_ < t.duration)
					{
						addData.tweenLongestDuration_ = t.duration;
					}
				}
			}

			// 一旦矢印は非表示
			if(addData.arrowStatusNext_ != null)
			{
				addData.arrowStatusNext_.enabled = false;
			}
			if(addData.arrowStatusPrev_ != null)
			{
				addData.arrowStatusPrev_.enabled = false;
			}

			// Bannerテクスチャの貼り付け
			UITexture uiTex = addData.tipRootTrans_.FindChild("Gacha_Banner/Tex_Banner").GetComponent<UITexture>();
			if(uiTex != null)
			{
				// The texture is assigned only when the callback receives one; otherwise the
				// prefab's texture stays.
				yield return Loader.Instance.load<Texture2D>(GACHA_BANNER_PATH + addData.gachaManageData_.banner_image,delegate(Texture2D tex)
				{
					if(tex != null) uiTex.mainTexture = tex;
				});
			}

			// ガチャボタンのラベル
			Transform transLeftButton = addData.tipRootTrans_.FindChild("Tween_01/Front/Button/Button1");
			Transform transRightButton = addData.tipRootTrans_.FindChild("Tween_01/Front/Button/Button10");
			UILabel leftButtonLabel = transLeftButton.FindChild("back_text").GetComponent<UILabel>();
			UILabel rightButtonLabel = transRightButton.FindChild("back_text").GetComponent<UILabel>();

			{ // 仕様回りが億劫かもしれないSimpleMessageDrawを消す
				if(leftButtonLabel != null) { var smd = leftButtonLabel.GetComponent<SimpleMessageDraw>(); if(smd != null) { Destroy(smd); } }
				if(rightButtonLabel != null) { var smd = rightButtonLabel.GetComponent<SimpleMessageDraw>(); if(smd != null) { Destroy(smd); } }
			}

			// Step-up labels need both the step-up type and user step data; a step-up tip without
			// step data shows the normal labels.
			if(addData.gachaUserStepData_ != null && addData.isStepUp_)
			{
				leftButtonLabel.text = TextMessage.Instance.getMessage(6007);
				rightButtonLabel.text = TextMessage.Instance.getMessage(6008);
			}
			else
			{
				leftButtonLabel.text = TextMessage.Instance.getMessage(6002);
				rightButtonLabel.text = TextMessage.Instance.getMessage(6003);
			}

			// ガチャ実行ボタンを保存しておく
			if(addData.uiGachaExecButtonList_ != null)
			{
				// Both buttons are stored together; UpdateTipListGachaExecButton uses the first
				// entry's position for the whole group.
				addData.uiGachaExecButtonList_.AddRange(transLeftButton.GetComponents<UIButton>());
				addData.uiGachaExecButtonList_.AddRange(transRightButton.GetComponents<UIButton>());
			}

			// 背景の色変更
			UISprite bgSprite = addData.tipRootTrans_.Find("BG").GetComponent<UISprite>();
			if(bgSprite != null)
			{
				// UNIT, UNIT_SLAYER and STEPUP_UNIT use Gacha_BG; every other type, TYPE_MAX
				// included, uses Cranegacha_BG.
				bool isUnitGacha = addData.enumDrawTipsType_ == eGachaTipType.UNIT || addData.enumDrawTipsType_ == eGachaTipType.UNIT_SLAYER || addData.enumDrawTipsType_ == eGachaTipType.STEPUP_UNIT;
				bgSprite.spriteName = isUnitGacha ? "Gacha_BG" : "Cranegacha_BG";
			}
			
			Utility.setupButtonWithArgument(addData.tipRootTrans_.gameObject, true, eButtonTrigger.Click, this);

			gachaTipDatas_.Add(addData);
			// "BG" is a direct child of the tip root, so the parent-name sort below orders the
			// tips by the root name built above.
			gachaTipBGSortedTransforms_.Add(addData.bottomWidget_.transform);
		}

		gachaTipBGSortedTransforms_.Sort(delegate(Transform a, Transform b) {
			return string.Compare(a.parent.name, b.parent.name);
		});

		// The table is laid out and one frame passes before the scroll view is reset, so the reset
		// sees the final layout.
		uiTable_.Reposition();
		yield return null;

		// Restriction stays on while no tip is open; ScrollListFocus turns it off while a detail
		// view is open.
		uiScrollView_.restrictWithinPanel = true;
		uiScrollView_.ResetPosition();
		uiScrollView_.ResetPosition();

		yield return null;
	}

	/// <summary>
	/// Tipにスワイプのタイトルを付けてあげます
	/// </summary>
	/// <returns>The tip datas.</returns>
	/// <param name="gachaTipData">Gacha tip data.</param>
	private IEnumerator CreateTipData(GachaListTipData gachaTipData)
	{
		if(gachaTipData == null || gachaTipData.gachaManageData_ == null){ yield break; }
		// Input stays disabled until every status tip texture has been handled.
		Input.enable = false;

		// Builds one status tip per comma-separated entry, so "a,b,c" gives three tips.
		string[] images = gachaTipData.gachaManageData_.swipe_image.Split(new char[]{','});

		for(int i = 0; i < images.Length; i++)
		{
			GameObject obj = Instantiate(statusTipResource_) as GameObject;
			Utility.setParent(obj, gachaTipData.uiGrid_.transform, false);
			gachaTipData.statusTipList_.Add(obj);

			// ステップアップガチャが現在抽選中のステップアノテーションを表示する
			if(i == 0 && nowStepArrowPrefab_ != null && gachaTipData.isStepUp_)
			{
				// The step arrow goes only onto the first status tip, and only for step-up tips.
				UpdateGachaStateStepUpArrow(gachaTipData);
			}

			UIDragScrollView drv = obj.GetComponent<UIDragScrollView>();
			if(drv != null && uiScrollView_ != null)
			{
				// Pointing the drag at the outer list view makes a drag on a status tip scroll the
				// vertical list.
				drv.scrollView = uiScrollView_;
				if(gachaTipData.statusTipDragScrollList_ != null) gachaTipData.statusTipDragScrollList_.Add(drv);
			}

			if(gachaTipData.statusTipColliderList_ != null)
			{
				BoxCollider collider = obj.GetComponent<BoxCollider>();
				if(collider != null) gachaTipData.statusTipColliderList_.Add(collider);
			}

			// テキスト貼り付けを待つ
			UITexture uiTex = obj.GetComponentsInChildren<UITexture>(true)[0];
			if(uiTex != null)
			{
				yield return Loader.Instance.load<Texture2D>(GACHA_BANNER_PATH + images[i],delegate(Texture2D tex)
				{
					if(tex != null) uiTex.mainTexture = tex;
				});
			}
		}

		// スワイプするためのColliderが1つの場合は、スワイプを機能しなくする
		gachaTipData.uiScrollView_.enabled = gachaTipData.statusTipList_.Count > 1;

		Input.enable = true;
	}

	/// <summary>
	/// ステップアップガチャが現在選択中のアノテーションを挿し込みます
	/// </summary>
	/// <param name="gachaTipData"></param>
	private void UpdateGachaStateStepUpArrow(GachaListTipData gachaTipData)
	{
		if(gachaTipData == null) return;

		if(!gachaTipData.isStepUp_ || gachaTipData.gachaUserStepData_ == null) return;

		if(gachaTipData.statusTipList_ == null || gachaTipData.statusTipList_.Count == 0) return;
		// Any existing arrow is reused, so repeated calls move the same object instead of creating
		// new ones.
		if(gachaTipData.nowStepArrowObj_ == null) gachaTipData.nowStepArrowObj_ = Instantiate(nowStepArrowPrefab_) as GameObject;
		if(gachaTipData.nowStepArrowObj_ != null)
		{
			// now_step is padded to two digits, so step 3 looks up "Node_forIcon/Icon_03"; if that
			// node does not exist, the arrow is left where it was.
			Transform parentTrans = gachaTipData.statusTipList_[0].transform.FindChild("Node_forIcon/Icon_" + gachaTipData.gachaUserStepData_.now_step.ToString("D2"));
			if(parentTrans != null)
			{
				gachaTipData.nowStepArrowObj_.SetActive(true);
				Utility.setParent(gachaTipData.nowStepArrowObj_, parentTrans, true);
			}
		}
	}

	/// <summary>
	/// ステップアップガチャのユーザー情報が更新されたので、矢印表示を更新
	/// </summary>
	public void UpdateGachaStateStepUpArrow(int m_gachaId)
	{
		// Acts on the first step-up tip with this id, or does nothing if none matches. The arrow
		// reads now_step from the stored step data, so UpdateGachaTipListStepUpUserData must run
		// first for the arrow to show a new step.
		if(gachaTipDatas_ == null || gachaTipDatas_.Count == 0) return;
		GachaListTipData matchTipData = null;

		foreach(var t in gachaTipDatas_)
		{
			if(t.gachaManageData_ != null && t.isStepUp_ && t.gachaManageData_.id == m_gachaId)
			{
				matchTipData = t;
				break;
			}
		}

		UpdateGachaStateStepUpArrow(matchTipData);
	}

	/// <summary>
	/// Replaces the step data only for step-up tips that have a matching id; other tips keep their
	/// data, and neither arrows nor labels are redrawn here.
	/// </summary>
	public void UpdateGachaTipListStepUpUserData(Param.UserStepGachaData[] stepUpUserDatas)
	{
		if(stepUpUserDatas == null || stepUpUserDatas.Length == 0) return;

		if(gachaTipDatas_ == null || gachaTipDatas_.Count == 0) return;

		foreach(var tipData in gachaTipDatas_)
		{
			if(tipData.gachaManageData_ != null && tipData.isStepUp_)
			{
				var useStepData = Array.Find(stepUpUserDatas, delegate(Param.UserStepGachaData step){
					return step.id == tipData.gachaManageData_.id;
				});

				if(useStepData != null)
				{
					tipData.gachaUserStepData_ = useStepData;
				}
			}
		}
	}

	/// <summary>
	/// Any gacha_type not listed maps to TYPE_MAX.
	/// </summary>
	public eGachaTipType ConvertGachaTypeToTipType(int gacha_type)
	{
		switch((CommonDefine.Gacha_Type)gacha_type)
		{
		case CommonDefine.Gacha_Type.Gacha_Type_Event_Unit:
		case CommonDefine.Gacha_Type.Gacha_Type_Rare_Unit:
			return eGachaTipType.UNIT;
		case CommonDefine.Gacha_Type.Gacha_Type_Event_Crane:
		case CommonDefine.Gacha_Type.Gacha_Type_Rare_Crane:
			return eGachaTipType.CRANE;
		case CommonDefine.Gacha_Type.Gacha_Type_Group_Battle_Unit:
			return eGachaTipType.UNIT_SLAYER;
		case CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit:
			return eGachaTipType.STEPUP_UNIT;
		case CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane:
			return eGachaTipType.STEPUP_CRANE;
		}

		return eGachaTipType.TYPE_MAX;
	}

#region Update
	/// <summary>
	/// ガチャListの、TipのScrollをGachaListのスクロールTweenに同期させます
	/// </summary>
	private void Update()
	{
		if(gachaTipDatas_ == null || gachaTipDatas_.Count == 0) return;

		if(uiScrollViewSp_ == null && uiScrollView_ != null)
		{
			uiScrollViewSp_ = uiScrollView_.GetComponent<SpringPanel>();
		}

		bool isScrolling = false;
		if(uiScrollViewSp_ != null)
		{
			// An enabled SpringPanel means NGUI is still easing the list, and that counts as
			// scrolling here.
			isScrolling = uiScrollViewSp_.enabled;
		}

		// GachaListのScroll動作を優先する
		if(!uiScrollView_.isDragging && gachaTipBGSortedTransforms_ != null && gachaTipBGSortedTransforms_.Count > 0 && !isScrolling && !isGachaDetailAnimate_ && !isScrollBarDragging_)
		{
			ScrollListFocus();
		}

		// 各ガチャ実行ボタンの有効状態の更新
		UpdateTipListGachaExecButton();

		// ボタンが移動して、スクロールバーの大きさが変わるケースの対策
		if(isGachaDetailAnimate_) uiScrollView_.UpdateScrollbars();

		UpdateGachaListTip();
	}

	/* 中央スクロール時にフォーカスする */
	private void ScrollListFocus()
	{
		if(uiScrollView_ == null || gachaTipBGSortedTransforms_ == null || gachaTipBGSortedTransforms_.Count < 2)
		{
			nearestTipBGTrans_ = null;
			return;
		}

		// 詳細表示してるTipがあるか
		bool findDetailOpenTip = false;
		// Focus applies only while at least one tip has its detail view open.
		foreach(var t in gachaTipDatas_)
		{
			if(!t.isDetailOpen_) continue;

			findDetailOpenTip = true;
			break;
		}

		if(!findDetailOpenTip)
		{
			// 無いなら、Tip内のスクロールがきちんと画面がフレームアウトしないようにする
			uiScrollView_.restrictWithinPanel = true;
			nearestTipBGTrans_ = null;
			return;
		}

		// Restriction is lifted so the list can be pulled past its content bounds to line up the
		// open tip.
		uiScrollView_.restrictWithinPanel = false;

		Transform findTransform = null;
		Vector3[] panelCorner = uiScrollView_.panel.worldCorners;
		// NGUI's worldCorners run bottom-left, top-left, top-right, bottom-right, so this point is
		// the panel's top edge, with x and z set to zero.
		Vector3 panelCenter = panelCorner[1];
		float nearest = float.MaxValue;

		panelCenter.x = 0f;
		panelCenter.z = 0f;

		if(forceFocusTipTransform_ == null)
		{
			for(int i = 0; i < gachaTipBGSortedTransforms_.Count; i++)
			{
				Vector3 offset = Vector3.zero;

				if(!tipFocusDirectionTop_)
				{
					Vector3[] cornerBottom = gachaTipBGSortedTransforms_[i].GetComponent<UIWidget>().worldCorners;
					// Bottom-left y minus top-right y is the widget's negative world height, so
					// the measured point is shifted down by one height.
					offset.y = cornerBottom[0].y - cornerBottom[2].y;
					offset.x = 0f;
					offset.z = 0f;
				}

				// The smallest squared distance wins, and on a tie the earlier tip in sorted order
				// is kept.
				float scalar = Vector3.SqrMagnitude(panelCenter - (gachaTipBGSortedTransforms_[i].position + offset));
				if(nearest > scalar)
				{
					nearest = scalar;
					findTransform = gachaTipBGSortedTransforms_[i];
				}
			}
		}
		else
		{
			findTransform = forceFocusTipTransform_;
		}

		// 正直データャーの数分、処理を繰り返しちゃう
		// 縮小アニメが再生されていないGachaTipを、画面中央あたりまで自動的に移動させる(DetailOpen = falseの)
		// この後の工程で、詳細表示中のTipと画面中央部のジャストポジションを試算して、モゴモゴさせます
		if(findTransform != null)
		{
			Transform coordTrans = uiScrollView_.panel.cachedTransform;
			
			nearestTipBGTrans_ = findTransform;
			Vector3 tipPos = coordTrans.InverseTransformPoint(nearestTipBGTrans_.position);
			Vector3 localCenter = coordTrans.InverseTransformPoint(panelCenter);
			
			Vector3 diffPos = tipPos - localCenter;
			diffPos.x = 0f;
			diffPos.z = 0f;

			Vector3 tipHeight = Vector3.zero;
			if(!tipFocusDirectionTop_)
			{
				tipHeight = new Vector3(0, (float)findTransform.GetComponent<UIWidget>().height, 0);
			}

			// The target is the panel's local position moved by the y gap, plus the widget's
			// height when measuring from the bottom.
			Vector3 viewCenter = (coordTrans.localPosition - diffPos) + tipHeight;

			Vector3 beforePos = uiScrollView_.transform.localPosition;
			// SpringLerp with strength 8 eases toward the target. If the step leaves goTo 0.6
			// units away (0.36 squared), the list still moves, because 0.36 > 0.01, and the forced
			// focus is cleared, because 0.36 < 0.5.
			Vector3 goTo = NGUIMath.SpringLerp(uiScrollView_.transform.localPosition, viewCenter, 8f, RealTime.deltaTime);
			float magnitude = (goTo - viewCenter).sqrMagnitude;
			
			if(magnitude > 0.01f)
			{
				Vector3 diff = goTo - beforePos;
				uiScrollView_.MoveRelative(diff);
			}
			
			if(magnitude < 0.5f) {
				forceFocusTipTransform_ = null;
			}
		}
	}
#endregion

	/* ボタンが押された時の処理 */
	private void MyOnClick(GameObject obj)
	{
		if(gachaTipDatas_ == null || gachaTipDatas_.Count == 0){ return; }

		int clickTipIndex = -1;
		// Finds the tip whose button list contains the clicked object; clicks on anything else are
		// ignored.
		for(int i = 0; i < gachaTipDatas_.Count; i++)
		{
			if(gachaTipDatas_[i].uiButtons_ != null && gachaTipDatas_[i].uiButtons_.Length > 0)
			{
				foreach(var uiButton in gachaTipDatas_[i].uiButtons_)
				{
					if(uiButton.gameObject == obj)
					{
						clickTipIndex = i;
						break;
					}
				}
			}
			if(clickTipIndex >= 0) break;
		}

		if(clickTipIndex == -1) return;

		GachaListTipData clickGachaData = gachaTipDatas_[clickTipIndex];

		switch(obj.name)
		{
		case "Arrow_Prev":		// TipをPrevへ動かす
			StartCoroutine(moveTip(clickGachaData, CURSOR_SCROLL_SPEED, true));
			break;
		case "Arrow_Next":		// TipをNextへ動かす
			StartCoroutine(moveTip(clickGachaData, CURSOR_SCROLL_SPEED, false));
			break;
		case "Button1":
			// 単発引き
			if(!clickGachaData.isGachaExecButtonEnable_) return;
			if(gachaSelectedCB_ != null)
				gachaSelectedCB_(clickGachaData.gachaManageData_, false, clickGachaData.isStepUp_);
			break;
		case "Button10":
			// 複数引き
			if(!clickGachaData.isGachaExecButtonEnable_) return;
			if(gachaSelectedCB_ != null)
			{
				if(!clickGachaData.isStepUp_)
				{
					// 通常ガチャなら10連引く
					gachaSelectedCB_(clickGachaData.gachaManageData_, true, false);
				}
				else if(clickGachaData.gachaUserStepData_ != null)
				{
					// 複数引きボタンを押した場合の確認メッセージを表示するか調べる
					// draw_numが2個以上ならば10連ガチャボタンが押されたとみなす
					var stepData = Array.Find(clickGachaData.gachaUserStepData_.step_gacha_setting, delegate(Param.StepGachaSetting data) {
						return data.step == clickGachaData.gachaUserStepData_.now_step;
					});

					if(stepData != null) gachaSelectedCB_(clickGachaData.gachaManageData_, stepData.draw_num > 1, false);
				}
			}
			break;
		case "Gacha_Banner":
		case "Arrow_Down":	// TipをTween紐解く
		case "Arrow_Up":	// 一旦Tween畳む
			// The banner and both arrows all toggle the detail view open or closed.
			StartCoroutine(GachaDetailAnimRoutine(clickGachaData));
			break;
		}
	}

	/// <summary>
	/// ガチャTipのアニメーションをコントロールします
	/// </summary>
	/// <returns>The detail anim routine.</returns>
	/// <param name="gachaTipData">Gacha tip data.</param>
	private IEnumerator GachaDetailAnimRoutine(GachaListTipData gachaTipData)
	{
		if(gachaTipData == null) yield break;

		if(Tutorial.Instance.isActive()){
			Tutorial.Instance.advanceTutorial(-1);
		}

		// 初回はアニメーションより先に、スワイプタブの生成を行う
		// StatusTipが生成されてないなら処理しない
		if(!gachaTipData.isDetailOpen_ && gachaTipData.statusTipList_.Count == 0)
		{
			yield return StartCoroutine(CreateTipData(gachaTipData));
		}

		// Started without waiting, so this routine ends while the tween is still running.
		StartCoroutine(ExecDetailAnimation(gachaTipData, !gachaTipData.isDetailOpen_));
		yield break;
	}

	/// <summary>
	/// ガチャTipでステータス画面を見てる時に、リストを右左にページ送りさせます
	/// </summary>
	/// <returns></returns>
	/// <param name="scrollSpeed"></param>
	/// <param name="isMoveLeft"></param>
	private IEnumerator moveTip(GachaListTipData gachaTipData, float scrollSpeed, bool isMoveLeft)
	{
		// Refused while a previous move is running, or while UpdateGachaListTip has cleared
		// isScrollEnd_ during a drag or when the tip has only one page.
		if(gachaTipData == null || !gachaTipData.isScrollEnd_) yield break;
		Sound.Instance.playSe(eSe.c_se1);

		// -1は右方向、1は左方向
		float moveType = 1.0f;
		if(isMoveLeft) moveType *= -1;

		Transform scrollViewTrans = gachaTipData.uiScrollView_.transform;
		Vector3 movingPos = scrollViewTrans.localPosition;
		// Next subtracts one cell width and Prev adds one, so from x 0 with a cellWidth of 200,
		// Next targets -200.
		Vector3 targetPos = new Vector3(movingPos.x + -gachaTipData.uiGrid_.cellWidth * moveType, movingPos.y, movingPos.z);
		Vector3 diffPos = Vector3.zero;

		Input.enable = false;
		gachaTipData.isScrollEnd_ = false;

		while(true)
		{
			// 徐々に座標をTipごとに移動させる
			diffPos = targetPos - movingPos;
			diffPos *= scrollSpeed;
			movingPos = movingPos + diffPos;
			scrollViewTrans.localPosition = movingPos;
			// The clip offset mirrors the position, so the visible region stays fixed while the
			// content moves.
			gachaTipData.uiScrollView_.panel.clipOffset = new Vector2(movingPos.x * -1f, 0f);

			// 移動終了を検知
			if((targetPos.x + 0.1f > movingPos.x && movingPos.x > targetPos.x - 0.1f))
			{
				// 最後にきっちり座標調整
				gachaTipData.uiScrollView_.transform.localPosition = targetPos;
				gachaTipData.uiScrollView_.panel.clipOffset = new Vector2(targetPos.x * -1f, 0f);

				// 3D空間側も壊れてるかもしれないので、画面中心へ明示的に移動させる
				gachaTipData.uiGrid_.GetComponent<UICenterOnChild>().Recenter();
				gachaTipData.isScrollEnd_ = true;
				break;
			}
			yield return null;
		}
		Input.enable = true;
		yield break;
	}

	/// <summary>
	/// 詳細の表示をコントロールします
	/// </summary>
	/// <returns></returns>
	/// <param name="gachaTipData"></param>
	private IEnumerator ExecDetailAnimation(GachaListTipData gachaTipData, bool isOpen)
	{
		if(gachaTipData == null){ yield break; }
		if(gachaTipData.uiTweens_ == null){ yield break; }

		// The new state is stored before any tween plays, so clicks and Update see the target
		// state at once.
		gachaTipData.isDetailOpen_ = isOpen;
		gachaTipData.prevTipPostion_ = gachaTipData.bottomWidget_.transform.position;

		// 詳細の表示が終了するまでScrollしないようにする
		// 3Dオブジェクトは一旦置いとく、あとで一斉に制御する
		isGachaDetailAnimate_ = true;

		// 詳細表示を開くなら、現在表示しているParamTipを強制的にセンターに持ってくる
		// じゃないといい感じの調整計算が追いつかない。
		if(gachaTipData.isDetailOpen_) {
			forceFocusTipTransform_ = gachaTipData.bottomWidget_.transform;
		}

		// イベント制御
		if(evGachaDetailOpenFinish_ != null && gachaTipData.isDetailOpen_)
		{
			// Click時には必ず1回しか実行され得ないので、Paramにキャッシュ用とか考える必要は無さそう。
			// 多分gachaTipDataが参照されることは、悪さしてないはず(Parentの関係でそこらへんはスケープしてる
			evGachaDetailOpenFinish_.parameters[0].value = gachaTipData.tipRootTrans_;
			gachaTipData.isDetailOpenAndTweenEnd_ = false;
			gachaTipData.tweenCurrentDuration_ = 0.0f;

			// The spring is stopped so that it does not pull against the forced focus.
			if(uiScrollViewSp_ != null) uiScrollViewSp_.enabled = false;
		}

		if(evGachaDetailAnimFinish_ != null)
		{
			evGachaDetailOpenFinish_.parameters[0].value = gachaTipData.tipRootTrans_;
		}
		
		// GachaStatusTipのColliderを一時的に使用不可能にする
		// 利用しないのは (Tweenのスタート時間)-(0.01秒)だけ
		if(isOpen) EnableStateTipCollider(gachaTipData, true);
		else EnableStateTipCollider(gachaTipData, false);

		foreach(var t in gachaTipData.uiTweens_)
		{
			// Only disabled tweens are started, forward when opening and reverse when closing;
			// tweens that are already enabled are skipped.
			if(!t.enabled){
				t.enabled = true;
				t.Play(gachaTipData.isDetailOpen_);
			}
		}

		// 強制的にアニメを切り替えたので、部品として配置されている矢印トリガーのコライダを切る
		if(Tutorial.Instance.isActive()){
			// During the tutorial the up-arrow collider is turned off after the toggle.
			gachaTipData.arrow_up_collider.enabled = false;
		}

		yield break;
	}

	/* 初期化中全てのアニメーションを戻します */
	private void DeleteGachaList()
	{
		// Destroys the step arrows, the status tips and the tip roots, then empties the lists so
		// CreateGachaList can build again.
		if(gachaTipDatas_ == null || gachaTipDatas_.Count == 0) return;

		foreach(var v in gachaTipDatas_)
		{
			if(v.nowStepArrowObj_ != null)
				GameObject.Destroy(v.nowStepArrowObj_);

			if(v.statusTipDragScrollList_ != null && v.statusTipDragScrollList_.Count > 0)
				v.statusTipDragScrollList_.Clear();

			if(v.statusTipColliderList_ != null && v.statusTipColliderList_.Count > 0)
				v.statusTipColliderList_.Clear();

			if(v.uiGachaExecButtonList_ != null && v.uiGachaExecButtonList_.Count > 0)
				v.uiGachaExecButtonList_.Clear();

			if(v.statusTipList_ != null && v.statusTipList_.Count > 0)
			{
				foreach(var statusTip in v.statusTipList_)
				{
					GameObject.Destroy(statusTip);
				}
				v.statusTipList_.Clear();
			}

			if(v.tipRootTrans_ != null)
			{
				GameObject.Destroy(v.tipRootTrans_.gameObject);
			}
		}

		gachaTipBGSortedTransforms_.Clear();
		gachaTipDatas_.Clear();
	}

	/// <summary>
	/// ガチャを実際に引くのに使います
	/// </summary>
	/// <param name="cb">Cb.</param>
	public void SetCB_GachaSelected(Action<Param.GachaManageData, bool, bool> cb)
	{
		// A null callback is ignored, and the one already set is kept.
		if(cb != null) gachaSelectedCB_ = cb;
	}

	/// <summary>
	/// Tipの展開が終了したときに
	/// </summary>
	/// <param name="arg1">Arg1.</param>
	private void OnDetailOpenFinish(Transform arg1)
	{
		if(arg1 == null || gachaTipDatas_ == null || gachaTipDatas_.Count == 0) return;
		foreach(var t in gachaTipDatas_)
		{
			// Only a tip that is still open is marked, so the finish event of a closing tween
			// changes nothing here.
			if(t.tipRootTrans_ == arg1 && t.isDetailOpen_)
			{
				t.isDetailOpenAndTweenEnd_ = true;
				evGachaDetailOpenFinish_.parameters[0].value = null;
				break;
			}
		}
	}

	/// <summary>
	/// アニメーションが終わった際の処理
	/// </summary>
	/// <param name="arg1">Parent = BottomWidet</param>
	private void OnDetailAnimationFinish(Transform arg1)
	{
		// The flag is cleared even when no tip root was passed.
		isGachaDetailAnimate_ = false;
		if(arg1 == null) return;

		evGachaDetailOpenFinish_.parameters[0].value = null;
	}

	private void OnScrollBarDragging()
	{
		if(!isScrollBarDragging_)
		{
			// The scroll bar value is recorded once, at the first dragging callback of each drag.
			uiScrollBarPrevValue_ = uiScrollBar_.value;
			isScrollBarDragging_ = true;
		}
	}

	private void OnScrollBarDragFinish()
	{
		isScrollBarDragging_ = false;
		uiScrollView_.UpdateScrollbars();

		// 負数なら上を向いてドラッグしてる
		if(uiScrollBar_.value != uiScrollBarPrevValue_ && uiScrollBar_.value - uiScrollBarPrevValue_ < 0){
			tipFocusDirectionTop_ = true;
		}
	}

	/// <summary>
	/// Gachasステータス部分のColliderを「一斉」に「全行程」で切ります
	/// </summary>
	/// <param name="gachaTipData"></param>
	/// <param name="flg"></param>
	private void EnableStateTipCollider(GachaListTipData gachaTipData, bool flg)
	{
		// Does nothing for a null tip or an empty collider list.
		if(gachaTipData != null && gachaTipData.statusTipColliderList_ != null && gachaTipData.statusTipColliderList_.Count > 0)
		{
			foreach(var v in gachaTipData.statusTipColliderList_)
			{
				v.enabled = flg;
			}
		}
	}

	/// <summary>
	/// GachaのTipパネルのアニメーションコントロール
	/// </summary>
	private void UpdateGachaListTip()
	{
		foreach(var t in gachaTipDatas_)
		{
			// 表示してないなら不要な処理はスキップ
			if(t.statusTipList_ == null || t.statusTipList_.Count == 0 || !t.tipRootTrans_.gameObject.activeSelf){ continue; }

			// ショップ案内表示用のTipは1つだけのため。Tipが1枚しか無いなら、ArrowNextとArrowPrevが要らないので消す
			if(t.statusTipList_.Count <= 1) {
				// With a single page, isScrollEnd_ is set false, which makes moveTip refuse to
				// page.
				t.isScrollEnd_ = false;
				t.arrowStatusPrev_.enabled = false;
				t.arrowStatusNext_.enabled = false;
			}
			else
			{
				// 現在ドラッグしてるか
				if(t.uiScrollView_ != null && t.uiScrollView_.enabled)
				{
					if(t.uiScrollView_.isDragging) t.isScrollEnd_ = false;
					else t.isScrollEnd_ = true;
				}

				// Padding計算して、ガチャ用のScroll位置を計算
				int findChildID = (int)((t.uiGrid_.cellWidth * 0.5f - t.uiScrollView_.transform.localPosition.x) / (int)t.uiGrid_.cellWidth);
				findChildID *= findChildID < 0 ? -1 : 1;

				findChildID = Mathf.Min(t.statusTipList_.Count - 1, findChildID);
				findChildID = Mathf.Max(0, findChildID);

				// アニメーション制御(もっといい方法は探してるのだが。)
				// 相変わらず左右の<<画面外バグ>>に足を取られて、微妙なプログラムになってしまってるので以降、要改善
				// やるとしたら、何枚目のタブを現在参照してるのかを定義して、それを元に比較すべき。
				// ちゃんと両端の端点とかが切れて見えるバグも改善した。
				t.arrowStatusPrev_.enabled = findChildID > 0;
				t.arrowStatusNext_.enabled = findChildID < t.statusTipList_.Count - 1;
			}

			// アニメーションのイベントとったほうが絶対に良いんだろうけど、諸事情で時間計って戻すノリで。
			// (Tweenのイベント取るやり方だと、子の移動系アニメーションとか色々微妙に間に合わないことが判明した)
			if(!t.isDetailOpenAndTweenEnd_ && t.tweenLongestDuration_ > 0.0f)
			{
				t.tweenCurrentDuration_ += Time.deltaTime;
				if(t.tweenLongestDuration_ <= t.tweenCurrentDuration_)
				{
					t.isDetailOpenAndTweenEnd_ = true;
					if(evGachaDetailOpenFinish_ != null)
					{
						evGachaDetailOpenFinish_.parameters[0].value = null;
					}
					Debug.Log("Tween時間で強制停止");
				}
			}
		}
	}

	/// <summary>
	/// 各ガチャ実行ボタンの有効状態の更新
	/// </summary>
	private void UpdateTipListGachaExecButton()
	{
		if(uiScrollView_ != null)
		{
			Vector3[] panelLT = uiScrollView_.panel.worldCorners;
			// Corners 0 and 2 are bottom-left and top-right, so this is the panel's middle; the
			// second point is the top-right corner.
			Vector3 viewCenterPos = (panelLT[2] + panelLT[0]) * 0.5f;
			Vector3 screenBottomCornerPos = panelLT[2];
			
			foreach(var tipData in gachaTipDatas_)
			{
				// 詳細表示中のTipじゃないなら、次のTipを見る
				if(!tipData.isDetailOpen_) continue;

				if(tipData.uiGachaExecButtonList_ == null || tipData.uiGachaExecButtonList_.Count == 0) continue;
				
				// ガチャ実行ボタンの先頭の位置参照する(両方共、位置を列間するように設定されているので発生する)
				float buttonPos_y = tipData.uiGachaExecButtonList_[0].transform.position.y;
				
				// ここでクリップ
				if(-viewCenterPos.y > buttonPos_y && buttonPos_y > -screenBottomCornerPos.y)
				{
					SetEnableGachaExecButton(tipData, true);
				}
				else
				{
					SetEnableGachaExecButton(tipData, false);
				}
			}
		}
	}

	private void SetEnableGachaExecButton(GachaListTipData tipData, bool enabled)
	{
		if(tipData == null || tipData.uiGachaExecButtonList_ == null || tipData.uiGachaExecButtonList_.Count == 0) return;

		// The state is set without the immediate flag, and isGachaExecButtonEnable_ is what
		// MyOnClick checks before a draw.
		UIButtonColor.State state = enabled == true ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
		foreach(var button in tipData.uiGachaExecButtonList_)
		{
			button.SetState(state, false);
		}

		tipData.isGachaExecButtonEnable_ = enabled;
	}

	/// <summary>
	/// TYPE_MAX also stands for an unknown gacha type returned by ConvertGachaTypeToTipType.
	/// </summary>
	public enum eGachaTipType
	{
		UNIT,
		CRANE,
		UNIT_SLAYER,
		STEPUP_UNIT,
		STEPUP_CRANE,
		TYPE_MAX
	}

	/// <summary>
	/// Per-tip state, created and filled only in CreateGachaList, and read by Update and the click
	/// handlers.
	/// </summary>
	public class GachaListTipData
	{
		public Transform tipRootTrans_					= null;					// 各Tipに対して決められるGameObjectのTransform
		public List<GameObject> statusTipList_			= null;					// ステータスTipのGameObjectのリスト
		public List<UIDragScrollView> statusTipDragScrollList_ = null;			// 各ステータスTipのドラッグビューのリスト
		public List<BoxCollider> statusTipColliderList_	= null;					// 各ステータスTipのColliderのリスト
		public GameObject nowStepArrowObj_				= null;					// 現在のステップアノテーションのprefab
		public UIPlayTween[] uiTweens_ 					= null;					// アニメーションの制御を一元的に行う奴ら
		public UIScrollView uiScrollView_ 				= null;					// ステータスTipのスクロール
		public UIGrid uiGrid_							= null;					// ステータスTipの感覚配置
		public UISprite arrowStatusPrev_				= null;					// 状態Tipの左端のアノテーションTip
		public UISprite arrowStatusNext_				= null;					// 状態Tipの右端のアノテーションTip
		public BoxCollider arrow_up_collider			= null;					// 上部のアノテーションボタン
		public UIButton[] uiButtons_ 					= null;					// Tipにあるボタンのリスト
		public List<UIButton> uiGachaExecButtonList_	= null;					// ガチャ実行ボタンのリスト

		public UIWidget bottomWidget_					= null;					// 一番下にある背景パネル	
		public Param.GachaManageData gachaManageData_	= null;					// 当該Tipのガチャの情報
		public Param.UserStepGachaData gachaUserStepData_= null;				// 当該Tipが↑のデータのステップガチャの場合、パフォーマンスを稼げる
		public bool isStepUp_							= false;				// ステップアップガチャっぽいか
		public bool isDetailOpen_						= false;				// 詳細表示してるか
		public bool isDetailOpenAndTweenEnd_			= false;				// 詳細表示とTweenEndを同時に通知する奴
		public bool isGachaExecButtonEnable_			= false;
		/// <summary>
		/// -1 until CreateGachaList computes it; the fallback timer runs only while it is greater
		/// than 0.
		/// </summary>
		public float tweenLongestDuration_				= 0;					// Tween時間を個別で管理できず、手動でPlayするのであれば、全支点で設定する必要がある
		public float tweenCurrentDuration_				= 0;					// 現在何秒Tweenしてるか
		public eGachaTipType enumDrawTipsType_			= eGachaTipType.UNIT;	// Createした時点でT.B.D
		public bool isScrollEnd_ 						= true;					// 時々、画面外表示のエッジの挙動に人力連打するとバグることがある。なので同タイミングでのクリック受付をさせないフラグ(ガチャだけだし、前編クリック受付しないようにしたら良いかも)
		public Vector3 prevTipPostion_					= Vector3.zero;			// Tweenの座標系へ
	}
}
