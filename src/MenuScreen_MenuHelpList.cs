/*
 * Shows a help topic list and a popup window with the chosen topic's text, using the main UI back
 * button to leave the screen or to close the popup. Titles go to the list part; the clicked
 * title's message id is looked up in the title array, and the same index selects the body text.
 * One topic also gets a run of texture attachments counted from the message table. While the popup
 * is open the back button is rebound to close it, and both close paths restore the original
 * binding and slide the list back in.
 */
using System;
using System.Collections;
using UnityEngine;

public class MenuScreen_MenuHelpList : MenuScreenBase
{
	private const int USE_PARTS_MENU_HELP_LIST = 0;
	private const int USE_PARTS_MENU_BG = 1;
	private const int USE_PARTS_MAIN_UI = 2;
	private const int USE_PARTS_HELP_WINDOW = 3;

	private string[] useMenuParts_ = new string[]
	{
		"Prefabs/GUI/Menu/Panel_Menu_2nd_Category",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI",
		"Prefabs/GUI/Menu/Panel_Menu_Window"
	};

	/// <summary>
	/// Allocated only when null or empty, so the same array is reused on later initializations.
	/// </summary>
	private GameObject[] menuPartsObj_;
	private MenuParts_MenuSecondList menuParts_MenuHelpList_;
	private MenuParts_MenuBG menuParts_MenuBG_;
	private MenuParts_MainUI menuParts_MainUi_;
	private MenuParts_HelpWindow menuParts_HelpWindow_;

	/// <summary>
	/// Parallel to helpTextMessageIds: entry i here is the title for body text i, and each body id
	/// is its title id plus one. Both arrays hold 27 entries and must stay the same length and
	/// order.
	/// </summary>
	private int[] helpTitleMessageIds = new int[]
	{
		30000,
		30002,
		30004,
		34000,
		30006,
		30008,
		30010,
		30012,
		30014,
		30016,
		30018,
		34002,
		34022,
		34024,
		34004,
		34006,
		34018,
		34008,
		34010,
		34030,
		34014,
		34016,
		34020,
		34026,
		34028,
		30020,
		30022
	};

	private int[] helpTextMessageIds = new int[]
	{
		30001,
		30003,
		30005,
		34001,
		30007,
		30009,
		30011,
		30013,
		30015,
		30017,
		30019,
		34003,
		34023,
		34025,
		34005,
		34007,
		34019,
		34009,
		34011,
		34031,
		34015,
		34017,
		34021,
		34027,
		34029,
		30021,
		30023
	};

	public MenuScreen_MenuHelpList()
	{
	}

