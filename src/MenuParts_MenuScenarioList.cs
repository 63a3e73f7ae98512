/*
 * Builds a scrollable list of story scenes from comma-separated played and cleared quest id
 * strings, which SetQuestStatus must store before the first Initialize, because Initialize reads
 * them once and then sets isInit_. Initialize parses the ids, looks each quest up in master data,
 * and turns every available scene half into an entry in three parallel lists, then into one
 * instantiated tip. CreateScenarioListTipData gives each tip its title and its cached slide
 * tweens. slideIn and slideOut then stagger those tweens with Input.enable turned off, and
 * MyOnClick maps a clicked tip back to its scenario name for the choice callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


// シナリオ選択リスト
public class MenuParts_MenuScenarioList : MenuPartsBase
{
    public  delegate void ButtonCB_ScenarioList(string scenerioName);
    public delegate void ScenarioZeroCB();

    // リストがスライドするときの、リストひとつあたりのインターバル
    private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;

    // メンバ変数
    TextMessage text_msg_;
    Transform transform_;
    GameObject tip_prefab_;

	UIScrollBar listScrollBar_;
	UIGrid gridScrollDraggable_;
	UISprite[] spriteScrollBar_;
	UIScrollView scrollView_;

	ButtonCB_ScenarioList buttonCB_ScenarioChoice;
	ScenarioZeroCB scenarioZeroCB_NoScenario;

	bool isNoScenario_;

	/// <summary>
	/// Comma-separated quest ids. Left empty, Split returns one empty string, and its failed
	/// int.Parse is only logged, so no entries are made.
	/// </summary>
	string _played_m_quest_ids_str	= string.Empty;
	string _cleared_m_quest_ids_str	= string.Empty;

	ScenarioTipData[] tip_data_;

	/// <summary>
	/// These three lists are parallel and always grow together, so index i describes one entry in
	/// each of them and in tip_data_.
	/// </summary>
	List<int> userScenarioQuestId;
	List<String> userScenarioName;
	List<int> userScenarioHalfStatus; // 0=Playing,1=FirstHalf,2=SecondHalf

	/// <summary>
	/// Holds the components of one tip, looked up once so the slide coroutines do not search the
	/// hierarchy again.
	/// </summary>
	class ScenarioTipData
	{
		public GameObject obj_root_;

		public TweenPosition tween_in_pos_;
		public TweenPosition tween_out_pos_;
		public TweenAlpha tween_in_alpha_;
		public TweenAlpha tween_out_alpha_;

		public UILabel label_title_;
		public String scenario_name_;

		public UIWidget widget_;
	}

#region Unity lifecycle

	// 最初のフレームの開始直前に１回呼ばれる
    public override void Initialize()
    {
        // Initialize runs only once, so quest status set after the first call is ignored, and so
        // is a no-scenario callback.
        if (isInit_)
        {
            return;
        }

        text_msg_ = TextMessage.Instance;

		transform_ = this.transform;
		tip_prefab_ = Resources.Load("Prefabs/GUI/Menu/Scenario_List_Tip_01") as GameObject;

		listScrollBar_ = transform_.FindChild("ScrollBar").GetComponent<UIScrollBar>();
		scrollView_ = transform_.FindChild("ScrollView").GetComponent<UIScrollView>();
		gridScrollDraggable_ = scrollView_.transform.FindChild("Draggable").GetComponent<UIGrid>();
		spriteScrollBar_ = listScrollBar_.GetComponentsInChildren<UISprite>();

		//-------------------------------
		{
			userScenarioQuestId = new List<int>();
			userScenarioName = new List<string>();
			userScenarioHalfStatus = new List<int>();

			//------
			List<int> aryPlayedUniqIds = new List<int>();
			// An entry that int.Parse rejects (blank, non-numeric or overflowing) is logged and
			// skipped, and a repeated id is kept only once.
			string[] m_quest_ids_1 = _played_m_quest_ids_str.Split(',');
			foreach (string v in m_quest_ids_1)
			{
				try{
					int nPlayedQuestId = int.Parse(v);
					if (!aryPlayedUniqIds.Contains(nPlayedQuestId))
					{
						aryPlayedUniqIds.Add(nPlayedQuestId);
					}
				}
				catch (Exception ex){
					Debug.Log(ex);
				}
			}

			//------
			List<int> aryClearedUniqIds = new List<int>();
			string[] m_quest_ids_2 = _cleared_m_quest_ids_str.Split(',');
			foreach (string v in m_quest_ids_2)
			{
				try{
					int nClearedQuestId = int.Parse(v);
					if (!aryClearedUniqIds.Contains(nClearedQuestId))
					{
						aryClearedUniqIds.Add(nClearedQuestId);
					}
					
					// A cleared id is also merged into the played set, so a cleared quest gets its
					// first-half entry even when it is missing from the played string.
					if (!aryPlayedUniqIds.Contains(nClearedQuestId))
					{
						aryPlayedUniqIds.Add(nClearedQuestId);
					}
				}
				catch (Exception ex){
					Debug.Log(ex);
				}
			}

			//------
			aryPlayedUniqIds.Sort(delegate(int a,int b){ 
				return(a - b);
			});
			aryClearedUniqIds.Sort(delegate(int a,int b){ 
				return(a - b);
			});

			//------
			for (int i=0; i<aryPlayedUniqIds.Count; i++)
			{
				Param_m_quest mdata = MasterData.getQuestData(aryPlayedUniqIds[i]);
				// A quest id that is missing from master data produces no entry at all.
				if (mdata == null)
				{
					continue;
				}

				int nAddCount = 0;

				// 話数
				int nIndexOfQuestIds;
				nIndexOfQuestIds = aryPlayedUniqIds[i];
				// Every played quest with a non-empty scenario_before gets a first-half entry, but
				// only a cleared quest gets its scenario_after entry.
				if (!mdata.scenario_before.Equals(string.Empty))
				{
					userScenarioQuestId.Add(nIndexOfQuestIds);
					userScenarioName.Add(mdata.scenario_before);
					userScenarioHalfStatus.Add(1);// FirstHalf
					++nAddCount;
				}

				if (aryClearedUniqIds.Contains(aryPlayedUniqIds[i]) &&
					!mdata.scenario_after.Equals(string.Empty))
				{
					userScenarioQuestId.Add(nIndexOfQuestIds);
					userScenarioName.Add(mdata.scenario_after);
					userScenarioHalfStatus.Add(2);// SecondHalf
					++nAddCount;
				}

				// When a quest adds one entry, its status becomes 0. For example, a played but
				// uncleared quest with both texts gives one entry with status 0, while a cleared
				// quest with both gives two entries with statuses 1 and 2. Status 0 adds no suffix
				// to the title.
				if (nAddCount == 1)
				{
					userScenarioHalfStatus[userScenarioHalfStatus.Count - 1] = 0;// Playing
				}
			}
		}

		//-------------------------------
		tip_data_ = new ScenarioTipData[userScenarioQuestId.Count];

		Transform trans_pos_base;
		trans_pos_base = gridScrollDraggable_.transform;
		for (int i=0; i<userScenarioQuestId.Count; ++i)
		{
			GameObject tip_obj = Instantiate(tip_prefab_) as GameObject;
			// Each tip is stored at the same index as its entry, and MyOnClick depends on that to
			// find the scenario name.
			tip_data_[i] = CreateScenarioListTipData (tip_obj, userScenarioQuestId[i], userScenarioName[i], userScenarioHalfStatus[i]);
			Utility.setupButtonWithArgument(tip_obj, true, eButtonTrigger.Click, this, null);
			Utility.setParent(tip_obj, trans_pos_base, true);
		}

		// The flag is true only when there are no entries and the callback was already set. If it
		// is set later, slideIn instead runs over an empty array.
		isNoScenario_ = (userScenarioName.Count == 0 && scenarioZeroCB_NoScenario != null);

		isInit_ = true;
	}

	/// <summary>
	/// The scrollbar sprites stay hidden here until slideIn turns them back on, and the coroutine
	/// waits until Input.enable becomes true.
	/// </summary>
	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();

		// スクロールするまでスクロールバーは表示しない
		for (int i = 0; i < spriteScrollBar_.Length; ++i)
			spriteScrollBar_[i].enabled = false;

		while (!Input.enable)
		{
			yield return 0;
		}
	}

	#endregion

	/// <summary>
	/// Follows quest, then dungeon, then area master data. A missing level is logged and leaves its
	/// own name and the names after it empty. The dungeon name is used only when the area id is
	/// greater than 1. Control codes 1, 2 and 3 in message 1322 are replaced with the area, dungeon
	/// and quest names.
	/// </summary>
	ScenarioTipData CreateScenarioListTipData(GameObject objTipRoot, int quest_id, string scenarioName, int scenarioStatus)
	{
		ScenarioTipData data = new ScenarioTipData();

		Transform tagTrans;
		tagTrans = objTipRoot.transform;

		Param_m_quest quest_data = null;
		Param_m_dungeon dungeon_data = null;
		Param_m_area area_data = null;

		string quest_name = string.Empty;
		string dungeon_name = string.Empty;
		string area_name = string.Empty;

		// 各種のデータと名前のセット
        quest_data = MasterData.getQuestData(quest_id);
		if (quest_data == null)
		{
			Debug.LogError ("quest master data dosen't have quest that id is " + quest_id);
		}
		else
		{
			quest_name = quest_data.name;

            dungeon_data = MasterData.getDungeonData(quest_data.m_dungeon_id);
			if (dungeon_data == null)
			{
				Debug.LogError("dungeon master data dosen't have dungeon that id is" + quest_data.m_dungeon_id + ", and having quest " + quest_name);
			}
			else
			{
                area_data = MasterData.getAreaData(dungeon_data.m_area_id);

                if (area_data == null)
				{
					Debug.Log("area master data dosen't have area that id is " + dungeon_data.m_area_id + ", and having dungeon " + dungeon_data.name);
				}
				else
				{
					area_name = area_data.name;

					if (area_data.id > 1)
					{
						dungeon_name = dungeon_data.name;
					}
				}
			}
		}

        data.obj_root_ = objTipRoot;

        data.label_title_ = tagTrans.FindChild("Background/Label_QuestTitle").GetComponent<UILabel>();
        DestroyImmediate(data.label_title_.GetComponent<SimpleMessageDraw>());
		data.label_title_.text = text_msg_.getMessage(1322);
		data.label_title_.text = text_msg_.castCtrlCode(data.label_title_.text, 1, area_name);
		data.label_title_.text = text_msg_.castCtrlCode(data.label_title_.text, 2, dungeon_name);
		data.label_title_.text = text_msg_.castCtrlCode(data.label_title_.text, 3, quest_name);

		// Status 1 adds message 1576 and status 2 adds message 1577 after a full-width space,
		// while status 0 adds nothing.
		if (scenarioStatus == 1)
		{
			data.label_title_.text += "　" + text_msg_.getMessage(1576);
		}
		else if (scenarioStatus == 2)
		{
			data.label_title_.text += "　" + text_msg_.getMessage(1577);
		}

		//----
		data.scenario_name_ = scenarioName;

		data.widget_ = tagTrans.GetComponent<UIWidget>();

		// Tweens are chosen by tweenGroupName. The prefab needs a slide_in and a slide_out
		// TweenPosition and TweenAlpha, because the lines below use all four. If a group has
		// several, the last one found wins.
		TweenPosition[] pos_tweens = objTipRoot.GetComponents<TweenPosition>();
		foreach (TweenPosition tween in pos_tweens)
		{
			if (tween.tweenGroupName == "slide_in")
				data.tween_in_pos_ = tween;

			if (tween.tweenGroupName == "slide_out")
				data.tween_out_pos_ = tween;
		}

		TweenAlpha[] alpha_tweens = objTipRoot.GetComponents<TweenAlpha>();
		foreach (TweenAlpha tween in alpha_tweens)
		{
			if (tween.tweenGroupName == "slide_in")
				data.tween_in_alpha_ = tween;

			if (tween.tweenGroupName == "slide_out")
				data.tween_out_alpha_ = tween;
		}

		// The tip starts at the fade-in alpha, with all tweens disabled so that nothing moves
		// until slideIn.
		data.widget_.alpha = data.tween_in_alpha_.from;
		data.tween_in_alpha_.enabled = false;
		data.tween_out_alpha_.enabled = false;

		data.tween_in_pos_.enabled = false;
		data.tween_out_pos_.enabled = false;

		return data;
	}

	public IEnumerator slideIn()
	{
		// With no scenarios, the callback replaces the whole animation and Input.enable is left
		// untouched.
		if (isNoScenario_)
		{
			scenarioZeroCB_NoScenario();
			yield break;
		}

		Input.enable = false;

		//最後の要素を一番下に下ろす
		float cellHeight = gridScrollDraggable_.cellHeight;
		Vector3 reposition = new Vector3(0.0f, 0.0f, 0.0f);
		for ( int i = 0; i < tip_data_.Length; i++ )
		{
			// Rows are stacked downward from 0. For example, a cellHeight of 100 puts rows at y 0,
			// -100 and -200.
			reposition.y = -cellHeight * i;
			tip_data_[i].obj_root_.transform.localPosition = reposition;
		}

		//位置の初期化
		for ( int i = 0; i < tip_data_.Length; i++ )
		{
			Transform rootTrans = tip_data_[i].obj_root_.transform;

			// Only the y of the tween endpoints is rewritten to match the row, and the x values
			// come from the prefab, so the motion is horizontal.
			tip_data_[i].tween_in_pos_.to = new Vector3(tip_data_[i].tween_in_pos_.to.x, rootTrans.localPosition.y, 0.0f);
			tip_data_[i].tween_in_pos_.from = new Vector3(tip_data_[i].tween_in_pos_.from.x, rootTrans.localPosition.y, 0.0f);

			tip_data_[i].widget_.alpha = tip_data_[i].tween_in_alpha_.from;
			tip_data_[i].obj_root_.SetActive(true);
		}

		gridScrollDraggable_.gameObject.SetActive(true);

		for (int i = 0; i < tip_data_.Length; ++i)
		{
			// これから動く TipData を有効にして、可視化
			tip_data_[i].obj_root_.SetActive(true);

			Transform tipTrans = tip_data_[i].obj_root_.transform;
			// A row whose world-space y is outside the range -1 to 1 jumps straight to its end x
			// and alpha without any wait. Each row inside that range starts its tweens and waits
			// LIST_SLIDE_IN_INTERVAL_TIME before the next row.
			if (tipTrans.position.y > 1.0f || tipTrans.position.y < -1.0f)
			{
				Vector3 tipPos;
				tipPos = tipTrans.localPosition;

				tipPos.x = tip_data_[i].tween_in_pos_.to.x;

				tipTrans.localPosition = tipPos;

				tip_data_[i].widget_.alpha = tip_data_[i].tween_in_alpha_.to;
			}
			else
			{
				tip_data_[i].tween_in_alpha_.enabled = true;
				tip_data_[i].tween_in_pos_.enabled = true;

				tip_data_[i].tween_in_alpha_.ResetToBeginning();
				tip_data_[i].tween_in_pos_.ResetToBeginning();

				tip_data_[i].tween_in_alpha_.PlayForward();
				tip_data_[i].tween_in_pos_.PlayForward();

				// 次を出すタイミングリズムを作る
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		//すべてが出終わるタイミングを作る
		yield return new WaitForSeconds(0.2f);

		// スクロールバー表示
		for (int i = 0; i < spriteScrollBar_.Length; ++i)
			spriteScrollBar_[i].enabled = true;

		// Input is turned back on only after every row has started and 0.2 seconds have passed,
		// which is also when the scrollbar sprites reappear.
		Input.enable = true;

		scrollView_.UpdateScrollbars();

		yield break;
	}

	public IEnumerator slideOut()
	{
		// With no scenarios, slideOut returns without disabling input or touching any tip.
		if (isNoScenario_)
		{
			yield break;
		}

		Input.enable = false;

		//スクロールを止める
		for (int i = 0; i < spriteScrollBar_.Length; ++i)
			spriteScrollBar_[i].enabled = false;

		for (int i = 0; i < tip_data_.Length; ++i)
		{
			Transform rootTrans = tip_data_[i].obj_root_.transform;

			// The slide-out y is taken from each row's current local position, so rows that were
			// scrolled slide out from where they are.
			tip_data_[i].tween_out_pos_.to = new Vector3(tip_data_[i].tween_out_pos_.to.x, rootTrans.localPosition.y, 0.0f);
			tip_data_[i].tween_out_pos_.from = new Vector3(tip_data_[i].tween_out_pos_.from.x, rootTrans.localPosition.y, 0.0f);

			tip_data_[i].tween_in_alpha_.enabled = false;
			tip_data_[i].tween_in_pos_.enabled = false;
		}

		Vector3 tipPos;
		tipPos = new Vector3();

		// The rows leave in reverse order, last row first, using the same skip-or-animate rule as
		// slideIn.
		for ( int i = tip_data_.Length - 1; i > -1; i-- )
		{
			Transform tipTrans = tip_data_[i].obj_root_.transform;
			if ( tipTrans.position.y > 1.0f || tipTrans.position.y < -1.0f )
			{
				tipPos = tipTrans.localPosition;

				tipPos.x = tip_data_[i].tween_out_pos_.to.x;

				tipTrans.localPosition = tipPos;

				tip_data_[i].widget_.alpha = tip_data_[i].tween_out_alpha_.to;
			}
			else
			{
				tip_data_[i].tween_out_pos_.enabled = true;
				tip_data_[i].tween_out_alpha_.enabled = true;

				tip_data_[i].tween_out_pos_.ResetToBeginning();
				tip_data_[i].tween_out_alpha_.ResetToBeginning();

				tip_data_[i].tween_out_pos_.PlayForward();
				tip_data_[i].tween_out_alpha_.PlayForward();

				// 次を出すタイミングリズムを作る
				yield return new WaitForSeconds(LIST_SLIDE_IN_INTERVAL_TIME);
			}
		}

		yield return new WaitForSeconds(0.2f);

		Input.enable = true;
	}

	/// <summary>
	/// Finds the active tip whose root is the clicked object. If nothing matches or no callback is
	/// set, the click does nothing.
	/// </summary>
	private void MyOnClick(GameObject arg)
	{
		// どの Tip が押されたか、謎
		int selected_idx = -1;
		for (int i = 0; i < tip_data_.Length; ++i)
		{
			if (tip_data_[i].obj_root_.activeSelf && tip_data_[i].obj_root_ == arg)
			{
				selected_idx = i;
				break;
			}
		}

		// 選ばれた Tip に関連付けられた、Quest へ進む処理
		if (buttonCB_ScenarioChoice != null && selected_idx > -1)
		{
			buttonCB_ScenarioChoice(tip_data_[selected_idx].scenario_name_);
		}

		return;
	}

	public void SetButtonCB_ChoiceScenarioList(ButtonCB_ScenarioList method)
	{
		buttonCB_ScenarioChoice = method;
	}

	public void SetScenarioZeroCB_NoScenario(ScenarioZeroCB method)
	{
		scenarioZeroCB_NoScenario = method;
	}

	/// <summary>
	/// Tips are only deactivated here, not destroyed, and isInit_ stays true, so a later Initialize
	/// keeps the old tips.
	/// </summary>
	public override void FinalizeParts()
	{
		if (tip_data_ != null && tip_data_.Length > 0)
		{
			for (int i = 0; i < tip_data_.Length; ++i)
			{
				tip_data_[i].obj_root_.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Must be called before the first Initialize, because later values are never parsed.
	/// </summary>
	public void SetQuestStatus(string played, string cleared)
	{
		_played_m_quest_ids_str = played;
		_cleared_m_quest_ids_str = cleared;
	}

}
