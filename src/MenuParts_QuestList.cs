/*
 * Builds and animates a scrolling NGUI list of the quests in one dungeon. Initialize caches scene
 * objects once, and InitializeParts stores the argument table, which must hold a Param.UserQuest
 * under "UserQuestData". SettingQuestData then reuses or instantiates list-tip prefabs, fills them
 * from master data, sorts the visible ones by order number, and plays a fade followed by a
 * staggered slide-in. After that, two coroutines poll once a second to refresh stamina styling and
 * drop-up event labels. Taps reach MyOnClick and are passed on as quest ids to the callbacks set
 * from outside, and UnsettingQuestData slides the list out and deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// クエスト選択リスト
public class MenuParts_QuestList : MenuPartsBase
{
	// レイアウト時間間隔
	const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;
	// スクロールバー制御する時の並ぶ数
	const int SCROLL_VIEW_ENABLE_NUM = 4;

	// スタミナによるテキスト色コードー(黄色)
	const string STAMINA_NGUI_COLOR_CODE = "ffe220";

	// トランスフォーム
	private Transform transform_ = null;
	// 引数
	private Hashtable args_ = null;

	// 表示するクエストリストデータ数
	private int drawQuestListNum_ = 1;

	// 使用するパーツの子供の名前
	private string[] usePartsChildName_ = new string[] {	"Prefabs/GUI/Quest/Quest_list_tip_01"
															};

#region GameObject

	// クエストリストのPrefab
	private GameObject objQuestListTipResource_ = null;

	// クエストリストのドラッグ対象オブジェクト
	private GameObject objListDraggable_ = null;

	// クエストリストのUIGrid
	private UIGrid listDraggableGrid_ = null;

	// クエストリストのUIScrollView
	private UIScrollView listScrollView_ = null;

	// クエストデータ
	private class QuestData
	{
		// UI_Kari/QuestList_Anchor/QuestList_root/ScrollView/Draggable/QuestList_00/Quest_01に配置されているクエスト情報
		public GameObject objQuestDataRoot_ = null;
		// TweenPosition, TweenAlphaを付けている対象
		public Transform questRootTrans_ = null;
		// 背景
		public UISprite backSprite_ = null;
		// クエスト名ラベル
		public UILabel questTitleLabel_ = null;
		// ステージ数ラベル
		public UILabel questStageNumLabel_ = null;
		// 消費スタミナラベル
		public UILabel questConsumeStaminaLabel_ = null;
		// イベントラベル
		public UILabel questEventLabel_ = null;

		// ボナスオブジェクトの有無 1:有り　0:なし
		public int isBonus_ = -1;
		// ボナスボタンオブジェクト
		public GameObject objBonusButton_ = null;

		// クエストID
		public int questId_ = -1;
		// クエストのオーダー番号
		public int orderNum_ = -1;

		// ステータスアイコンスプライト
		public UISprite StatusIcon = null;

		// SLIDE_INのアニメーションのTweenコンポーネント
		public TweenPosition SlideInTweenPosition = null;
		// SLIDE_INのアニメーションのTweenコンポーネント
		public TweenAlpha SlideInTweenAlpha = null;

		// SLIDE_OUTのアニメーションのTweenコンポーネント
		public TweenPosition SlideOutTweenPosition = null;
		// SLIDE_OUTのアニメーションのTweenコンポーネント
		public TweenAlpha SlideOutTweenAlpha = null;

		// クエスト能選択ボタンのコライダー
		public Collider ListTipButtonCollider_ = null;
		// クエスト能選択ボタンがクリックされたのか
		public bool isUse_ = false;
		// タップで選択ボタンが全部加える
		public UIButton[] TipButtons_ = null;
		// クエスト能選択ボタンの背景
		public TweenScale TipBackGroundButtonScale_ = null;

		// ルートのコンポーネントのせいで、全体彩度を変化します
		public UIWidget widgetRoot_ = null;

		// 必要のスタミナがあるかどうル
		public bool isStaminaOK_ = false;
	};

	// クエストリストデータ
	private List<QuestData> questListData_ = null;

#endregion GameObject

#region TWEEN

	// TWEEN
	// TWEENお馴染みのLISTコライミネーションのフェードインTweenAlpha
	private TweenAlpha tweenListFade_ = null;
	// スライド　インが終わるフラグ
	private bool isFadeFinish_ = false;

#endregion TWEEN

#region COLLBACK_FUNCTION

	// クエスト選択ボタンを押された時のコールバック関数
	public delegate void ButtonCB(int quest_id);
	/// <summary>
	/// Set by SetButtonCB_QuestList and called from MyOnClick with the tapped entry's questId_;
	/// while it is null, taps on entries only log.
	/// </summary>
	private ButtonCB buttonCB_QuestChoice = null;

	// ボーナスチャレンジボタンが押された時のコールバック関数
	private ButtonCB buttonCB_BonusChallengeChoice = null;

#endregion COLLBACK_FUNCTION

	// スクロールバー
	private UISprite[] spriteScrollBar_ = null;


	private static Dictionary<string, int> nameTable_;

	// QuestData作る
	private QuestData CreateQuestData(GameObject qeustRootObj)
	{
		// Wraps one instantiated list tip and caches its child components by fixed paths under the
		// root. Background, Label_QuestTitle, Button_Bonus, Label_Stage, Label_Stamina and
		// Icon_Status must exist, or the chained GetComponent calls throw. Ids, texts and colors
		// are filled in later by SettingQuestData.
		QuestData qd = new QuestData();

		Transform qeustRootTrans = qeustRootObj.transform;

		qd.objQuestDataRoot_ = qeustRootObj;

		qd.questRootTrans_ = qeustRootTrans;

		// 対象をキャッシュ
		qd.backSprite_ = qeustRootTrans.FindChild("Background").GetComponent<UISprite>();
		qd.questTitleLabel_ = qeustRootTrans.FindChild("Background/Label_QuestTitle").GetComponent<UILabel>();
		qd.objBonusButton_ = qeustRootTrans.FindChild("Background/Button_Bonus").gameObject;
		qd.questStageNumLabel_ = qeustRootTrans.FindChild("Background/Label_Stage").GetComponent<UILabel>();
		qd.questConsumeStaminaLabel_ = qeustRootTrans.FindChild("Background/Label_Stamina").GetComponent<UILabel>();
		// Only a starting value: SettingQuestData overwrites it from master data for every quest
		// it shows.
		qd.isBonus_ = 1;
		qd.StatusIcon = qeustRootTrans.FindChild("Background/Icon_Status").GetComponent<UISprite>();
		qd.TipBackGroundButtonScale_ = null;
		qd.widgetRoot_ = qeustRootObj.GetComponent<UIWidget>();

		// イベント
		qd.questEventLabel_ = null;
		// Event_Type is optional. When it is absent, questEventLabel_ stays null, and every later
		// use of the label checks for null first.
		Transform tra = qeustRootTrans.FindChild("Background/Event_Type");
		if (tra != null)
		{
			GameObject o = tra.gameObject;
			o.SetActive(true);
			qd.questEventLabel_ = o.GetComponent<UILabel>();
			// The label is left inactive; updateQuestEvent activates it only while a matching
			// drop-up event is running.
			o.SetActive(false);
		}

		// Tweens are told apart only by tweenGroupName; if several share a group, the last one
		// returned wins.
		TweenPosition[] tweenPosArray = qeustRootObj.GetComponents<TweenPosition>();
		foreach (var tweenPos in tweenPosArray)
		{
			// LayoutのIN用
			if (tweenPos.tweenGroupName == "slide_in")
			{
				qd.SlideInTweenPosition = tweenPos;
			}

			// LayoutのOUT用
			if (tweenPos.tweenGroupName == "slide_out")
			{
				qd.SlideOutTweenPosition = tweenPos;
			}
		}

		TweenAlpha[] tweenAlphaArray = qeustRootObj.GetComponents<TweenAlpha>();
		foreach (var tweenA in tweenAlphaArray)
		{
			// LayoutのIN用
			if (tweenA.tweenGroupName == "slide_in")
			{
				qd.SlideInTweenAlpha = tweenA;
			}

			// LayoutのOUT用
			if (tweenA.tweenGroupName == "slide_out")
			{
				qd.SlideOutTweenAlpha = tweenA;
			}
		}

		// TWEENアンダブル
		qd.SlideInTweenAlpha.enabled = false;
		// All four slide tweens start disabled so nothing moves on creation. The prefab must carry
		// a TweenPosition and a TweenAlpha in each of the slide_in and slide_out groups, or these
		// assignments throw.
		qd.SlideInTweenPosition.enabled = false;
		qd.SlideOutTweenAlpha.enabled = false;
		qd.SlideOutTweenPosition.enabled = false;

		// クエスト能選択ボタンのコライダー
		qd.ListTipButtonCollider_ = qd.objQuestDataRoot_.GetComponent<Collider>();

		// クエスト選択ボタンのPrefab全部のボタンコンポーネント
		qd.TipButtons_ = qd.objQuestDataRoot_.GetComponents<UIButton>();
		qd.isUse_ = false;

		// Stays false until SettingQuestData compares the quest's stamina cost with current
		// stamina.
		qd.isStaminaOK_ = false;

		return qd;
	}

	// 初期化
	public override void Initialize()
	{
		// イニシャライズ既に終わったら戻る
		if(isInit_)
		{
			// Later calls return here, so cached references and the fade's finish delegate are
			// registered only once per instance. InitializeParts can therefore call this every
			// time and only refresh args_.
			return;
		}

		// Transformをキャッシュ
		transform_ = base.transform;
		// プレハブをキャッシュ
		objQuestListTipResource_ = Resources.Load(usePartsChildName_[0]) as GameObject;
		// スクロール対象オブジェクトキャッシュ
		objListDraggable_ = transform_.FindChild("ScrollView/Draggable").gameObject;
		// グリッドキャッシュ
		listDraggableGrid_ = objListDraggable_.GetComponent<UIGrid>();
		// スクロールビューキャシュ
		listScrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		// クエストデータを作る
		questListData_ = new List<QuestData>();

		// スクロールバーに全部のスプライトをキャッシュ
		spriteScrollBar_ = transform_.FindChild("ScrollBar").GetComponentsInChildren<UISprite>();

		// フェードアルファキャッシュ
		tweenListFade_ = transform_.FindChild("Fade").GetComponent<TweenAlpha>();
		// TweenAlphaのOnFinishedのデリゲートを登録
		tweenListFade_.AddOnFinished(OnFadeFinish);

		// フェードインのアニメーションが終わるかどうルフラグ
		isFadeFinish_ = false;

		// イニシャライズが終わる
		this.isInit_ = true;
	}

	// 初期化するごとに呼ばれる
	public override IEnumerator InitializeParts(Hashtable args)
	{
		// 初期化
		Initialize();

		// 引数キャシュ
		args_ = args;

		// Holds the coroutine while the global Input.enable flag is off, for example while a slide
		// animation still has touch locked.
		while(!Input.enable)
		{
			yield return 0;
		}
	}

	// クエストデータ表示する
	public IEnumerator SettingQuestData(int dungeon_id)
	{
		// Needs args_ from InitializeParts; a missing or wrongly typed "UserQuestData" entry makes
		// this cast fail.
		Param.UserQuest userQuest = (Param.UserQuest)args_["UserQuestData"];

		Param.Dungeon userDungeon = null;

		foreach(Param.Dungeon obj in userQuest.dungeon)
		{
			if(dungeon_id == obj.dungeon_id)
			{
				userDungeon = obj;
				break;
			}
		}

		// When the dungeon id matches no dungeon, the coroutine ends without touching the list.
		if(userDungeon == null)
		{
			yield break;
		}

		// シナリオ１で選択肢未設定の場合はクエスト削除
		if(!GetServer_UserDataMng.CheckTutorialPlayed(5))
		{
			// 既にあるクエスト数で列を作る
			List<Param.Quest> new_quest_list = new List<Param.Quest>();

			// Until tutorial step 5 has been played, only quests with ids of at most 2 are kept.
			// userDungeon.quest is replaced with the shortened array, and the rest of this method
			// uses that array.
			foreach(Param.Quest user_quest in userDungeon.quest)
			{
				if(user_quest.quest_id <= 2)
				{
					new_quest_list.Add(user_quest);
				}
			}
			userDungeon.quest = new_quest_list.ToArray();
		}

		// ユーザークエストサイズキャッシュ
		int questArrayLength = userDungeon.quest.Length;

		// ドラッグ対象オブジェクトを非表示
		objListDraggable_.SetActive(false);

		// クエストリストデータの表示・非表示を切り替え
		for(int i = 0; i < questListData_.Count; i++)
		{
			// Surplus entries are hidden rather than destroyed, so the pool only grows. For
			// example, with 6 pooled entries and 4 quests, indices 0 to 3 are active and 4 to 5
			// are hidden.
			if(i < questArrayLength)
			{
				questListData_[i].objQuestDataRoot_.SetActive(true);
			}
			else
			{
				questListData_[i].objQuestDataRoot_.SetActive(false);
			}
		}

		// 足りないクエストデータインスタンス
		int addListNum = questArrayLength - questListData_.Count;
		// Only the shortfall is instantiated, and each new tip is inserted at index 0. Example:
		// with 4 pooled and 7 quests, 3 tips are added at indices 0 to 2, the old active ones
		// shift to 3 to 6, and all 7 to be filled are in the first questArrayLength slots.
		if(addListNum > 0)
		{
			for(int i = 0; i < addListNum; i++)
			{
				// シリンダダイアログのクエストリストを作る
				GameObject listObj = UnityEngine.Object.Instantiate(this.objQuestListTipResource_) as GameObject;

				// インスタンス～の文字を削除
				listObj.name = listObj.name.Replace("(Clone)", string.Empty);

				// ドラッグ対象に配置
				Utility.setParent(listObj, objListDraggable_.transform, true);
				// Position and scale are reset after parenting; the real row position is set later
				// by StartQuestListSlideInAnimation.
				listObj.transform.localPosition = Vector3.zero;
				listObj.transform.localScale = Vector3.one;

				// クエストリストデータ作る
				questListData_.Insert(0, CreateQuestData(listObj));
			}
		}

		// クエストリストデータ作り直し
		for(int i = 0; i < questArrayLength; i++)
		{
			// クエストリストデータが使うかどうルかチェック
			if(questListData_[i].objQuestDataRoot_.activeSelf)
			{
				// クエストマスターデータキャッシュ
				Param_m_quest mQuest = MasterData.getQuestData(userDungeon.quest[i].quest_id);

				// クエスト名ラベル
				questListData_[i].questTitleLabel_.text = mQuest.name;
				// クエストID
				questListData_[i].questId_ = mQuest.id;
				// クエストの並び順番
				questListData_[i].orderNum_ = mQuest.order_num;
				// ボーナスチャレンジあるかどうル
				questListData_[i].isBonus_ = MasterData.getExistBonusChallengeFromQuestId(mQuest.id) ? 1 : 0;

				// クエストリストコライダー有効
				questListData_[i].ListTipButtonCollider_.enabled = true;

				// イベント
				if (questListData_[i].questEventLabel_ != null)
				{
					// Hidden on every refill; updateQuestEvent decides later whether it shows.
					questListData_[i].questEventLabel_.gameObject.SetActive(false);
				}

				// クエストクリアされたかどうル　該当のアイコンに表示する
				switch((CommonDefine.Quest_Status)userDungeon.quest[i].status)
				{
					// 開始前
					case CommonDefine.Quest_Status.Quest_Status_Not_Open:
						// Not open yet, so no status icon is shown.
						questListData_[i].StatusIcon.enabled = false;
						break;

					// 初回
					case CommonDefine.Quest_Status.Quest_Status_New:
					// New and Lose share the same "new" icon.
					case CommonDefine.Quest_Status.Quest_Status_Lose:
						questListData_[i].StatusIcon.enabled = true;
						questListData_[i].StatusIcon.spriteName = "map_icon_new";
						break;

					// クリア済み
					case CommonDefine.Quest_Status.Quest_Status_Clear:
						questListData_[i].StatusIcon.enabled = true;
						questListData_[i].StatusIcon.spriteName = "map_icon_clear";
						break;

					// 制覇済み
					case CommonDefine.Quest_Status.Quest_Status_Complete:
						questListData_[i].StatusIcon.enabled = true;
						questListData_[i].StatusIcon.spriteName = "map_icon_comp";
						break;
				}
				// コンポーネント使ってないので、手動でサイズ更新
				questListData_[i].StatusIcon.MakePixelPerfect();

				// Buttons tweening Icon_Status get the current status sprite as their normal
				// sprite, so returning to the Normal state shows this entry's icon.
				for(int j = 0; j < questListData_[i].TipButtons_.Length; j++)
				{
					// ステータスアイコンだけのやりたい
					if(questListData_[i].TipButtons_[j].tweenTarget.name == "Icon_Status")
					{
						questListData_[i].TipButtons_[j].normalSprite = questListData_[i].StatusIcon.spriteName;
					}
				}

				// テキストメッセージキャッシュ
				TextMessage text_msg = TextMessage.Instance;
				// ステージ数ラベル
				questListData_[i].questStageNumLabel_.text = text_msg.castCtrlCode(text_msg.getMessage(2153), 1, userDungeon.quest[i].max_stage_num.ToString());
				// 消費スタミナラベル
				questListData_[i].questConsumeStaminaLabel_.text = text_msg.castCtrlCode(text_msg.getMessage(2154), 1, mQuest.consume_stamina.ToString());
				// ボーナスがあるかどうか
				if(questListData_[i].isBonus_ == 0)
				{
					questListData_[i].objBonusButton_.SetActive(false);
				}
				else
				{
					questListData_[i].objBonusButton_.SetActive(true);
				}

				// Example: with stamina 8 and a cost of 10, the entry is marked not OK, every
				// button except those whose tweenTarget name contains "Bonus" is disabled, and the
				// title outline and background are darkened. Once stamina reaches 10,
				// updateByStamina restores it.
				if(StaminaManager.Instance.GetCurrentStamina() < mQuest.consume_stamina)
				{
					questListData_[i].isStaminaOK_ = false;

					foreach(UIButton button in questListData_[i].TipButtons_)
					{
						// Bonus buttons stay usable even when stamina is too low for the quest
						// itself.
						if(!button.tweenTarget.name.Contains("Bonus"))
						{
							button.SetState(UIButtonColor.State.Disabled, true);
						}
					}

					// クエストナイムラベルを暗くする
					questListData_[i].questTitleLabel_.effectColor = new Color(0.392f, 0.3804f, 0.37255f);

					// クエスト能のタッチされたアニメーションを有効にする
					foreach(UIButtonScale button in questListData_[i].objQuestDataRoot_.GetComponentsInChildren<UIButtonScale>(true))
					{
						button.enabled = true;
					}

					// 背景を暗くする
					questListData_[i].backSprite_.color = new Color(0.392f, 0.392f, 0.392f);
				}
				else
				{
					// Affordable entries get the same normal button states and bright colors that
					// updateByStamina applies later.
					questListData_[i].isStaminaOK_ = true;

					foreach(UIButton button in questListData_[i].TipButtons_)
					{
						button.SetState(UIButtonColor.State.Normal, true);
					}

					// クエストナイムラベルを明るくする
					questListData_[i].questTitleLabel_.effectColor = new Color(0.9765f, 0.945f, 0.9294f);
					// クエスト能のタッチされたアニメーションを有効にする
					foreach(UIButtonScale button in questListData_[i].objQuestDataRoot_.GetComponentsInChildren<UIButtonScale>(true))
					{
						button.enabled = true;
					}

					// 背景を明るくする
					questListData_[i].backSprite_.color = Color.white;
				}

				// Only drop-up events whose target id is this quest set the label text; showing
				// and hiding the label is left to updateQuestEvent.
				Param.HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();

				if (homeData != null)
				{
					Param.EventData[] eventData = homeData.event_data;

					if (eventData != null)
					{
						for (int j = 0; j < eventData.Length; ++j)
						{
							Param.EventData e = eventData[j];

							if (e.event_type == (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Dropup && e.event_target_id == questListData_[i].questId_)
							{
								if (questListData_[i].questEventLabel_ != null)
								{
									// The shown multiplier is (100 + event_value) / 100, rounded.
									// For example, an event_value of 100 gives 2.0, shown as "2".
									float dropUpRate = (100F + e.event_value) * 0.01f;
									questListData_[i].questEventLabel_.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(2800), 1, Mathf.RoundToInt(dropUpRate).ToString());
								}
							}
						}
					}
				}
			}
		}

		// オーダー番号で並び直し
		questListData_.Sort(
			(QuestData a, QuestData b) =>
			{
				// Active entries come before inactive ones, active ones sort by ascending
				// orderNum_, and inactive ones compare equal. Example: active orders 3, 1, 2 plus
				// one hidden entry end up as 1, 2, 3, then the hidden one.
				if (a.objQuestDataRoot_.activeSelf != b.objQuestDataRoot_.activeSelf)
				{
					return a.objQuestDataRoot_.activeSelf ? -1 : 1;
				}
				return a.objQuestDataRoot_.activeSelf ? a.orderNum_ - b.orderNum_ : 0;
			});

		// 一番下のリストにスライドアウト終了のデリゲートを登録
		this.questListData_[questArrayLength - 1].SlideOutTweenPosition.AddOnFinished(OnTweenSlideOutFinish);

		// ダイアログのクエストのPrefabのボタンシステムを付け
		foreach(QuestData questDt in questListData_)
		{
			// Runs for every pooled tip, including hidden ones, on each call.
			Utility.setupButtonWithArgument(questDt.objQuestDataRoot_, true, eButtonTrigger.Click, this, null);
		}

		// Limits the slide-in and slide-out loops to the entries filled above, which after sorting
		// are the first questArrayLength items.
		drawQuestListNum_ = questArrayLength;

#region 発動OK！
		// イベントのふつ
		StartCoroutine(updateQuestEvent());

		// UIアニメーション開始
		yield return StartCoroutine(StartQuestListSlideInAnimation());
		// 発動OK！
		StartCoroutine(updateByStamina());
#endregion
	}

	// アニメーションが終わった時のデリゲート
	// フェードイン終了
	private void OnFadeFinish()
	{
		// Registered on the fade tween in Initialize. Both slide animations clear this flag before
		// starting the fade, then wait for it.
		isFadeFinish_ = true;
	}

	// 特に用途なしい
	// Tweenのアニメーションが終わると呼ばれる
	private void OnTweenSlideOutFinish()
	{}

	// クエスト選択ダイアログのスライドインアニメーション
	private IEnumerator StartQuestListSlideInAnimation()
	{
		// 選択肢ダイアログが来る時にタッチを拒否する
		Input.enable = false;

		// スクロールバー無効
		for(int i = 0; i < spriteScrollBar_.Length; i++)
		{
			// Scroll bar sprites are hidden while entries move and shown again once the slide-in
			// ends.
			spriteScrollBar_[i].enabled = false;
		}

		// フェードインアニメーション開始
		isFadeFinish_ = false;
		tweenListFade_.gameObject.SetActive(true);
		tweenListFade_.PlayForward();
		// Resetting between the two plays restarts the fade from its start value, even if an
		// earlier play left it at the end.
		tweenListFade_.ResetToBeginning();
		tweenListFade_.PlayForward();

		// Released by OnFadeFinish when the fade tween finishes.
		while(isFadeFinish_ == false)
		{
			yield return null;
		}

		// インスペクタを設定するとき、Y軌道だけ変更する、Xの方は、Listを作ると自動的に合わせてくれる
		float cellHeight = listDraggableGrid_.cellHeight;

		// 基準座標
		Vector3 reposition = new Vector3(0.0f, 0.0f, 0.0f);

		// 画面外に離す
		for(int i = 0; i < drawQuestListNum_; i++)
		{
			// Entry i is placed at y = -cellHeight × (count - 1 - i). Example: with 3 entries and
			// cellHeight 100, i = 0, 1, 2 get y = -200, -100, 0.
			reposition.y = -cellHeight * (drawQuestListNum_ - 1 - i);

			questListData_[i].objQuestDataRoot_.transform.localPosition = reposition;
		}

		// スライド　インのY軸がインスペクタを設定された値と関連で、計算し直す
		for(int i = 0; i < drawQuestListNum_; i++)
		{
			// Keeps the authored x values but overwrites both y values with the row's y, so the
			// tween moves the entry only horizontally into its row, with z forced to 0.
			questListData_[i].SlideInTweenPosition.to = new Vector3(questListData_[i].SlideInTweenPosition.to.x,
																	questListData_[i].questRootTrans_.localPosition.y,
																	0.0f);
			questListData_[i].SlideInTweenPosition.from = new Vector3(questListData_[i].SlideInTweenPosition.from.x,
																	questListData_[i].questRootTrans_.localPosition.y,
																	0.0f);

			// 透明状態にして
			questListData_[i].widgetRoot_.alpha = questListData_[i].SlideInTweenAlpha.from;
			// 自発オブジェクト表示
			questListData_[i].objQuestDataRoot_.SetActive(true);
		}

		// ドラッグビューを表示
		objListDraggable_.SetActive(true);

		// スクロールビューをリセット、先頭から表示する
		listScrollView_.ResetPosition();

		// Walks from the last index, which has the highest row, down to index 0, starting one
		// entry every 0.0375 s. Entries whose world y lies outside -1 to 1 are snapped straight to
		// the tween's end position and alpha without animating or waiting.
		for(int i = drawQuestListNum_ - 1; i > -1; i--)
		{
			// 位置を計算する
			if(questListData_[i].questRootTrans_.position.y < -1.0f ||
			   1.0f < questListData_[i].questRootTrans_.position.y)
			{
				// 画面の外にある場合、位置を変わらない
				questListData_[i].questRootTrans_.localPosition = questListData_[i].SlideInTweenPosition.to;
				questListData_[i].widgetRoot_.alpha = questListData_[i].SlideInTweenAlpha.to;
				continue;
			}

			// アニメーションを有効にする
			questListData_[i].SlideInTweenAlpha.enabled = true;
			questListData_[i].SlideInTweenPosition.enabled = true;

			// 前と同じ、ローカル変換で登場
			questListData_[i].SlideInTweenPosition.worldSpace = false;

			// アニメーション初期化
			questListData_[i].SlideInTweenAlpha.ResetToBeginning();
			// Reset before playing so each run starts from the from values just computed;
			// worldSpace is false so those local y values apply.
			questListData_[i].SlideInTweenPosition.ResetToBeginning();

			// アニメーション開始
			questListData_[i].SlideInTweenAlpha.PlayForward();
			questListData_[i].SlideInTweenPosition.PlayForward();

			// This delay is the stagger between neighbouring entries; snapped entries skip it
			// through continue.
			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}

		// 最後シーンをダウンロードするクエストリストデータのTweenのデリゲートを走らせる時間を待つ
		yield return new WaitForSeconds(0.2f);

		// 最後シーンはドラッグ対象の座標に返事したくないから、スクロールBarオブジェクトを表示
		for(int i = 0; i < spriteScrollBar_.Length; i++)
		{
			// Re-enabled only after the last started tween has had an extra 0.2 s; touch is
			// released just below.
			spriteScrollBar_[i].enabled = true;
		}

		// タップで選択を許可
		Input.enable = true;
	}

	// クエスト選択ダイアログはスライド　アウトアニメーション
	private IEnumerator StartQuestListSlideOutAnimation()
	{
		// 選択肢ダイアログが来る時にタッチを拒否する
		Input.enable = false;

		// スクロールバー無効
		for(int i = 0; i < spriteScrollBar_.Length; i++)
		{
			spriteScrollBar_[i].enabled = false;
		}

		// スライド　イン・アウトのY軸とリストが出た時のY位置状態を同期to
		for(int i = 0; i < drawQuestListNum_; i++)
		{
			// Like the slide-in, the slide_out tweens get the entry's current local y for both
			// ends, so the exit is horizontal. This loop runs upward from index 0, however.
			questListData_[i].SlideOutTweenPosition.to = new Vector3(questListData_[i].SlideOutTweenPosition.to.x,
																		questListData_[i].questRootTrans_.localPosition.y,
																		0.0f);
			questListData_[i].SlideOutTweenPosition.from = new Vector3(questListData_[i].SlideOutTweenPosition.from.x,
																		questListData_[i].questRootTrans_.localPosition.y,
																		0.0f);
		}

		for(int i = 0; i < drawQuestListNum_; i++)
		{
			// 位置を計算する
			if(questListData_[i].questRootTrans_.position.y < -1.0f ||
			   1.0f < questListData_[i].questRootTrans_.position.y)
			{
				// Entries outside world y -1 to 1 jump to the slide-out end state, and continue
				// skips the stagger delay for them.
				questListData_[i].questRootTrans_.localPosition = questListData_[i].SlideOutTweenPosition.to;
				questListData_[i].widgetRoot_.alpha = questListData_[i].SlideOutTweenAlpha.to;

				continue;
			}
			else
			{
				// リストのやつがローカル変換に行くため
				questListData_[i].SlideOutTweenPosition.worldSpace = false;

				// アニメーション有効
				questListData_[i].SlideOutTweenAlpha.enabled = true;
				// アニメーションを初期化
				questListData_[i].SlideOutTweenAlpha.ResetToBeginning();
				// アニメーション走る
				questListData_[i].SlideOutTweenAlpha.PlayForward();

				// アニメーション有効
				questListData_[i].SlideOutTweenPosition.enabled = true;
				// アニメーションを初期化
				questListData_[i].SlideOutTweenPosition.ResetToBeginning();
				// アニメーション走る
				questListData_[i].SlideOutTweenPosition.PlayForward();
			}

			// Staggers each animated entry by the same interval as the slide-in.
			yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
		}

		// フェードアウトアニメーション開始
		isFadeFinish_ = false;
		// Playing the fade in reverse fires OnFadeFinish again at its start value, which ends the
		// wait below.
		tweenListFade_.PlayReverse();

		// フェードアニメーションが終わるまでに待つ
		while(isFadeFinish_ == false)
		{
			yield return null;
		}

		// タップで選択を許可
		Input.enable = true;
	}

	// スライドアウト後に非表示にする
	public IEnumerator UnsettingQuestData()
	{
		// The slide-out and fade finish before the object is hidden.
		yield return StartCoroutine(StartQuestListSlideOutAnimation());
		this.StopCoroutine(updateByStamina());
		this.StopCoroutine(updateQuestEvent());
		// Deactivating the GameObject also halts every coroutine running on this component,
		// including the two polling loops.
		gameObject.SetActive(false);
	}

	private IEnumerator updateByStamina()
	{
		// Both polling loops wait for Initialize so that questListData_ exists before they read
		// it.
		while (!isInit_)
		{
			yield return new WaitForSeconds(1.0f);
		}

		while (true)
		{
			int currStamina = StaminaManager.Instance.GetCurrentStamina();

			// Only entries marked unaffordable are rechecked each second. Once current stamina
			// covers consume_stamina, an entry gets the enabled, bright look and its flag is set,
			// so it is not checked again even if stamina later drops.
			foreach (QuestData qd in questListData_)
			{
				if (qd.isStaminaOK_)
					continue;

				Param_m_quest mQuest = MasterData.getQuestData(qd.questId_);

				// Entries whose questId_ has no master data are skipped.
				if (mQuest == null)
					continue;

				if (currStamina < mQuest.consume_stamina)
					continue;

#region 色設定 + ボタンがクリックがOKになったとき
				qd.isStaminaOK_ = true;

				foreach (UIButton button in qd.TipButtons_)
				{
					button.SetState(UIButtonColor.State.Normal, true);
				}

				// クエストナイムラベルを明るくする
				qd.questTitleLabel_.effectColor = new Color(0.9765f, 0.945f, 0.9294f);
				// クエスト能のタッチされたアニメーションを有効にする
				foreach (UIButtonScale button in qd.objQuestDataRoot_.GetComponentsInChildren<UIButtonScale>(true))
				{
					button.enabled = true;
				}

				// 背景を明るくする
				qd.backSprite_.color = Color.white;
#endregion
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	private IEnumerator updateQuestEvent()
	{
		while (!isInit_)
		{
			yield return new WaitForSeconds(1.0f);
		}

		// Ends at once if InitializeParts has not stored the argument table.
		if(args_ == null)
		{
			yield break;
		}

		Param.UserQuest quests = args_["UserQuestData"] as Param.UserQuest;
		// Event labels are managed only when area_id is 1; otherwise they stay hidden as
		// SettingQuestData left them.
		if (quests == null
		||  quests.area_id != 1)
		{
			yield break;
		}

		Param.HomeInfoData homeData = GetServer_EventInfoMng.GetEventInfoData();
		// Drop-up events are collected once when the coroutine starts; later changes to the
		// server's event list are not picked up here.
		List<Param.EventData> validEvent = new List<Param.EventData>();

		if (homeData != null)
		{
			Param.EventData[] eventData = homeData.event_data;

			if (eventData != null)
			{
				foreach (Param.EventData e in eventData)
				{
					if (e.event_type != (int)CommonDefine.General_Event_Type.General_Event_Type_Quest_Dropup)
						continue;

					validEvent.Add(e);
				}
			}
		}

		Param.EventData[] eventDataArray = validEvent.ToArray();

		while (true)
		{
			if (eventDataArray != null)
			{
				if (eventDataArray.Length > 0)
				{
					foreach (QuestData qData in questListData_)
					{
						// Events are checked in order, and each one that is not running or targets
						// another quest hides the label. The first running event for this quest
						// shows it and stops the loop. Example: events [A for quest 5, B for quest
						// 7]: for quest 7, A hides the label, then B shows it.
						for (int i = 0; i < eventDataArray.Length; ++i)
						{
							Param.EventData eData = eventDataArray[i];
							if (GetServer_EventInfoMng.isinEvent(eData)
							&&  qData.questId_ == eData.event_target_id)
							{
								if (qData.questEventLabel_ != null
								&&  !qData.questEventLabel_.gameObject.activeSelf)
								{
									qData.questEventLabel_.gameObject.SetActive(true);
								}
								break;
							}

							if (qData.questEventLabel_ != null
							&&  qData.questEventLabel_.gameObject.activeSelf)
							{
								qData.questEventLabel_.gameObject.SetActive(false);
							}
						}
					}
				}
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	public void MyOnClick(UnityEngine.Object arg)
	{
		Debug.Log(arg.name);

		// Passed to the bonus callback if no entry's bonus button matches the clicked object.
		int selectingQuestId = 1;

		switch(arg.name)
		{
			// Finds the tapped tip by comparing it with each entry's root object. The callback
			// fires only when one is set and a match was found.
			case "Quest_list_tip_01":
				int questIndex = -1;
				if(arg != null)
				{
					for(int i = 0; i < questListData_.Count; ++i)
					{
						if(questListData_[i].objQuestDataRoot_ == arg)
						{
							questIndex = i;
							break;
						}
					}
				}

				// ボタンクリック処理コールバック呼び出し
				if(buttonCB_QuestChoice != null && questIndex > -1)
				{
					Debug.Log("クエストID " + questListData_[questIndex].questId_ + " のクエスト押された");
					// クエスト選択ボタン画面処理のコールバックを最終した
					buttonCB_QuestChoice(questListData_[questIndex].questId_);
				}

				break;

			// The clicked bonus button is matched against each entry's objBonusButton_ to find its
			// quest id.
			case "Button_Bonus":
				if(arg != null)
				{
					foreach(QuestData qData in questListData_)
					{
						if(qData.objBonusButton_ == arg)
						{
							selectingQuestId = qData.questId_;
							break;
						}
					}
				}

				Debug.Log("クエストID = [" + selectingQuestId + "] のボナスチャレンジ確認ボタン押された");

				// ボタンクリック処理コールバック呼び出し
				if(buttonCB_BonusChallengeChoice != null)
				{
					// ボーナスチャレンジ確認画面処理のコールバックを最終した
					buttonCB_BonusChallengeChoice(selectingQuestId);
				}

				break;
		}
	}

#region 外部スクリプト
	// クエストリスト用ボタンクリック処理のコールバックをセット
	public void SetButtonCB_QuestList(ButtonCB method)
	{
		// Replaces any earlier callback; passing null leaves taps on quest entries with only a
		// log.
		buttonCB_QuestChoice = method;
	}

	// ボーナスポップアップ用ボタンクリック処理のコールバックをセット
	public void SetButtonCB_BonusPopup(ButtonCB method)
	{
		buttonCB_BonusChallengeChoice = method;
	}
#endregion 外部プラグインを終わる
}