	public override IEnumerator InitializeMenu(MenuManager menuManager, Hashtable args)
	{
		yield return StartCoroutine(base.InitializeMenu(menuManager, args));

		if (null == menuPartsObj_ || 0 == menuPartsObj_.Length)
		{
			menuPartsObj_ = new GameObject[useMenuParts_.Length];
		}
		menuPartsObj_[0] = menuManager.GetMenuParts<MenuParts_MenuSecondList>(useMenuParts_[0]);
		menuPartsObj_[2] = menuManager.GetMenuParts(useMenuParts_[2]);
		menuPartsObj_[1] = menuManager.GetMenuParts<MenuParts_MenuBG>(useMenuParts_[1]);

		menuPartsObj_[3] = menuManager.GetMenuParts<MenuParts_HelpWindow>(useMenuParts_[3]);

		menuPartsObj_[0].SetActive(true);

		this.menuParts_MenuHelpList_ = menuPartsObj_[0].GetComponent<MenuParts_MenuSecondList>();
		this.menuParts_MenuBG_ = menuPartsObj_[1].GetComponent<MenuParts_MenuBG>();
		this.menuParts_MainUi_ = menuPartsObj_[2].GetComponent<MenuParts_MainUI>();

		this.menuParts_HelpWindow_ = menuPartsObj_[3].GetComponent<MenuParts_HelpWindow>();

		args.Add("message_IDs", helpTitleMessageIds);

		// None of the three part initializations is awaited.
		StartCoroutine(this.menuParts_MenuBG_.InitializeParts(args));
		StartCoroutine(this.menuParts_MenuHelpList_.InitializeParts(args));
		StartCoroutine(this.menuParts_HelpWindow_.InitializeParts(args));

		this.menuParts_MenuBG_.SetTransitionThrough(true);

		this.menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		this.menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1329);
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));

		this.menuParts_MenuHelpList_.SetButtonCB_ChoiceList(new MenuParts_MenuSecondList.ButtonCB_ChoiceList(this.OnButton_ChoiceHelpTip));
		this.menuParts_HelpWindow_.SetButtonCB_Ok(new MenuParts_HelpWindow.ButtonCB(this.OnButton_HelpWindow_Ok));

		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40009));

		StartCoroutine(this.execute());
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());

		Debug.Log("MenuScreen MenuListSelect start.");
	}

	public override IEnumerator InitializeTween()
	{
		yield return StartCoroutine(this.menuParts_MenuHelpList_.StartList());
	}

	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(this.menuParts_MenuHelpList_.EndList());
	}

	private void OnButton_ChoiceHelpTip(int messageId)
	{
		StartCoroutine(this.ChoiceHelpTip(messageId));
	}

	private IEnumerator ChoiceHelpTip(int messageId)
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		int idx = 0;

		// Linear search with no break: an unknown id leaves idx at 0 and shows the first text, and
		// a duplicated id would pick its last match.
		for (int i = 0; i < helpTitleMessageIds.Length; ++i)
		{
			if (messageId == helpTitleMessageIds[i])
			{
				idx = i;
			}
		}

		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40000));
		// While the popup is open, back closes the popup instead of leaving the screen.
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack_EnableHelpWindow));

		this.menuParts_HelpWindow_.SetWindowMainText(TextMessage.Instance.getMessage(helpTextMessageIds[idx]));

		// Index 9 is the tenth topic (title 30016), which also gets attachments.
		if (idx == 9)
		{
			int messageCnt = 0;
			// Counts consecutive ids from 33000 that TextMessage contains; if 33000 and 33001
			// exist but 33002 does not, two attachments are added from the 31000, 32000 and 33000
			// ids at offsets 0 and 1.
			while (TextMessage.Instance.Contains(33000 + messageCnt))
			{
				messageCnt += 1;
			}
			
			for (var i = 0; i < messageCnt; i++)
			{
				this.menuParts_HelpWindow_.SetWindowMainTextAttachTexture(
					TextMessage.Instance.getMessage(31000 + i),
					TextMessage.Instance.getMessage(32000 + i),
					TextMessage.Instance.getMessage(33000 + i)
				);
			}
		}

		this.menuParts_HelpWindow_.SetWindowTitleText(TextMessage.Instance.getMessage(messageId));

		// The list slides out before the popup appears.
		yield return StartCoroutine(this.menuParts_MenuHelpList_.EndList());
		yield return StartCoroutine(this.menuParts_HelpWindow_.AppearPopUp());
	}

	private void OnButton_HelpWindow_Ok()
	{
		StartCoroutine(this.HelpWindow_Ok());
	}

	private IEnumerator HelpWindow_Ok()
	{
		Sound.Instance.playSe(eSe.c_se1, false, 1f);

		// Restores the leave-screen binding before closing, like SubWindowBack_EnableHelpWindow.
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		yield return StartCoroutine(this.menuParts_HelpWindow_.DisapperPopUp());
		yield return StartCoroutine(this.menuParts_MenuHelpList_.StartList());

		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40009));
	}

	private void OnButton_SubWindowBack()
	{
		// Uses no fade, unlike the crane book's back button.
		this.menuManager_.MenuRequestTransition(MenuManager.eMenuType.MenuListSelect, null, FadeMng.eType.None, false);
	}

	private void OnButton_SubWindowBack_EnableHelpWindow()
	{
		StartCoroutine(this.SubWindowBack_EnableHelpWindow());
	}

	private IEnumerator SubWindowBack_EnableHelpWindow()
	{
		this.menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(this.OnButton_SubWindowBack));
		yield return StartCoroutine(this.menuParts_HelpWindow_.DisapperPopUp());
		yield return StartCoroutine(this.menuParts_MenuHelpList_.StartList());

		this.menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40009));
	}

	public override void FinalizeMenu(bool isFading)
	{
		base.FinalizeMenu(isFading);
		this.menuParts_MenuHelpList_.FinalizeParts();
		// Transition-through on the background is turned off and the sub window hidden only when
		// leaving with a fade.
		if (isFading)
		{
			this.menuParts_MenuBG_.SetTransitionThrough(false);
			this.menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}
	}
}
