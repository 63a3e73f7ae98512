/*
 * Builds and runs the crane book screen, which lists every crane whose release time has passed and
 * opens a detail view for a chosen crane. InitializeMenu first reconciles local save data with the
 * one-time rebuild and the optional server fetch, then builds placeholder user cranes from master
 * data, initializes the list and detail parts and starts execute. A looping coroutine paints each
 * icon black or white from LocalSaveData ownership and shows the New badge. ChoiceCrane stops that
 * loop while the detail panel is shown and starts a fresh one afterwards, so every icon is
 * repainted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuScreen_MenuCraneBook : MenuScreenBase
{
	private const int USE_PARTS_MENU_CRANE_LIST = 0;
	private const int USE_PARTS_MENU_BG = 1;
	private const int USE_PARTS_MAIN_UI = 2;
	private const int USE_PARTS_CRANE_DETAIL = 3;

	/// <summary>
	/// Prefab paths indexed by the USE_PARTS_* constants; InitializeMenu reads entries 0 and 3 by
	/// literal index, so the order must stay fixed.
	/// </summary>
	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_monster_list_camera_scroll",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI",
		"Prefabs/GUI/Menu/Panel_Crane_Detail"
	};

	private MenuParts_CraneSelect menuParts_MenuCraneList_;
	private MenuParts_MenuBG menuParts_MenuBG_;
	private MenuParts_MainUI menuParts_MainUi_;
	private MenuParts_CraneDetail menuParts_CraneDetail_;

	/// <summary>
	/// Handle of the running icon painter, kept so ChoiceCrane and FinalizeMenu can stop it before
	/// touching the panels.
	/// </summary>
	private IEnumerator craneIconColorUpdate_;

	public MenuScreen_MenuCraneBook()
	{
	}

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// Runs before the server fetch, so a server list, when fetched, replaces the rebuilt got
		// list.
		this.Ver1_4_0_RebuildBookHaveCranes();

		yield return StartCoroutine(this.GetServerCraneData());
		
		this.menuParts_MenuCraneList_ = menuManager.GetMenuPartsComponent<MenuParts_CraneSelect>(this.useMenuParts_[0]);
		this.menuParts_MainUi_ = menuManager.getMainUI().GetComponent<MenuParts_MainUI>();
		this.menuParts_CraneDetail_ = menuManager.GetMenuPartsComponent<MenuParts_CraneDetail>(this.useMenuParts_[3]);

		this.menuParts_MenuCraneList_.gameObject.SetActive(true);

		Param_m_crane[] mCranes = MasterData.getCraneAllData();
		List<Param.UserCrane> allCranes = new List<Param.UserCrane>();

		// Same Japan-time server clock that isReleased uses; a crane whose release time equals it
		// counts as released here too.
		DateTime servserDateTime = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime);

		for (int i = 0; i < mCranes.Length; i++)
		{
			DateTime releaseDateTime = MasterData.getReleaseScheduleDataFromId(mCranes[i].m_release_schedule_id).GetDateTime();

			if (releaseDateTime > servserDateTime)
			{
				continue;
			}

			Param.UserCrane addCrane = new Param.UserCrane();
			// Negative ids come from the master array index, not the crane id, so each placeholder
			// is distinct; index 0 gives -1 and index 4 gives -5.
			addCrane.id = -1 * (i + 1);
			addCrane.m_crane_id = mCranes[i].id;
			// Level is the max level of the previous crane's rarity, or 1 when the crane has no
			// previous crane.
			Param_m_crane mPrevCrane = MasterData.getCraneData(mCranes[i].prev_crane_id);

			if (mPrevCrane != null)
			{
				Param_m_crane_rarity m_rarity = MasterData.getCraneRarityData(mPrevCrane.crane_rarity);
				addCrane.lv = m_rarity.max_lv;
			}
			else
			{
				addCrane.lv = 1;
			}

			allCranes.Add(addCrane);
		}

		// Hashtable.Add throws on an existing key, so args must not already hold "UserCranes".
		args.Add("UserCranes", allCranes.ToArray());

		yield return StartCoroutine(this.menuParts_MenuCraneList_.InitializeParts(args));
		yield return StartCoroutine(this.menuParts_CraneDetail_.InitializeParts(args));

		MenuParts_CraneSortPanel.ChangeCraneIconSorting(allCranes.ToArray(), null, 0, 11);
		this.menuParts_MenuCraneList_.ResetScrollIcon();
		yield return StartCoroutine(this.menuParts_MenuCraneList_.SetIconRepotison(0));

		// Both parts are initialized before these flags and visibility changes, because their
		// InitializeParts calls have finished by this point.
		this.menuParts_MenuCraneList_.isFinalizeNewCheck_ = false;
		this.menuParts_MenuCraneList_.SetEnableUI(false);
		this.menuParts_CraneDetail_.gameObject.SetActive(false);

		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1324);
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));

		this.menuParts_MenuCraneList_.SetSelectCraneCB_ChoiceCrane(new MenuParts_CraneSelect.SelectCraneCB(this.OnSelect_ChoiceCrane));
		this.menuParts_MenuCraneList_.SetButtonCB_CraneHolding(new MenuParts_CraneSelect.ButtonCB_CraneHoliding(this.OnSelect_HoldCrane));
		
		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40007));
		
		base.StartCoroutine(this.execute());
	}

	protected override IEnumerator execute()
	{
		// Started before base.execute so icons are painted while the base loop runs.
		this.craneIconColorUpdate_ = this.CraneIconColorUpdate();
		base.StartCoroutine(this.craneIconColorUpdate_);

		yield return StartCoroutine(base.execute());

		Debug.Log("MenuScreen MenuListSelect start.");
	}

	private IEnumerator CraneIconColorUpdate()
	{
		// The index is never reset inside the loop, so each icon is painted once per coroutine
		// instance; icons added to the list later are picked up on a later frame. Restarting with
		// a new enumerator starts again from 0.
		int updateIconIdx = 0;

		while (true)
		{
			List<MenuParts_IconCrane> icons = this.menuParts_MenuCraneList_.getCraneIcons();
			while (icons != null && updateIconIdx < icons.Count)
			{
				// The New badge is cleared first and set again only for owned cranes that
				// LocalSaveData still flags, so unowned icons never show it.
				icons[updateIconIdx].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
				icons[updateIconIdx].SetLabelCraneMasterID();

				if (!LocalSaveData.Instance.isGotCrane(icons[updateIconIdx].getMCrane().id))
				{
					icons[updateIconIdx].SetIconSpriteColor(Color.black);
					icons[updateIconIdx].EnableButtonCollider(false);
					icons[updateIconIdx].DisableSlayerIcon();
				}
				else
				{
					icons[updateIconIdx].SetIconSpriteColor(Color.white);
					icons[updateIconIdx].EnableButtonCollider(true);
					if (LocalSaveData.Instance.checkCraneBookNewCraneMasterId(icons[updateIconIdx].getMCrane().id))
					{
						icons[updateIconIdx].SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, true);
					}
				}
				updateIconIdx++;
			}
			yield return null;
		}
	}

	private void OnSelect_ChoiceCrane()
	{
		// Tapping a list entry opens the detail for the list's most recent user crane, while
		// holding an icon passes that icon's own crane.
		base.StartCoroutine(this.ChoiceCrane(this.menuParts_MenuCraneList_.GetMostRecentUserCrane()));
	}

	private void OnSelect_HoldCrane(MenuParts_IconCrane icon)
	{
		base.StartCoroutine(this.ChoiceCrane(icon.getUserCrane(), icon));
	}

	private IEnumerator ChoiceCrane(Param.UserCrane crane, MenuParts_IconCrane icon = null)
	{
		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));

		// The painter is stopped while the list is hidden and restarted at the end with a fresh
		// enumerator.
		if (this.craneIconColorUpdate_ != null)
		{
			this.StopCoroutine(this.craneIconColorUpdate_);
		}

		this.menuParts_MenuCraneList_.gameObject.SetActive(false);
		this.menuParts_CraneDetail_.gameObject.SetActive(true);
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		// Detail initialization is not awaited; setDetail is awaited before fading back in.
		StartCoroutine(this.menuParts_CraneDetail_.InitializeParts(new Hashtable()));
		yield return StartCoroutine(this.menuParts_CraneDetail_.setDetail(crane, true, true));
		this.menuParts_CraneDetail_.gameObject.SetActive(true);
		StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));

		// Blocks until the detail part finishes waiting for the user to close it.
		yield return StartCoroutine(this.menuParts_CraneDetail_.wait(false));

		yield return StartCoroutine(menuManager_.RequestFadeOut(FadeMng.eType.AllMask));
		this.menuParts_CraneDetail_.FinalizeParts();
		this.menuParts_CraneDetail_.gameObject.SetActive(false);
		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MenuCraneList_.gameObject.SetActive(true);

		// With no icon passed in, the list's most recent icon is marked as checked, matching the
		// crane OnSelect_ChoiceCrane displayed.
		MenuParts_IconCrane iconCrane = icon;
		if (icon == null)
		{
			iconCrane = this.menuParts_MenuCraneList_.GetMostRecentCraneIcon();
		}
		
		if (iconCrane != null)
		{
			int icon_m_id = iconCrane.getMCrane().id;
			LocalSaveData.Instance.updateCheckedCraneBookMasterId(icon_m_id);
			iconCrane.SetStateIcon(MenuParts_IconUnit.eIconUnit_State.State_New, false);
		}
		
		this.craneIconColorUpdate_ = this.CraneIconColorUpdate();
		StartCoroutine(this.craneIconColorUpdate_);
		yield return StartCoroutine(menuManager_.RequestFadeIn(FadeMng.eType.AllMask));
	}

	private void OnButton_SubWindowBack()
	{
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.AllMask, false);
	}

	public override void FinalizeMenu(bool isFading)
	{
		// Stopped before the parts are finalized so the painter never touches finalized icons.
		if (this.craneIconColorUpdate_ != null)
		{
			this.StopCoroutine(this.craneIconColorUpdate_);
		}
		base.FinalizeMenu(isFading);

		this.menuParts_MenuCraneList_.SetSelectCraneCB_ChoiceCrane(null);
		this.menuParts_MenuCraneList_.FinalizeParts();
		this.menuParts_CraneDetail_.FinalizeParts();
		
		if (isFading)
		{
			this.menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}

	private IEnumerator GetServerCraneData()
	{
		LocalSaveData localSavedata = LocalSaveData.Instance;

		// Runs only while the inherited flag is set; the flag is cleared after a successful parse,
		// so the fetch happens once.
		if (!localSavedata.inherited_flag_crane_book)
		{
			yield break;
		}

		WWWManager wwwmng = WWWManager.Instance;

		// Retries until getError is not negative, showing the error window after each failure.
		do
		{
			this.menuManager_.showLoadingIcon(true);
			wwwmng.initRequest();
			wwwmng.sendRequest(URL.GET_CRANE_LIST_PROGRESS);

			while (!wwwmng.isDone())
			{
				yield return 0;
			}

			this.menuManager_.showLoadingIcon(false);

			if (wwwmng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheck(wwwmng.getError());
			}
		}
		while (wwwmng.getError() < 0);

		JsonDic dic = new JsonDic(wwwmng.getResponseBody());
		string m_crane_ids = dic.getString("m_crane_ids");

		if (m_crane_ids == null)
		{
			// A response without m_crane_ids leaves the flag set, so the fetch repeats on the next
			// visit.
			yield break;
		}

		string[] crane_ids = m_crane_ids.Split(new char[]
		{
			','
		});

		// The server list replaces both local lists, and every fetched crane is also marked
		// checked. For "3,5,3,x" both lists become [3,5], and "x" is logged and skipped.
		localSavedata.gotCraneIdList_ = new List<int>();
		localSavedata.checkedCraneBookMasterIdList_ = new List<int>();

		foreach (string id in crane_ids)
		{
			try
			{
				int m_crane_id = int.Parse(id);
				if (!localSavedata.gotCraneIdList_.Contains(m_crane_id))
				{
					localSavedata.gotCraneIdList_.Add(m_crane_id);
					localSavedata.checkedCraneBookMasterIdList_.Add(m_crane_id);
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
				continue;
			}
		}
		localSavedata.inherited_flag_crane_book = false;
		localSavedata.save();
	}

	private void Ver1_4_0_RebuildBookHaveCranes()
	{
		// Guarded by a saved flag, so it runs once; the flag is set and saved even when nothing is
		// removed.
		if (!LocalSaveData.Instance.isVer1_4_0_RebuiltCraneBook_)
		{
			// 1.4.0の追加クレーンを省くローカルデータを再構築する
			Param_m_crane[] released = Array.FindAll(MasterData.getCraneAllData(), a => this.isReleased(a));

			// The loop below keeps the largest id among released cranes as last_id.
			int last_id = Array.FindLast(released, a => a != null).id;
			// 一応、全部探索してみる
			foreach (Param_m_crane crane in released)
			{
				if (crane.id > last_id)
				{
					last_id = crane.id;
				}
			}

			// メモリのローカルセーブ
			List<int> got_list = LocalSaveData.Instance.gotCraneIdList_;
			// 列挙中にコレクションを変更できないので、削除対象は別のリストに集める
			List<int> rmv_got_list = new List<int>();

			foreach (int m_crane_id in got_list)
			{
				// Got ids above the newest released crane id are collected for removal; with
				// last_id 40 and got [12,41,45], 41 and 45 go.
				if (m_crane_id <= last_id)
				{
					continue;
				}
				rmv_got_list.Add(m_crane_id);
			}
			// 除かれたものがあれば、カプセルと所持済みのクレーンを復活させる
			if (got_list.RemoveAll(a => { return rmv_got_list.Contains(a); } ) > 0)
			{
				// カプセルから復活
				foreach (int r_id in rmv_got_list)
				{
					// A removed crane whose capsule exists puts the capsule's m_crane_id back into
					// the list.
					Param_m_crane_capsule capsule = MasterData.getCraneCapsule(r_id);
					if (capsule == null)
					{
						continue;
					}

					if (!got_list.Contains(capsule.m_crane_id))
					{
						got_list.Add(capsule.m_crane_id);
					}
				}

				// 所持済みクレーンから復活
				Param.UserCrane[] user_cranes = GetServer_UserCraneMng.GetUserCrane();
				// Every crane the user holds is also added back, so owned cranes stay in the book.
				foreach (Param.UserCrane crane in user_cranes)
				{
					if (!got_list.Contains(crane.m_crane_id))
					{
						got_list.Add(crane.m_crane_id);
					}
				}
			}

			LocalSaveData.Instance.isVer1_4_0_RebuiltCraneBook_ = true;
			LocalSaveData.Instance.save();
		}
	}

	private bool isReleased(Param_m_crane m_crane)
	{
		// A null entry counts as unreleased, so FindAll drops it.
		if (m_crane == null)
		{
			return false;
		}

		DateTime server_time = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime);
		DateTime release_time = MasterData.getReleaseScheduleDataFromId(m_crane.m_release_schedule_id).GetDateTime();

		if (server_time < release_time)
		{
			return false;
		}

		return true;
	}
}
