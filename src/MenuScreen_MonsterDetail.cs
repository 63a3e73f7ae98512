/*
 * Shows the detail panel for the unit passed under "user_unit" and hides the main UI's sub window
 * while it is open. The caller sets the back button's action by passing a MethodInfo and a target
 * under "back_button_method" and "back_button_method_target"; otherwise reflection finds this
 * class's own SetButtonCB_DefaultbackButton, which goes to Home. FinalizeMenuRoutine waits for the
 * base routine and then the panel's unit-lock update, while FinalizeMenu only finalizes the panel.
 */
using System.Collections;
using System;
using System.Reflection;
using UnityEngine;

public class MenuScreen_MonsterDetail : MenuScreenBase
{
	MenuParts_MonsterDetail menuParts_MonsterDetial_ = null;
	MenuParts_MainUI menuParts_MainUi_ = null;

	string[] useMenuParts_ =
	{
		"Prefabs/GUI/Menu/Panel_monster_detail",
		"Menu_MainUI"
	};

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		// Stays null when "user_unit" is absent, and is passed to InitializeParts as it is.
		Param.UserUnit targetUnit = null;
		if(args.ContainsKey("user_unit"))
		{
			targetUnit = (Param.UserUnit)args["user_unit"];
		}

		menuParts_MonsterDetial_ = menuManager_.GetMenuPartsComponent<MenuParts_MonsterDetail>(useMenuParts_[0]);
		menuParts_MainUi_ = menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();

		menuParts_MonsterDetial_.gameObject.SetActive(true);
		menuParts_MainUi_.GetSubWindowObject().SetActive(false);

		yield return StartCoroutine(menuParts_MonsterDetial_.InitializeParts(args, targetUnit, false, true));

		MethodInfo mi = null;
		MonoBehaviour mono = null;
		// Both keys must be present; if only one is passed, the default handler is used.
		if (args.ContainsKey ("back_button_method") && args.ContainsKey ("back_button_method_target")) {
			mi = (MethodInfo)args ["back_button_method"];
			mono = (MonoBehaviour)args ["back_button_method_target"];
		} else {
			Type t = this.GetType ();
			// NonPublic is required because SetButtonCB_DefaultbackButton has no access modifier
			// and so is private; without it GetMethod would return null.
			mi = t.GetMethod ("SetButtonCB_DefaultbackButton", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			mono = this;
		}
		menuParts_MonsterDetial_.SetButtonCB_BackButton (mi, mono);
		menuParts_MainUi_.SetScreenInfo (TextMessage.Instance.getMessage(40000));

		StartCoroutine (execute());
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine (base.execute ());
		Debug.Log ("MenuScreen MonsterDetail start.");
	}

	public override IEnumerator FinalizeMenuRoutine(bool isFading)
	{
		yield return StartCoroutine(base.FinalizeMenuRoutine(isFading));
		yield return StartCoroutine(menuParts_MonsterDetial_.UpdateUnitLock());
	}

	public override void FinalizeMenu(bool isFading)
	{
		menuParts_MonsterDetial_.FinalizeParts();
	}

	void SetButtonCB_DefaultbackButton()
	{
		menuManager_.MenuRequestTransition (MenuManager.eMenuType.Home, null);
	}
}
