/*
 * Extends the friend window with three content panels (confirmation, approval and ID search), a
 * friend tip card built from a prefab, an ID input field and a screen fade overlay. Initialize
 * runs the base caching, then finds the panels and labels and loads two prefabs from Resources.
 * SetFriendData replaces the tip card with a new instance filled by CreateFriendWindowTipData and
 * parents it under the current panel's tip root. ChangeDrawConfirmation and ChangeDrawApproval
 * move that card into the panel they show. A card built with its button enabled is wired through
 * Utility.setupButton, and OnClick_Friend_List_Tip_01 passes the card's friend data to the
 * ButtonCB_ChoiceTip callback.
 */
using System.Collections;
using UnityEngine;

public class MenuParts_FriendWindowTipDraw : MenuParts_FriendWindow
{
	public delegate void ButtonCB_ChoiceTip(Param.FriendData userFriend);

	private MenuParts_FriendList.FriendTipData choiceFriendTipClone_;

	private GameObject objFriendTipRoot_;

	private GameObject objTipRoot_;

	private GameObject objFriendTipResource_;

	private GameObject objUnitIconResource_;

	private GameObject objConfirmationRoot_;

	private GameObject objApprovalRoot_;

	private GameObject objSearchIdRoot_;

	private UILabel labelApprovalText_;

	private ButtonCB_ChoiceTip buttonCB_ChoiceTip;

	private UILabel labelSearchTopLabel_;

	private UILabel labelSearchIdLabel_;

	private UILabel labelSearchInfoLabel_;

	private UILabel labelSearchInputLabel_;

	private UIInput InputSearchFriend_;

	private GameObject objScreenFade_;

	private BoxCollider colliderScreenFade_;

	public override void Initialize()
	{
		if (!isInit_)
		{
			// base.Initialize sets isInit_, but it runs inside this guard, so the lookups below
			// still run on the first call and are skipped on later calls.
			base.Initialize();
			objFriendTipRoot_ = transform_.FindChild("common_window/01_Confirmation/Root_Friend_List_Tip").gameObject;
			objConfirmationRoot_ = transform_.FindChild("common_window/01_Confirmation").gameObject;
			objApprovalRoot_ = transform_.FindChild("common_window/02_Approval").gameObject;
			objSearchIdRoot_ = transform_.FindChild("common_window/03_ID_Search").gameObject;
			objFriendTipResource_ = (GameObject)Resources.Load("Prefabs/GUI/Menu/Friend_List_Tip_01");
			objUnitIconResource_ = (GameObject)Resources.Load("Prefabs/GUI/Menu/hang_item_01");
			labelApprovalText_ = transform_.FindChild("common_window/02_Approval/text_label").GetComponent<UILabel>();
			labelSearchTopLabel_ = transform_.FindChild("common_window/03_ID_Search/MyID_label").GetComponent<UILabel>();
			labelSearchIdLabel_ = transform_.FindChild("common_window/03_ID_Search/Num_label").GetComponent<UILabel>();
			labelSearchInfoLabel_ = transform_.FindChild("common_window/03_ID_Search/text_label").GetComponent<UILabel>();
			labelSearchInputLabel_ = transform_.FindChild("common_window/03_ID_Search/Input/Num_label").GetComponent<UILabel>();
			InputSearchFriend_ = transform_.FindChild("common_window/03_ID_Search/Input").GetComponent<UIInput>();
			objScreenFade_ = transform_.FindChild("Screen_Fade").gameObject;
			// This collider sits on the window root itself, and SetEnableScreenfade switches it
			// together with the Screen_Fade object.
			colliderScreenFade_ = transform_.GetComponent<BoxCollider>();
		}
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		// The base coroutine reaches its yield break without yielding, so StartCoroutine runs it
		// to the end right away, and Initialize has set InputSearchFriend_ before the next line
		// uses it.
		StartCoroutine(base.InitializeParts(args));
		InputSearchFriend_.value = string.Empty;
		yield break;
	}

	public void SetFriendData(Param.FriendData userFriendData, bool isEnableTipButton = false)
	{
		if (objTipRoot_ != null)
		{
			// The previous card is destroyed at once, so the tip root never holds more than one
			// card and choiceFriendTipClone_ always describes the card on screen.
			Object.DestroyImmediate(objTipRoot_);
			objTipRoot_ = null;
		}
		GameObject gameObject = Object.Instantiate(objFriendTipResource_) as GameObject;
		// Unity appends "(Clone)" to instantiated objects, and this restores the prefab's own
		// name.
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
		choiceFriendTipClone_ = CreateFriendWindowTipData(gameObject, userFriendData, isEnableTipButton);
		// objFriendTipRoot_ is whichever panel root the last ChangeDraw call selected, and it
		// starts as the confirmation panel's root.
		Utility.setParent(gameObject, objFriendTipRoot_.transform, false);
		objTipRoot_ = gameObject;
	}

