/*
 * Shows four facilities on a rotating carousel, lets the player spin it with buttons or swipes,
 * and sends an upgrade request for the facility in front. InitializeParts registers global press
 * and drag handlers, and FinalizeParts clears them. Each rotation plays an animator state, shifts
 * rebuildIndex_ by one with wraparound, then moves every icon one slot with changeParent.
 * levelUpAnimationEvent reloads the user's levels into userBase_ and must run before updateInfo,
 * which reads userBase_ to show the potential text and cost and to enable the rebuild button.
 */
using UnityEngine;
using System.Collections;


public class MenuParts_Rebuild : MenuPartsBase
{
	/// <summary>
	/// Facility ids used as rebuildIndex_ values, in the order Initialize puts icons into slots A
	/// to D; Max is the count used for wraparound.
	/// </summary>
	private class RebuildIndex
	{
		public const int Dig = 0;
		public const int Crane_Labo = 1;
		public const int Coliseum = 2;
		public const int Material_Labo = 3;
		public const int Max = 4;
	}

	private Transform transform_;
	private GameObject levelUpObj_;
	private MenuParts_Button rebuildButton_;

	private Transform transDig_;
	private Transform transCrane_Labo_;
	private Transform transColiseum_;
	private Transform transMaterial_Labo_;
	/// <summary>
	/// Carousel slots A to D; each holds one facility icon as child 0, and slot A is drawn in
	/// front.
	/// </summary>
	private Transform[] transABCD_ = new Transform[4];

	private Animator animator_;
	private Animator lvUpAnimater_;

	private TextMessage textMsg_;
	private Param.UserBase userBase_;
	private UILabel labelPotential_;
	private UILabel labelCost_;

	private GameObject rotateList_;

	private PartManager partManager_;

	/// <summary>
	/// Facility currently in front, kept in 0 to 3 by the wraparound after each rotation; it
	/// selects the upgrade URL and the master data read in updateInfo.
	/// </summary>
	private int rebuildIndex_;
	
	private MenuParts_MainUITopStatus statusParts_;

	private bool			bRight_;
	private GameObject collider_;
	/// <summary>
	/// True only while a press that began on collider_ is held; OnDrag ignores drags otherwise.
	/// </summary>
	private bool	bPress_;




	public override void Initialize()
	{
		if (isInit_) {
			return;
		}
		textMsg_ = TextMessage.Instance;
		transform_ = base.transform;
		labelPotential_ = transform_.Find("Caption/Label_Potential").GetComponent<UILabel>();
		labelCost_ = transform_.Find("Caption/BG_01/BG_03/Label_Cost").GetComponent<UILabel>();
		levelUpObj_ = transform_.Find("LevelUp_Rebuild").gameObject;
		lvUpAnimater_ = levelUpObj_.GetComponent<Animator>();
		rebuildButton_ = transform_.Find("Rebuild_Button").gameObject.AddComponent<MenuParts_Button>();
		Utility.setupButton(rebuildButton_.gameObject, true, eButtonTrigger.Click, this);

		Utility.setupButton(transform_.Find("Scroll_Collider/Team_left_Button").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.Find("Scroll_Collider/Team_right_Button").gameObject, true, eButtonTrigger.Click, this);
		collider_ = transform_.Find("Scroll_Collider/Collider").gameObject;
		
		animator_ = GetComponent<Animator>();

		Transform Rotate_List = transform_.Find("Rotate_List");
		transABCD_[0] = Rotate_List.Find("A");
		transABCD_[1] = Rotate_List.Find("B");
		transABCD_[2] = Rotate_List.Find("C");
		transABCD_[3] = Rotate_List.Find("D");	
		rotateList_ = transABCD_[0].parent.gameObject;

		// Icons start in RebuildIndex order, so index 0 (Dig) begins in front in slot A.
		transDig_ = createIcon(transABCD_[0], "Rebuild_Dig");
		transCrane_Labo_ = createIcon(transABCD_[1], "Rebuild_Crane_Labo");
		transColiseum_ = createIcon(transABCD_[2], "Rebuild_Coliseum");
		transMaterial_Labo_ = createIcon(transABCD_[3], "Rebuild_Material_Labo");

		statusParts_ = GameObject.FindGameObjectWithTag("MenuManager").GetComponent<MenuManager>().getMainUI().GetComponent<MenuParts_MainUITopStatus>();
		isInit_ = true;
	}

