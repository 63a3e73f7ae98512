/*
 * Runs the mail list screen. At initialisation it reads the user's mails once, wires the list,
 * main UI, large window and small common window parts to callbacks, and shows a popup leading home
 * when the list is empty. Choosing a mail opens the large window, whose buttons claim a gift, mark
 * a notice read, toggle its protection or delete it. Changes go out through
 * NetworkUtility.UpdateMailList, and after a successful request the screen asks for a MailList
 * transition, either directly or from a confirmation popup. Claims first run IsPresentOver, which
 * adds each gift to running per-type totals and compares them with the user's holdings and limits;
 * an over-limit result shows a failure window and blocks until its OK clears isReceiveItemFailed_.
 * Successful claims set flags in isUpdateObjects_, and FinalizeMenuRoutine uses them to refetch
 * user data, cranes, items and units on the way out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuScreen_MailList : MenuScreenBase
{
	/// <summary>
	/// Indices into useMenuParts_; each constant picks the prefab path passed to
	/// GetMenuPartsComponent in InitializeMenu.
	/// </summary>
	const int USE_PARTS_MISSION_LIST			= 0;
	const int USE_PARTS_MAIN_UI					= 1;
	const int USE_PARTS_COMMON_WINDOW_L			= 2;
	const int USE_PARTS_MENU_BG					= 3;
	const int USE_PARTS_COMMON_WINDOW			= 4;

    /// <summary>
    /// Keep the order in step with the USE_PARTS_ constants, since entries are read by those
    /// indices.
    /// </summary>
    string[] useMenuParts_ =
    {
        "Prefabs/GUI/Menu/Panel_mail_list",
        "Menu_MainUI",
        "Prefabs/GUI/Menu/Panel_common_window_L",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Prefabs/GUI/Battle/Panel_common_window",
    };

	/// <summary>
	/// One flag per Object_Type_Data name, marking which kinds of user data must be refetched on
	/// exit; a type's flag sits at its enum value minus one, so Bell's flag is at
	/// (int)Object_Type_Bell - 1.
	/// </summary>
	private bool[] isUpdateObjects_ = new bool[System.Enum.GetNames(typeof(CommonDefine.Object_Type_Data)).Length];

	private MenuParts_MailList			menuParts_MailList_			= null;
	private MenuParts_MainUI			menuParts_MainUi_			= null;
    private MenuParts_CommonWindowLarge menuParts_CommonWindowL_	= null;
	private MenuParts_MenuBG			menuParts_MenuBG_			= null;
	private MenuParts_CommonWindow		menuParts_CommonWindow_		= null;

    /// <summary>
    /// Mail last picked in the list; every large-window handler reads it, so they rely on
    /// MailChoice having run first.
    /// </summary>
    private Param.UserMail				choiceMailData_				= null;

    /// <summary>
    /// Read once in InitializeMenu; handlers change mails on the server and request a MailList
    /// transition rather than editing this array, so the statuses here stay as loaded.
    /// </summary>
    private Param.UserMail[]            userMailData_               = null;

    /// <summary>
    /// Set while an over-limit failure window is up; SetItemReciveFailedWindow waits on it, and
    /// CommonWindowMaxUnit_OK clears it when that window's OK is pressed.
    /// </summary>
    private bool isReceiveItemFailed_ = false;


    //プレゼントオーバーを計算するための値
    private int sumBell_;
    private int sumFriendPt_;
    private int sumUnitNum_;
    private int sumCraneNum_;
    private int sumStoneNum_;
    private int sumScrapNum_;
    /// <summary>
    /// Per-evolution-stone running totals, indexed by object_id minus one and sized to the
    /// evolution stone master data in InitializeMenu.
    /// </summary>
    private int[] sumMatNum_;

	/// <summary>
	/// メニュー初期化関数
	/// </summary>
	public override IEnumerator InitializeMenu( MenuManager menuManager, Hashtable args )
	{
		// The base initialisation is awaited before any part is looked up or shown.
		yield return StartCoroutine( base.InitializeMenu( menuManager, args ) );

        //メール取得
        userMailData_ = GetServer_UserMailMng.GetUserMail();
        Debug.Log("メールの数　= " + userMailData_.Length);

    	// メニューパーツを取得
		menuParts_MailList_			= menuManager_.GetMenuPartsComponent<MenuParts_MailList>( useMenuParts_[ USE_PARTS_MISSION_LIST ] );
		// The main UI is taken from the manager's main UI object, not looked up by path like the
		// other parts.
		menuParts_MainUi_			= menuManager_.getMainUI().GetComponent<MenuParts_MainUI>();
        menuParts_CommonWindowL_	= menuManager_.GetMenuPartsComponent<MenuParts_CommonWindowLarge>( useMenuParts_[ USE_PARTS_COMMON_WINDOW_L ] );
		menuParts_MenuBG_			= menuManager_.GetMenuPartsComponent<MenuParts_MenuBG>(useMenuParts_[USE_PARTS_MENU_BG]);
		menuParts_CommonWindow_		= menuManager_.GetMenuPartsComponent<MenuParts_CommonWindow>(useMenuParts_[USE_PARTS_COMMON_WINDOW]);

		// ミッションリスト表示
		menuParts_MailList_.gameObject.SetActive( true );
		menuParts_MenuBG_.gameObject.SetActive(true);
		// Both parts are set here and set back to false on the Home paths
		// (OnButtonCB_SubWindowBack, CommonWindowNoMailMessage_OK) and, for the background, in
		// FinalizeMenu when fading.
		menuParts_MenuBG_.SetTransitionThrough(true);
		menuParts_MailList_.SetTransitionThrough(true);

        menuParts_MainUi_.GetSubWindowObject().SetActive(true);
        menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(1400);

		// The list part gets the mail array read above; these part initialisations are started
		// without being awaited.
		StartCoroutine(menuParts_MailList_.InitializeParts(args, userMailData_));

        StartCoroutine( menuParts_CommonWindowL_.InitializeParts( args ) );
		StartCoroutine(menuParts_CommonWindow_.InitializeParts(args));

		//メールリストが選ばれたときのコールバック
        menuParts_MailList_.SetButtonCB_MailList( OnButton_MailChoice );
        // All-receive from the list runs AllReceive, and the back button on the main UI's sub
        // window goes home.
        menuParts_MailList_.SetButtonCB_AllMailChoice(OnButtonCB_AllReceive);
        menuParts_MainUi_.SetButtonCB_SubWindowButton(OnButtonCB_SubWindowBack);
        menuParts_CommonWindowL_.SetButtonCB(OnButton_CommonWindowL);
		// Default callback for the small window is the all-receive OK; the no-mail, delete-failed
		// and over-limit flows swap in their own callbacks, and the last two put this one back
		// when closed.
		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowAllRecive);

		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40003));

        // Allocated only once per component, so a repeated InitializeMenu keeps the array;
        // InitOverCalcValue and IsPresentOver index it and need it to exist.
        if (sumMatNum_ == null)
        {
            sumMatNum_ = new int[MasterData.getEvoStoneDataAll().Length];
        }

		StartCoroutine(execute());
	}

	/// <summary>
	/// メニュー実行関数
	/// </summary>
	protected override IEnumerator execute()
	{
		yield return StartCoroutine(base.execute());

		Debug.Log("MenuScreen MailListSelect start.");

        // With no mails in the list part, a one-button popup is shown whose OK runs
        // CommonWindowNoMailMessage_OK and goes home.
        if (menuParts_MailList_.GetMailListNum() == 0)
        {
            menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1401), string.Empty);
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1402));
            // This replaces the all-receive callback set in InitializeMenu; since the screen then
            // leaves for Home, it is not restored.
            menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowNoMailMessage);
            StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
        }
	}

	/// <summary>
	/// メニュー終了関数
	/// </summary>
	public override void FinalizeMenu( bool isFading )
	{
		// Only a fading exit turns off background transition-through and hides the main UI sub
		// window; the large window and list parts are finalised either way.
		if( isFading )
		{
			menuParts_MenuBG_.SetTransitionThrough(false);
            menuParts_MainUi_.GetSubWindowObject().SetActive(false);
		}

		menuParts_CommonWindowL_.FinalizeParts();
		menuParts_MailList_.FinalizeParts();
	}

	//--------------------------------------------
	// 外部コールバック系
	//--------------------------------------------
	/// <summary>
	/// メニュー強制終了前処理
	/// </summary>
	public override IEnumerator FinalizeMenuRoutine( bool isFading )
	{
        // Base cleanup is awaited first; the refetches below then run one after another before the
        // coroutine ends.
        yield return StartCoroutine(base.FinalizeMenuRoutine(isFading));

        //ユーザデータの更新
        if (isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Bell - 1] ||
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone - 1] ||
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Friend_Point - 1] ||
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Scrap - 1])
        {
            // Any one of the four user-data flags triggers a single user data refetch, after which
            // the top status bar is refreshed from GetUserData.
            yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, false));
            menuParts_MainUi_.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(GetServer_UserDataMng.GetUserData());

            // Only these four flags are cleared here, so crane, evolution stone and unit flags
            // stay set after a non-fading exit.
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Bell - 1] = false;
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone - 1] = false;
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Friend_Point - 1] = false;
            isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Scrap - 1] = false;
        }

		// Crane, evolution item and unit lists are refetched only on a fading exit, each with the
		// loading icon shown while its request runs.
		if(isFading)
		{
            if (isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule - 1])
			{
				menuManager_.EnableLoadingIcon(true);
				//ガチャ機獲得可能数取得
				yield return StartCoroutine(GetServer_UserCraneMng.GetServer_UserCrane(true, true, false));
				menuManager_.EnableLoadingIcon(false);
				GetServer_UserCraneMng.SetGotCraneUpdate();
			}
            if (isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone - 1])
			{
				menuManager_.EnableLoadingIcon(true);
				yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem(false));
				menuManager_.EnableLoadingIcon(false);
			}
            if (isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg - 1])
			{
				menuManager_.EnableLoadingIcon(true);
				//ユニット取得可能数取得
				yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits(false));
				menuManager_.EnableLoadingIcon(false);
				GetServer_UserUnitMng.SetGotUnitUpdate();
			}

			// A fading exit ends with every flag cleared, including types that have no refetch
			// here.
			for(int i = 0; i < isUpdateObjects_.Length; i++)
			{
				isUpdateObjects_[i] = false;
			}

		}
		yield break;
	}

	//--------------------------------------------
	// 内部コールバック系
	//--------------------------------------------
	public void OnButton_MailChoice( Param.UserMail mail_data, string window_text )
    {
        // Button handlers only start coroutines, so the list part's callback returns at once.
        StartCoroutine(MailChoice(mail_data, window_text));
    }

    /// <summary>
    /// Fills the large window from the chosen mail and picks its button layout; the buttons are
    /// handled in OnButton_CommonWindowL, which reads the choiceMailData_ set here.
    /// </summary>
    private IEnumerator MailChoice(Param.UserMail mail_data, string window_text)
    {
        //システムボイス
        Sound.Instance.playSe(eSe.c_se1);

        choiceMailData_ = mail_data;

        Debug.Log("選択されたメールの種類 =" + ((CommonDefine.Mail_Type)choiceMailData_.mail_type));
        Debug.Log("選択されたメールの状態 =" + ((CommonDefine.Mail_Status)choiceMailData_.mail_status));

        // Body and title are set before the type check, so they are set even when no window is
        // shown below.
        menuParts_CommonWindowL_.SetWindowMainText(choiceMailData_.mail_body, string.Empty);
        menuParts_CommonWindowL_.SetWindowTitleText(choiceMailData_.title);

        //プレゼントBOXの場合
        if (choiceMailData_.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Present && choiceMailData_.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve)
        {
            // An unclaimed gift gets one OK button, which OnButton_CommonWindowL routes to
            // CommonWindowL_Receive.
            menuParts_CommonWindowL_.ChangePatten_1Button("common_button_02");
            menuParts_CommonWindowL_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1403));
            StartCoroutine(menuParts_CommonWindowL_.AppearCommonWindowPopUp());
        }
        //お知らせの場合
        else if (choiceMailData_.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Message)
        {
            // A notice gets three buttons: left marks it read, centre toggles protection, right
            // deletes.
            menuParts_CommonWindowL_.ChangePatten_3Button();
            menuParts_CommonWindowL_.SetWindowMainText(choiceMailData_.mail_body, string.Empty);
            menuParts_CommonWindowL_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage(1404));

            // The centre label follows the current state, message 1405 when not protected and 1406
            // when protected, matching the toggle in CommonWindowL_Preserve.
            if (choiceMailData_.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_Protect)
            {
                menuParts_CommonWindowL_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(1405));
            }
            else
            {
                menuParts_CommonWindowL_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(1406));
            }
            menuParts_CommonWindowL_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage(1407));

            StartCoroutine(menuParts_CommonWindowL_.AppearCommonWindowPopUp());
        }
        // Any other mail, such as a gift already received, shows no window.
        yield break;
    }

    /// <summary>
    /// Maps the large window's buttons to actions; Button_Ok appears only in the gift layout and
    /// the three side buttons only in the notice layout.
    /// </summary>
    public void OnButton_CommonWindowL(MenuParts_CommonWindow.eCommonWindowButtonType button_type)
    {
        switch (button_type)
        {
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok:
                StartCoroutine(CommonWindowL_Receive());
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left:
                StartCoroutine(CommonWindowL_Ok());
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center:
                StartCoroutine(CommonWindowL_Preserve());
                break;
            case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right:
                StartCoroutine(CommonWindowL_Delete());
                break;
        }
    }

    //プレゼントBOX受取時の処理
    private IEnumerator CommonWindowL_Receive()
    {
        //システムボイス
        Sound.Instance.playSe(eSe.c_se1);

        // Stays 0 unless IsPresentOver reports an over-limit type; it picks the failure message in
        // the switch below.
        int incentiveType = 0;
        Param_m_incentive mIncentive = MasterData.getIncentiveFromId(choiceMailData_.m_incentive_id);

        // Totals are reset so this single gift is judged alone against the user's current
        // holdings.
        InitOverCalcValue();
        // Under the limit, the claim is sent to the server; over it, nothing is sent and only the
        // failure flag is set.
        if (!IsPresentOver(mIncentive, out incentiveType))
        {

            // Input is turned off and the loading icon shown while the request runs; both are
            // restored before the error check.
            Input.enable = false;
            menuManager_.EnableLoadingIcon(true);
            yield return StartCoroutine(NetworkUtility.UpdateMailList(choiceMailData_.id, (int)CommonDefine.Mail_Status.Mail_Status_Recieve));
            menuManager_.EnableLoadingIcon(false);
            Input.enable = true;
            // A negative error code from WWWManager counts as failure: the window closes and the
            // coroutine ends with no flag set and no reload.
            if (WWWManager.Instance.getError() < 0)
            {
                yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
                yield break;
            }

            // Cleared so that the SetItemReciveFailedWindow call after the switch returns at once
            // for a successful claim.
            isReceiveItemFailed_ = false;

            // Marks this gift's type for refetch in FinalizeMenuRoutine.
            UpdateUserParam(mIncentive);

            // Only core stone and bell gifts play the gain animation, with the amount in the
            // matching argument; a 50 bell gift, for example, calls it with (0, 50).
            if (mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone)
            {
                Input.enable = false;
                yield return StartCoroutine(MenuPartsUtility.WaitGetIncentiveAnimationRoutine(mIncentive.num, 0));
                Input.enable = true;
            }
            if (mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell)
            {
                Input.enable = false;
                yield return StartCoroutine(MenuPartsUtility.WaitGetIncentiveAnimationRoutine(0, mIncentive.num));
                Input.enable = true;
            }
        }
        else
        {
            // The failure flag makes SetItemReciveFailedWindow below show its window and wait.
            isReceiveItemFailed_ = true;
        }
        
        // The large window closes on both paths before the reload or the failure window.
        yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
        
        // Only a successful claim reloads the mail list; on failure the current list stays and the
        // failure window follows.
        if (!isReceiveItemFailed_)
        {
            menuManager_.MenuRequestTransition(MenuManager.eMenuType.MailList );
        }


        // incentiveType picks the failure text; each case waits in SetItemReciveFailedWindow until
        // the user presses its OK.
        switch ((CommonDefine.Object_Type_Data)incentiveType)
        {
            case CommonDefine.Object_Type_Data.Object_Type_Bell:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1414)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1415)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
                //ガチャ機
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1413)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
                //進化アイテム
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1416)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
                //フレンドポイント
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1418)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Scrap:
                //スクラップ
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1417)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1412)));
                break;
        }
    }

    //お知らせの、OKボタンを押したときの処理
    private IEnumerator CommonWindowL_Ok()
    {
        //システムボイス
        Sound.Instance.playSe(eSe.c_se1);

        Debug.Log("メールID = " + choiceMailData_.id + "を読んだ");

        // The window closes first on every path, so a notice that is already read just closes with
        // no request or reload.
        yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));

        // Only unread notices send the read status; a failed request leaves the list as it is,
        // without a reload.
        if (choiceMailData_.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Read)
        {
            Input.enable = false;
            menuManager_.EnableLoadingIcon(true);
            yield return StartCoroutine(NetworkUtility.UpdateMailList(choiceMailData_.id, (int)CommonDefine.Mail_Status.Mail_Status_Read));
            menuManager_.EnableLoadingIcon(false);
            Input.enable = true;
            if (WWWManager.Instance.getError() < 0)
            {
                yield break;
            }

            Debug.Log("メールID = " + choiceMailData_.id + "を既読に");
            menuManager_.MenuRequestTransition(MenuManager.eMenuType.MailList);
        }
    }

    //お知らせの、保護ボタンを押した時の処理
    private IEnumerator CommonWindowL_Preserve()
    {

        //システムボイス
        Sound.Instance.playSe(eSe.c_se1);


        // The new status is the opposite of the current one: Protect becomes No_Protect, and any
        // other status becomes Protect.
        CommonDefine.Mail_Status status;
        if (choiceMailData_.mail_status != (int)CommonDefine.Mail_Status.Mail_Status_Protect)
        {
            status = CommonDefine.Mail_Status.Mail_Status_Protect;
        }
        else
        {
            status = CommonDefine.Mail_Status.Mail_Status_No_Protect;
        }

        Input.enable = false;
        menuManager_.EnableLoadingIcon(true);
        yield return StartCoroutine(NetworkUtility.UpdateMailList(choiceMailData_.id, (int)status));
        menuManager_.EnableLoadingIcon(false);
        Input.enable = true;
        // On failure the window closes and the list is not reloaded, so the shown state stays
        // unchanged.
        if (WWWManager.Instance.getError() < 0)
        {
            yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
            yield break;
        }

        Debug.Log("更新後のメールID = " + choiceMailData_.id + "の保護状態 = " + status);

        yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
        // The reload shows the new protection state.
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MailList);
    }

    //お知らせの、削除する 押した時の処理
    private IEnumerator CommonWindowL_Delete()
    {
        //システムボイス
        Sound.Instance.playSe(eSe.c_se2);





        // A protected notice is not sent for deletion; the large window closes and a warning opens
        // in the small window.
        if (choiceMailData_.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_Protect)
        {
            Debug.Log("メールID = " + choiceMailData_.id + "は、保護されているため削除不可");
            yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
            // The warning's OK runs OnButton_CommonWindowDeleteFailed, which closes it and puts
            // back the all-receive callback.
            menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowDeleteFailed);
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1409));
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1408), string.Empty);
            yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());
            yield break;
        }

        Input.enable = false;
        menuManager_.EnableLoadingIcon(true);
        // Deletion uses the same status update call as the other actions, with the Delete status.
        yield return StartCoroutine(NetworkUtility.UpdateMailList(choiceMailData_.id, (int)CommonDefine.Mail_Status.Mail_Status_Delete));
        menuManager_.EnableLoadingIcon(false);
        Input.enable = true;
        if (WWWManager.Instance.getError() < 0)
        {
            yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
            yield break;
        }

        // The window is closed before MailList is requested.
        yield return StartCoroutine(menuParts_CommonWindowL_.DisapperCommonWindowPopUp("out"));
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MailList);
    }

	//すべて受け取りのOK時
	public void OnButton_CommonWindowAllRecive( MenuParts_CommonWindow.eCommonWindowButtonType button_type )
	{
		// Runs for any button of the small window while this callback is set; the button type is
		// not checked.
		StartCoroutine(CommonWindow_AllReceive_OK());
	}

	/// <summary>
	/// Follows a successful all-receive: it closes the confirmation window, plays one gain
	/// animation for the summed core stone and bell, then reloads the list.
	/// </summary>
	private IEnumerator CommonWindow_AllReceive_OK()
	{
		//システムボイス
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
        //獲得演出
        Param_m_incentive mIncentive = null;
        int addCorestone = 0;
        int addBell = 0;
        // The totals cover every unclaimed type 1 mail in the list loaded at initialisation.
        // Example: two mails with 50 and 30 core stone play one animation for 80.
        foreach(Param.UserMail mail in userMailData_)
        {
            // Only gifts that are unclaimed in the array loaded at initialisation count, since
            // this class never updates their statuses.
            if (mail.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Present && mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve)
            {
                mIncentive = MasterData.getIncentiveFromId(mail.m_incentive_id);
                if (mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone)
                {
                    addCorestone += mIncentive.num;
                }
                if (mIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell)
                {
                    addBell += mIncentive.num;
                }
            }
        }
		// The animation is skipped when neither total is positive, for example when every gift was
		// scrap or units.
		if (addCorestone > 0 || addBell > 0)
		{
			Input.enable = false;
            yield return StartCoroutine(MenuPartsUtility.WaitGetIncentiveAnimationRoutine(addCorestone, addBell));
			Input.enable = true;
		}
        // The reload happens whether or not an animation played.
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.MailList);
	}

	//すべて受け取りメールがない
	public void OnButton_CommonWindowNoMailMessage(MenuParts_CommonWindow.eCommonWindowButtonType button_type)
	{
		StartCoroutine(CommonWindowNoMailMessage_OK());
	}
	/// <summary>
	/// Closes the empty-list popup and leaves for Home with the AllMask fade, turning
	/// transition-through off on both parts first.
	/// </summary>
	private IEnumerator CommonWindowNoMailMessage_OK()
	{
		//システムボイス
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

        menuParts_MailList_.SetTransitionThrough(false);
		menuParts_MenuBG_.SetTransitionThrough(false);

		//ホーム画面へ
		menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask);
	}

	//ユニットが満杯時
	public void OnButton_CommonWindowMaxUnit(MenuParts_CommonWindow.eCommonWindowButtonType button_type)
	{
		StartCoroutine(CommonWindowMaxUnit_OK());
	}
	/// <summary>
	/// OK handler for the over-limit failure window: clearing isReceiveItemFailed_ ends the wait
	/// loop in SetItemReciveFailedWindow, and the all-receive callback is put back.
	/// </summary>
	private IEnumerator CommonWindowMaxUnit_OK()
	{
		//システムボイス
		Sound.Instance.playSe(eSe.c_se1);

		yield return StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));
		isReceiveItemFailed_ = false;

		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowAllRecive);
	}

	//お知らせ、保護状態で削除するときの警告
	public void OnButton_CommonWindowDeleteFailed(MenuParts_CommonWindow.eCommonWindowButtonType button_type)
	{
		//システムボイス
		Sound.Instance.playSe(eSe.c_se1);

		// The close is started without waiting, so the callback swap below happens at once.
		StartCoroutine(menuParts_CommonWindow_.DisapperCommonWindowPopUp("out"));

		menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowAllRecive);
	}

    /// <summary>
    /// Back button of the main UI sub window: turns off transition-through, then leaves for Home
    /// with the AllMask fade.
    /// </summary>
    public void OnButtonCB_SubWindowBack()
    {
        menuParts_MenuBG_.SetTransitionThrough(false);
        menuParts_MailList_.SetTransitionThrough(false);

        //ホーム画面へ
        menuManager_.MenuRequestTransition(MenuManager.eMenuType.Home, null, FadeMng.eType.AllMask);
    }

    public void OnButtonCB_AllReceive()
    {
        StartCoroutine(AllReceive());
    }

    /// <summary>
    /// Checks every unclaimed gift against the limits; only when none goes over does it send one
    /// claim for all of them and show the confirmation.
    /// </summary>
    private IEnumerator AllReceive()
    {
        //システムボイス
        Sound.Instance.playSe(eSe.c_se1);

        // Stays 0 when nothing goes over, so no failure window opens.
        int incentiveType = 0;
        isReceiveItemFailed_ = false;

        // The totals build up across all unclaimed gift mails in the loop. Each check counts every
        // earlier gift of the same type, so the first mail that pushes a total past its limit stops
        // the whole claim.
        InitOverCalcValue();
        foreach (Param.UserMail mail in userMailData_)
        {
            if (mail.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Present && mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve)
            {

                Param_m_incentive mIncentive = MasterData.getIncentiveFromId(mail.m_incentive_id);
                // The first over-limit gift stops the loop and fixes incentiveType to its type.
                if (IsPresentOver(mIncentive, out incentiveType))
                {
                    isReceiveItemFailed_ = true;
                    break;
                }
            }
        }
		// Every refetch flag is set before the server request is sent, so FinalizeMenuRoutine
		// refetches every kind of data on exit.
		if (!isReceiveItemFailed_)
		{
			for (int i = 0; i < isUpdateObjects_.Length; i++)
			{
				isUpdateObjects_[i] = true;
			}
		}

		//テンポラリに上書きされてるか
		bool tempItemRecieve = isReceiveItemFailed_;
		//受け取り失敗ウィンドウの表示
        switch ((CommonDefine.Object_Type_Data)incentiveType)
        {
            // Each case opens the failure window only when isReceiveItemFailed_ is true, then
            // waits for its OK, which clears the flag.
            case CommonDefine.Object_Type_Data.Object_Type_Bell:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1414)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1415)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
                //ガチャ機
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1413)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
                //進化アイテム
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1416)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
                //フレンドポイント
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1418)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Scrap:
                //スクラップ
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1417)));
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
                yield return StartCoroutine(SetItemReciveFailedWindow(TextMessage.Instance.getMessage(1412)));
                break;
        }
		//プレゼントBOX状態に戻す
		isReceiveItemFailed_ = tempItemRecieve;



		// The flag was copied before the failure window and restored after it, because the
		// window's OK clears it; without the restore, a failed check would still lead to sending
		// the claim.
		if (!isReceiveItemFailed_)
		{
			Input.enable = false;
			menuManager_.EnableLoadingIcon(true);
			// -1 is sent in place of a single mail id, together with the received status.
			yield return StartCoroutine(NetworkUtility.UpdateMailList(-1, (int)CommonDefine.Mail_Status.Mail_Status_Recieve));
			menuManager_.EnableLoadingIcon(false);
			Input.enable = true;
			// A failed request ends the coroutine with no confirmation and no reload.
			if (WWWManager.Instance.getError() < 0)
			{
				yield break;
			}

            // The confirmation uses the small window, whose callback at this point is the
            // all-receive OK, so its button runs CommonWindow_AllReceive_OK.
            menuParts_CommonWindow_.SetWindowMainText(TextMessage.Instance.getMessage(1410), string.Empty);
            menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1411));
            menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");

            yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());

        }

    }

    /// <summary>
    /// Adds one gift to the running total for its type and reports whether the user's holding plus
    /// that total passes the limit; overObjectType is the over type, or 0 when not over.
    /// </summary>
    private bool IsPresentOver(Param_m_incentive incentive, out int overObjectType)
    {
        overObjectType = 0;

        // A missing gift is treated as within limits and is not added to any total.
        if (incentive == null)
        {
            return false;
        }

        bool isOver = false;
        Param.UserData userData = GetServer_UserDataMng.GetUserData();
        // Filled per case from SettingData; a negative setting falls back to a fixed limit in that
        // case.
        int maxOver = -1;

        switch ((CommonDefine.Object_Type_Data)incentive.object_type)
        {

            case CommonDefine.Object_Type_Data.Object_Type_Bell:
                maxOver = SettingData.getInt("limit_bell");
                // The total grows before the check, so a gift that goes over still counts for
                // later calls until InitOverCalcValue.
                sumBell_ += incentive.num;
                if (maxOver < 0)
                {
                    maxOver = 999999999;
                }
                // Over means strictly above the limit: with the fallback 999999999 and a holding
                // of 999999990, gifts summing to 9 are allowed while 10 go over.
                if (maxOver < userData.bell_now + sumBell_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Bell;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
                maxOver = SettingData.getInt("limit_corestone");
                sumStoneNum_ += incentive.num;
                if (maxOver < 0)
                {
                    maxOver = 999;
                }
                // Free and paid stone count together: with the fallback limit 999 and holdings of
                // 900 free and 90 paid, gifts of 5 then 10 give 995 and then 1005, so the second
                // goes over.
                if (maxOver < userData.free_corestone_now + userData.pay_corestone_now + sumStoneNum_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
                // Cranes and units have no setting limit; the user's max is compared with the
                // current list length plus the gift total.
                sumCraneNum_ += incentive.num;
                if (userData.crane_max < GetServer_UserCraneMng.GetUserCrane().Length + sumCraneNum_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
                maxOver = SettingData.getInt("limit_evolution_stone_max");
                // object_id must run from 1 to the evolution stone master count, as it indexes
                // sumMatNum_ minus one; each stone id keeps its own total.
                sumMatNum_[incentive.object_id - 1] += incentive.num;
                if (maxOver < 0)
                {
                    maxOver = 999;
                }
                // The holding comes from the user's evolution item with this object_id.
                if (maxOver < GetServer_UserItemMng.GetUserItemEvolutionFromId(incentive.object_id).num + sumMatNum_[incentive.object_id - 1])
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
                maxOver = SettingData.getInt("limit_friend_point");
                sumFriendPt_ += incentive.num;
                if (maxOver < 0)
                {
                    maxOver = 9999;
                }
                if (maxOver < userData.friend_point_now + sumFriendPt_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Friend_Point;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Scrap:
                maxOver = SettingData.getInt("limit_scrap");
                sumScrapNum_ += incentive.num;
                if (maxOver < 0)
                {
                    maxOver = 999999999;
                }
                if (maxOver < userData.scrap_now + sumScrapNum_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Scrap;
                }
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
                // Example: with unit_max 100 and 97 units held, gifts of 2 then 2 give 99 and then
                // 101, so the second goes over.
                sumUnitNum_ += incentive.num;
                if (userData.unit_max < GetServer_UserUnitMng.GetUserUnit().Length + sumUnitNum_)
                {
                    isOver = true;
                    overObjectType = (int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg;
                }
                break;
        }

        return isOver;
    }

    /// <summary>
    /// Resets every running total; call it before each new batch of IsPresentOver checks, and only
    /// after InitializeMenu has allocated sumMatNum_.
    /// </summary>
    private void InitOverCalcValue()
    {
        sumBell_ = 0;
        sumCraneNum_ = 0;
        sumFriendPt_ = 0;
        sumScrapNum_ = 0;
        sumStoneNum_ = 0;
        sumUnitNum_ = 0;
        for (int i = 0; i < sumMatNum_.Length; i++)
        {
            sumMatNum_[i] = 0;
        }
    }

    /// <summary>
    /// Sets the refetch flag for the gift's type at its enum value minus one; types not listed set
    /// nothing.
    /// </summary>
    private void UpdateUserParam(Param_m_incentive incentive)
    {
        switch ((CommonDefine.Object_Type_Data)incentive.object_type)
        {
            case CommonDefine.Object_Type_Data.Object_Type_Bell:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Bell - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Core_Stone - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Friend_Point - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Scrap:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Scrap - 1] = true;
                break;
            case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
                isUpdateObjects_[(int)CommonDefine.Object_Type_Data.Object_Type_Unit_Egg - 1] = true;
                break;
        }
    }

    /// <summary>
    /// Does nothing unless isReceiveItemFailed_ is set; otherwise it shows the failure text with
    /// one OK button and waits, frame by frame, until that OK clears the flag.
    /// </summary>
    private IEnumerator SetItemReciveFailedWindow(string failed_text)
    {
        if (!isReceiveItemFailed_)
        {
            yield break;
        }

        menuParts_CommonWindow_.ChangePatten_1Button("common_button_02");
        menuParts_CommonWindow_.SetWindowMainText(failed_text, string.Empty);
        menuParts_CommonWindow_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(1419));
        // OnButton_CommonWindowMaxUnit serves every failure type, not only units; its OK ends the
        // wait below.
        menuParts_CommonWindow_.SetButtonCB(OnButton_CommonWindowMaxUnit);
        yield return StartCoroutine(menuParts_CommonWindow_.AppearCommonWindowPopUp());

        // The loop keeps the calling coroutine from moving on until the failure window has been
        // dismissed.
        while (isReceiveItemFailed_)
        {
            yield return null;
        }
    }

	/// <summary>
	/// Screen exit waits for the list part's closing routine.
	/// </summary>
	public override IEnumerator FinalizeTween()
	{
		yield return StartCoroutine(menuParts_MailList_.EndMissionList());

	}

    /// <summary>
    /// Picks, in array order, the unclaimed gifts that fit within limits: a gift is taken when its
    /// type's running total plus the gift passes the check; otherwise it is skipped and
    /// isAllReceived is cleared. Returns the taken ids with the core stone and bell totals.
    /// </summary>
    private int[] CalcCanPresentReceiveMailId(Param.UserMail[] mails, out int AddCoreStoneNum, out int AddBellNum, out bool isAllReceived)
    {
        // Null or empty input returns null with zero totals and isAllReceived false.
        if (mails == null || mails.Length == 0)
        {
            AddCoreStoneNum = 0;
            AddBellNum = 0;
            isAllReceived = false;
            return null;
        }

        List<int> receiveMailId = new List<int>();

        int addBell = 0;
        int addScrap = 0;
        int addFriendPoint = 0;
        int addCoreStone = 0;
        int addUnitNum = 0;
        int addCranekNum = 0;

        // Evolution stone totals are keyed by the user's item ids; the ids must be distinct, as
        // Dictionary.Add throws on a repeated key.
        Dictionary<int, int> addEvoStoneMap = new Dictionary<int, int>();

        Param.UEvolutionItem[] userEvoItems = GetServer_UserItemMng.GetUserEvoItem();
        if (userEvoItems != null)
        {
            foreach (Param.UEvolutionItem userItem in userEvoItems)
            {
                addEvoStoneMap.Add(userItem.id, 0);
            }
        }

        // Starts true and is cleared by any skipped gift.
        isAllReceived = true;

        foreach (Param.UserMail mail in mails)
        {
            if (mail.mail_type == (int)CommonDefine.Mail_Type.Mail_Type_Present && mail.mail_status == (int)CommonDefine.Mail_Status.Mail_Status_No_Recieve)
            {
                Param_m_incentive incentive = MasterData.getIncentiveFromId(mail.m_incentive_id);
                // Gifts with no master incentive are skipped without affecting isAllReceived.
                if (incentive != null)
                {
                    int totalAfterAdd = 0;
                    switch ((CommonDefine.Object_Type_Data)incentive.object_type)
                    {
                        case CommonDefine.Object_Type_Data.Object_Type_Bell:
                            // Unlike IsPresentOver, a rejected gift is not added to the total, so
                            // a smaller later gift of the same type can still fit.
                            totalAfterAdd = addBell + incentive.num;
                            // The check receives only the running gift total, not the current
                            // holding.
                            if (!GetServer_UserDataMng.checkBellMaxOver(totalAfterAdd))
                            {
                                receiveMailId.Add(mail.id);
                                addBell += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;

                        case CommonDefine.Object_Type_Data.Object_Type_Friend_Point:
                            totalAfterAdd = addFriendPoint + incentive.num;
                            if (!GetServer_UserDataMng.checkFriendPointMaxOver(totalAfterAdd))
                            {
                                receiveMailId.Add(mail.id);
                                addFriendPoint += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;
                        case CommonDefine.Object_Type_Data.Object_Type_Scrap:
                            totalAfterAdd = addScrap + incentive.num;
                            if (!GetServer_UserDataMng.checkScrapMaxOver(totalAfterAdd))
                            {
                                receiveMailId.Add(mail.id);
                                addScrap += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;
                        case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
                            // A stone the user holds no item for is skipped without clearing
                            // isAllReceived.
                            if (addEvoStoneMap.ContainsKey(incentive.object_id))
                            {
                                totalAfterAdd = addEvoStoneMap[incentive.object_id] + incentive.num;
                                if (!GetServer_UserItemMng.checkEvoItemMaxOver(incentive.object_id, totalAfterAdd))
                                {
                                    receiveMailId.Add(mail.id);
                                    addEvoStoneMap[incentive.object_id] += incentive.num;
                                }
                                else
                                {
                                    isAllReceived = false;
                                }
                            }
                            break;
                        case CommonDefine.Object_Type_Data.Object_Type_Core_Stone:
                            totalAfterAdd = addCoreStone + incentive.num;
                            if (!GetServer_UserDataMng.checkCoreStoneMaxOver(totalAfterAdd))
                            {
                                receiveMailId.Add(mail.id);
                                addCoreStone += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;
                        case CommonDefine.Object_Type_Data.Object_Type_Unit_Egg:
                            totalAfterAdd = addUnitNum + incentive.num;
                            // Fits while current units plus gifts stay at or under unit_max.
                            // Example: with unit_max 100 and 98 units, gifts of 1, 2 and 1 give
                            // 99, which fits; 101, which is skipped; then 98 + 2 = 100, which
                            // fits.
                            if (GetServer_UserUnitMng.GetUserUnit().Length + totalAfterAdd <= GetServer_UserDataMng.GetUserData().unit_max)
                            {
                                receiveMailId.Add(mail.id);
                                addUnitNum += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;
                        case CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule:
                            totalAfterAdd = addCranekNum + incentive.num;
                            // The crane count here comes from GetUserCraneInSchedule, while
                            // IsPresentOver uses GetUserCrane.
                            if (GetServer_UserCraneMng.GetUserCraneInSchedule().Length + totalAfterAdd <= GetServer_UserDataMng.GetUserData().crane_max)
                            {
                                receiveMailId.Add(mail.id);
                                addCranekNum += incentive.num;
                            }
                            else
                            {
                                isAllReceived = false;
                            }
                            break;
                    }
                }
            }
        }

        Debug.Log("獲得可能コアストーン:" + addCoreStone);
        Debug.Log("獲得可能ベル:" + addBell);

        // Logs each taken id with its title from the mail manager.
        for (int i = 0; i < receiveMailId.Count; i++)
        {
            Debug.Log(receiveMailId[i] + ":" + GetServer_UserMailMng.GetUserMailFromId(receiveMailId[i]).title);
        }

        // Scrap, friend point, unit, crane and evolution totals limit what is taken but are not
        // returned.
        AddCoreStoneNum = addCoreStone;
        AddBellNum = addBell;
        return receiveMailId.ToArray();
    }

}