	public void ChangeDrawConfirmation()
	{
		objConfirmationRoot_.SetActive(true);
		objApprovalRoot_.SetActive(false);
		objSearchIdRoot_.SetActive(false);
		// The root is looked up again so that later SetFriendData calls put new cards under this
		// panel, and any existing card is moved here as well.
		objFriendTipRoot_ = transform_.FindChild("common_window/01_Confirmation/Root_Friend_List_Tip").gameObject;
		if (objTipRoot_ != null)
		{
			Utility.setParent(objTipRoot_, objFriendTipRoot_.transform, true);
		}
	}

	public void ChangeDrawApproval()
	{
		objConfirmationRoot_.SetActive(false);
		objApprovalRoot_.SetActive(true);
		objSearchIdRoot_.SetActive(false);
		objFriendTipRoot_ = transform_.FindChild("common_window/02_Approval/Root_Friend_List_Tip").gameObject;
		if (objTipRoot_ != null)
		{
			Utility.setParent(objTipRoot_, objFriendTipRoot_.transform, true);
		}
	}

	public void ChangeDrawSearchId()
	{
		objConfirmationRoot_.SetActive(false);
		objApprovalRoot_.SetActive(false);
		// objFriendTipRoot_ is left unchanged, so the card stays under the previous panel and is
		// hidden along with it.
		objSearchIdRoot_.SetActive(true);
	}

	public void SetEnableScreenfade(bool flg)
	{
		objScreenFade_.SetActive(flg);
		colliderScreenFade_.enabled = flg;
	}

	public long GetSearchFriendInputId()
	{
		// An empty field returns -1. Otherwise long.Parse converts the text, so "123" gives 123.
		// Non-numeric text throws FormatException, and a value beyond the long range throws
		// OverflowException.
		if (InputSearchFriend_.value != string.Empty)
		{
			return long.Parse(InputSearchFriend_.value);
		}
		return -1L;
	}

	public void SetSearchFriendInputStr(string set)
	{
		InputSearchFriend_.value = set;
	}

	public void SetSearchLabelTop(string text)
	{
		labelSearchTopLabel_.text = text;
	}

	public void SetSearchLabelId(string text)
	{
		labelSearchIdLabel_.text = text;
	}

	public void SetSearchLabelInfo(string text)
	{
		labelSearchInfoLabel_.text = text;
	}

	public void SetSearchLabelInput(string text)
	{
		labelSearchInputLabel_.text = text;
	}