	/// <summary>
	/// アイコンのロードとセットアップ.
	/// </summary>
	private Transform createIcon(Transform parent, string name)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Menu/" + name)) as GameObject;
		Utility.setParent(obj, parent, true);
		return obj.transform;
	}

	/// <summary>
	/// レベル設定.
	/// </summary>
	private void setLevel(Transform root, int level)
	{
		// Level 5 shows message 4320 followed by 5 and only Sprite_Lv02; the ranges below 3, 3 to
		// 6, 7 to 9 and 10 or more leave exactly one sprite active for any level.
		root.Find("BG_02/Label_Potential").GetComponent<UILabel>().text = (textMsg_.getMessage(4320) + level.ToString());
		
		Transform iconRoot = root.Find("Icon");
		iconRoot.Find("Sprite_Lv01").gameObject.SetActive(level < 3);
		iconRoot.Find("Sprite_Lv02").gameObject.SetActive(level >= 3 && level < 7);
		iconRoot.Find("Sprite_Lv03").gameObject.SetActive(level >= 7 && level < 10);
		iconRoot.Find("Sprite_Lv04").gameObject.SetActive(level >= 10);
	}




	public override IEnumerator InitializeParts(Hashtable args)
	{
		// 初期化.
		Initialize();

		levelUpObj_.SetActive(false);
		gameObject.SetActive(true);




		// レベルアップアニメーション.
		levelUpAnimationEvent();

		// These UICamera delegates are global, so assigning them replaces any earlier handler
		// until FinalizeParts sets them to null.
		UICamera.onPress = new UICamera.BoolDelegate(OnPress);
		UICamera.onDrag = new UICamera.VectorDelegate(OnDrag);

		// Until the building upgrade tutorial is done, the carousel steps left without animation
		// until Coliseum is in front; from index 0 that takes two steps, 0 to 3 to 2.
		if (GetServer_UserDataMng.CheckTutorialPlayed((int)MasterData.Tutorial_Ids.BuildingUpgrade) == false)
		{
			while (rebuildIndex_ != RebuildIndex.Coliseum)
			{
				rebuildIndex_--;
				if (rebuildIndex_ < 0) { rebuildIndex_ += RebuildIndex.Max; }

				updateInfo();
				changeParent(1);
			}
		}

		rotateList_.SetActive(false);
		rotateList_.SetActive(true);
		yield break;
	}

	void OnPress(GameObject go, bool state)
	{
		// Every press event clears the flag first, so a release or a press elsewhere stops swipes.
		bPress_ = false;
		if (state == true && null != go)
		{
			if(go == collider_)
			{
				bPress_ = true;
			}
		}
	}
	
	void OnDrag(GameObject go, Vector2 delta)
	{
		if(bPress_ == false)
		{
			return;
		}

		UICamera cam = UICamera.current;	

		// A single drag event must move beyond the camera threshold: with threshold 20, delta -30
		// rotates left and 10 does nothing. rotAnimation clears bPress_, so one press gives one
		// rotation.
		if ((delta.x) < -cam.touchDragThreshold)	//--- スワイプ(左→右)
		{
			OnClick_Team_left_Button();
		}
		else if ((delta.x) > cam.touchDragThreshold)	//--- スワイプ(右→左)
		{
			OnClick_Team_right_Button();
		}
	}

	public override void FinalizeParts()
	{
		UICamera.onPress = null;
		UICamera.onDrag = null;
	}

	//--------------------------------
	//    レベルアップ.
	//--------------------------------
	public void levelUpAnimationEvent()
	{
		// Speed 0 freezes the carousel animator; rotAnimation sets it to 1 only while a rotation
		// plays.
		animator_.speed = 0;

		userBase_ = GetServer_UserBaseMng.GetUserBase();

		setLevel(transDig_, userBase_.mine_lv);
		setLevel(transCrane_Labo_, userBase_.crane_lab_lv);
		setLevel(transColiseum_, userBase_.colosseum_lv);
		setLevel(transMaterial_Labo_, userBase_.material_lab_lv);

		updateInfo();

		statusParts_.StartCoroutine(statusParts_.CounterBellRoutine());
	}
		
	private void OnClick_Rebuild_Button()
	{
		Sound.Instance.playSe(eSe.k_jg1, false, 1f);
		StartCoroutine(levelUpRoutine());
	}
		
	private IEnumerator levelUpRoutine()
	{
		if (null == partManager_) { partManager_ = GameObject.FindGameObjectWithTag("PartManager").GetComponent<PartManager>(); }
		partManager_.showLoadingIcon(true, true);
		// Input stays blocked while the request is pending and is re-enabled before any error
		// window appears.
		Input.enable = false;
		WWWManager wwwMng = WWWManager.Instance;
		wwwMng.initRequest();
		switch (rebuildIndex_)
		{
		case RebuildIndex.Dig:
			wwwMng.sendRequest(URL.UPGRADE_MINE);
			break;
		case RebuildIndex.Crane_Labo:
			wwwMng.sendRequest(URL.UPGRADE_CRANE_LAB);
			break;
		case RebuildIndex.Coliseum:
			wwwMng.sendRequest(URL.UPGRADE_COLOSSEUM);
			break;
		case RebuildIndex.Material_Labo:
			wwwMng.sendRequest(URL.UPGRADE_MATERIAL_LAB);
			break;
		}

		while (false == wwwMng.isDone() )
		{
			yield return null;
		}
		Input.enable = true;
		partManager_.showLoadingIcon(false, true);

		// A negative error code shows the error window and ends the routine without changing
		// stored user data.
		if (wwwMng.getError() < 0)
		{
			yield return CommErrorWindow.Instance.errorCheck(wwwMng.getError());
			yield break;
		}

		//--- ユーザー基本情報 ---
		Param.UserBase[] userBase;
		JsonParamBase.parce_basic<Param.UserBase>(out userBase, wwwMng.getResponseBody(), "user_base");
		GetServer_UserBaseMng.SetUserBase(userBase);

		//--- ユーザー追加情報 ---
		Param.UserData[] userData;
		JsonParamBase.parce_basic<Param.UserData>(out userData, wwwMng.getResponseBody(), "user_data");
		GetServer_UserDataMng.SetUserData(userData);

		MenuScreen_Home.SetForceEnableServerTransmission();

		// レベルアップイベント.
		levelUpObj_.SetActive(false);
		// Turning the object off and on restarts its animator; the frame wait lets it report the
		// new state's length.
		levelUpObj_.SetActive(true);
		Input.enable = false;
		yield return null;
		float animTime = lvUpAnimater_.GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(animTime);
		Input.enable = true;

		yield break;
	}






	/// <summary>
	/// Plays stateName from its start with input blocked, waits for its length, then replays it at
	/// time 0 with speed 0 to hold the first frame while the caller's changeParent moves the icons.
	/// </summary>
	private IEnumerator rotAnimation(string stateName)
	{
		bPress_ = false;
		Input.enable = false;
		animator_.speed = 1;
		animator_.Play(stateName, 0, 0);
		yield return null;
		// End time is now plus this frame's delta plus the state length, e.g. 10.0 + 0.016 + 0.5 =
		// 10.516.
		float time = Time.time + Time.deltaTime;
		float waitTime = animator_.GetCurrentAnimatorStateInfo(0).length;
		while (Time.time < (time + waitTime))
		{
			yield return null;
		}
		animator_.Play(stateName, 0, 0);
		animator_.speed = 0;
		Input.enable = true;
	}

	private void changeParent(int dir)
	{
		// All four icons are collected before any move, because reparenting changes which object
		// is child 0 of each slot.
		GameObject[] target = new GameObject[4];

		for (int i = 0; i < transABCD_.Length; i++)
		{
			target[i] = transABCD_[i].GetChild(0).gameObject;
		}
		for (int i = 0; i < transABCD_.Length; i++)
		{
			// The icon in slot i moves to slot i + dir modulo 4; C# % keeps the sign, so with dir
			// -1 slot 0 gives -1, corrected to 3.
			int index = (i + dir) % transABCD_.Length;
			if(index < 0)
			{
				index += transABCD_.Length;
			}
			Utility.setParent(target[i], transABCD_[index], true);
		}
		transABCD_[0].GetComponent<UIPanel>().depth = 5;
		transABCD_[1].GetComponent<UIPanel>().depth = 4;
		transABCD_[2].GetComponent<UIPanel>().depth = 3;
		transABCD_[3].GetComponent<UIPanel>().depth = 4;

		rotateList_.SetActive(false);
		rotateList_.SetActive(true);
	}

	//--------------------------------
	//    左回転ボタン.
	//--------------------------------
	private void OnClick_Team_left_Button()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		StartCoroutine(leftRotRoutine());
	}

	private IEnumerator leftRotRoutine()
	{
		bRight_ = false;
		yield return StartCoroutine(rotAnimation("Rebuild_Forward"));
		
		// Index goes down with wraparound (0 becomes 3), and changeParent(1) moves the icon in
		// slot D into slot A, keeping the front icon matched to the index.
		rebuildIndex_--;
		if (rebuildIndex_ < 0) { rebuildIndex_ += RebuildIndex.Max; }

		updateInfo();
		changeParent(1);
	}

	/// <summary>
	/// 右回転ボタン.
	/// </summary>
	private void OnClick_Team_right_Button()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);
		StartCoroutine(rightRotRoutine());
	}

	private IEnumerator rightRotRoutine()
	{
		bRight_ = true;
		yield return StartCoroutine(rotAnimation("Rebuild_Reverse"));
		
		// Mirror of the left rotation: index goes up (3 becomes 0), and changeParent(-1) moves the
		// icon in slot B into slot A.
		rebuildIndex_++;
		if (RebuildIndex.Max <= rebuildIndex_)
		{
			rebuildIndex_ -= RebuildIndex.Max;
		}

		updateInfo();
		changeParent(-1);
	}

	/// <summary>
	/// 情報表示更新.
	/// </summary>
	private void updateInfo()
	{
		// 現在のレベルを取得
		int exp = 0;
		// nextLevel holds the current level; the cost comes from the entry for level + 1, and exp
		// stays 0 when none exists, which shows "-" and disables the button.
		int nextLevel = 1;
		switch (rebuildIndex_)
		{
		case RebuildIndex.Dig:
			nextLevel = userBase_.mine_lv;
			Param_m_mine nextMineData = MasterData.getMineData(nextLevel + 1);
			if (nextMineData != null)
			{
				exp = nextMineData.upgrade_consume_bell;
			}
			break;
		case RebuildIndex.Crane_Labo:
			nextLevel = userBase_.crane_lab_lv;
			Param_m_crane_lab nextCraneLabData = MasterData.getCraneLabData(nextLevel + 1);
			if (nextCraneLabData != null)
			{
				exp = nextCraneLabData.upgrade_consume_bell;
			}
			break;
		case RebuildIndex.Coliseum:
			nextLevel = userBase_.colosseum_lv;
			Param_m_colosseum nextColosseumData = MasterData.getColosseumData(nextLevel + 1);
			if (nextColosseumData != null)
			{
				exp = nextColosseumData.upgrade_consume_bell;
			}
			break;
		case RebuildIndex.Material_Labo:
			nextLevel = userBase_.material_lab_lv;
			Param_m_material_lab nextMateriaLabData = MasterData.getMaterialLabData(nextLevel + 1);
			if (nextMateriaLabData != null)
			{
				exp = nextMateriaLabData.upgrade_consume_bell;
			}
			break;
		}

		// Message id from facility and level: Coliseum (2) at level 3 gives 4700 + 100 + 3 = 4803.
		labelPotential_.text = textMsg_.getMessage(4700 + rebuildIndex_ * 50 + nextLevel);

		if (exp > 0)
		{
			// Enabled only when the cost is at most the current bells; a cost of 500 with 499
			// bells keeps it disabled.
			labelCost_.text = textMsg_.getMessage(4601) + textMsg_.castCtrlCode(textMsg_.getMessage(4602), 1, exp.ToString());
			rebuildButton_.setEnable(exp <= GetServer_UserDataMng.GetUserData().bell_now, false);
		}
		else
		{
			labelCost_.text = textMsg_.getMessage(4601) + "-";
			rebuildButton_.setEnable(false, false);
		}
	}


	private void set_depth(int depth)
	{
		if(bRight_)
		{
			transABCD_[0].GetComponent<UIPanel>().depth = 4;
			transABCD_[1].GetComponent<UIPanel>().depth = 5;
			transABCD_[2].GetComponent<UIPanel>().depth = 4;
			transABCD_[3].GetComponent<UIPanel>().depth = 3;
		}
		else
		{
			transABCD_[0].GetComponent<UIPanel>().depth = 4;
			transABCD_[1].GetComponent<UIPanel>().depth = 3;
			transABCD_[2].GetComponent<UIPanel>().depth = 4;
			transABCD_[3].GetComponent<UIPanel>().depth = 5;
		}
		rotateList_.SetActive(false);
		rotateList_.SetActive(true);
	}
	/// <summary>
	/// Triggers the same left rotation and sound as the left button.
	/// </summary>
	public void TutorialUpdate()
	{
		OnClick_Team_left_Button();
	}
}