	private MenuParts_FriendList.FriendTipData CreateFriendWindowTipData(GameObject objTipRoot, Param.FriendData userFriendData, bool isEnableButton = false)
	{
		MenuParts_FriendList.FriendTipData friendTipData = new MenuParts_FriendList.FriendTipData();
		Transform transform = objTipRoot.transform;
		Param_m_unit unitData = MasterData.getUnitData(userFriendData.friend_m_unit_id);
		TextMessage instance = TextMessage.Instance;
		friendTipData.objFriendTipRoot_ = objTipRoot;
		friendTipData.labelFriendName_ = transform.FindChild("Background/Line_01/Label_FriendName").GetComponent<UILabel>();
		friendTipData.labelFriendRank_ = transform.FindChild("Background/Line_01/Label_FriendLank").GetComponent<UILabel>();
		friendTipData.labelFriendPlayTime_ = transform.FindChild("Background/Line_02/Label_Time_02").GetComponent<UILabel>();
		friendTipData.labelUnitAttack_ = transform.FindChild("Background/Line_02/Label_Attack").GetComponent<UILabel>();
		friendTipData.labelUnitWeight_ = transform.FindChild("Background/Line_02/Label_Weinght").GetComponent<UILabel>();
		friendTipData.labelFriendName_.text = userFriendData.friend_name;
		// Each label's prefab text is passed to castCtrlCode together with the value, and the
		// result replaces the label text.
		friendTipData.labelFriendRank_.text = instance.castCtrlCode(friendTipData.labelFriendRank_.text, 1, userFriendData.friend_rank.ToString());
		// The attack shown is the sum of three fields; for example, base 100, gauge_lvup 20 and
		// gauge_bonus 5 display 125.
		friendTipData.labelUnitAttack_.text = instance.castCtrlCode(friendTipData.labelUnitAttack_.text, 1, (userFriendData.friend_unit_base_attack + userFriendData.friend_unit_gauge_lvup + userFriendData.friend_unit_gauge_bonus).ToString());
		friendTipData.labelUnitWeight_.text = instance.castCtrlCode(friendTipData.labelUnitWeight_.text, 1, unitData.weight.ToString());
		int time = 0;
		int baseNum = 0;
		// GetReceivedDateConvert splits the play minutes into a selector baseNum and an amount
		// time. Selectors 1 to 4 pick messages 7105 to 7108. Any other value leaves the label's
		// prefab text in place.
		MenuPartsUtility.GetReceivedDateConvert(userFriendData.friend_play_minutes, out baseNum, out time);
		switch (baseNum)
		{
		case 1:
			friendTipData.labelFriendPlayTime_.text = instance.castCtrlCode(instance.getMessage(7105), 1, time.ToString());
			break;
		case 2:
			friendTipData.labelFriendPlayTime_.text = instance.castCtrlCode(instance.getMessage(7106), 1, time.ToString());
			break;
		case 3:
			friendTipData.labelFriendPlayTime_.text = instance.castCtrlCode(instance.getMessage(7107), 1, time.ToString());
			break;
		case 4:
			friendTipData.labelFriendPlayTime_.text = instance.castCtrlCode(instance.getMessage(7108), 1, time.ToString());
			break;
		}
		// The unit icon is created under MonsterIcon_Root with a MenuParts_IconUnit added at run
		// time, and its grid drawing and button collider are switched off.
		GameObject gameObject = Object.Instantiate(objUnitIconResource_) as GameObject;
		Utility.setParent(gameObject, transform.FindChild("Background/MonsterIcon_Root"));
		friendTipData.friendUnitIcon_ = gameObject.AddComponent<MenuParts_IconUnit>();
		friendTipData.friendUnitIcon_.InitializeParts(null);
		friendTipData.friendUnitIcon_.SetUnitIcon(userFriendData.friend_m_unit_id);
		friendTipData.friendUnitIcon_.SetLabelUnitLevel(userFriendData.friend_unit_level.ToString());
		friendTipData.friendUnitIcon_.SetChangeDrawGrid(false);
		friendTipData.friendUnitIcon_.EnableButtonCollider(false);
		friendTipData.friendUnitIcon_.SetRarity(userFriendData.friend_unit_create_reason_type);
		friendTipData.spriteLocked_ = transform.FindChild("Background/Icon_Lock").GetComponent<UISprite>();
		// A favorite flag of 0 hides the lock sprite. Any other value leaves it as the prefab sets
		// it.
		if (userFriendData.friend_favorite_flag == 0)
		{
			friendTipData.spriteLocked_.enabled = false;
		}
		friendTipData.spriteConneIcon_ = transform.FindChild("Background/Line_01/Conne_Icon").GetComponent<UISprite>();
		// Friend_Type_None hides the connection icon. The other listed types swap the sprite and
		// call MakePixelPerfect to resize it to the new sprite.
		switch ((CommonDefine.Friend_Type)userFriendData.friend_type)
		{
		case CommonDefine.Friend_Type.Friend_Type_Teacher:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_01";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;
		case CommonDefine.Friend_Type.Friend_Type_Student:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_02";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;
		case CommonDefine.Friend_Type.Friend_Type_Equal:
			friendTipData.spriteConneIcon_.spriteName = "Friend_Conne_Icon_03";
			friendTipData.spriteConneIcon_.MakePixelPerfect();
			break;
		case CommonDefine.Friend_Type.Friend_Type_None:
			friendTipData.spriteConneIcon_.enabled = false;
			break;
		}
		friendTipData.userFriendData_ = userFriendData;
		// The card's own tweeners are turned off so the card shows in its resting state inside the
		// window.
		UITweener[] components = friendTipData.objFriendTipRoot_.GetComponents<UITweener>();
		for (int i = 0; i < components.Length; i++)
		{
			components[i].enabled = false;
		}
		if (!isEnableButton)
		{
			// Without the button, the UIButton components and the collider are all disabled so the
			// card ignores clicks. Otherwise the card is set up as a button targeting this
			// component.
			UIButton[] components2 = objTipRoot.GetComponents<UIButton>();
			for (int j = 0; j < components2.Length; j++)
			{
				components2[j].enabled = false;
			}
			Collider component = objTipRoot.GetComponent<Collider>();
			component.enabled = false;
		}
		else
		{
			Utility.setupButton(objTipRoot, true, eButtonTrigger.Click, this);
		}
		return friendTipData;
	}

	private void OnClick_Friend_List_Tip_01()
	{
		// Nothing happens until both a callback is set and SetFriendData has built a card.
		if (buttonCB_ChoiceTip != null && choiceFriendTipClone_ != null)
		{
			buttonCB_ChoiceTip(choiceFriendTipClone_.userFriendData_);
		}
	}

	public void SetButtonCB_ChoiceTip(ButtonCB_ChoiceTip method)
	{
		buttonCB_ChoiceTip = method;
	}

	public void SetApprovalText(string text)
	{
		labelApprovalText_.text = text;
	}

	public override void FinalizeParts()
	{
		// This matches the base cleanup and does not destroy the tip card, which stays in place
		// until the next SetFriendData replaces it.
		for (int i = 0; i < tweens_.Length; i++)
		{
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
		base.gameObject.SetActive(false);
	}
}
