/*
 * Acts as the hub for the monster menus, with buttons that lead to team edit, power-up, evolution,
 * crane lab, monster list and sale screens. InitializeMenu fetches and activates three parts and
 * wires each button to a handler. Each handler plays a sound and requests a menu transition.
 * Execute advances an active tutorial before running the base behaviour, and InitializeTween
 * slides the button group in. The sub-window back button returns Home, and FinalizeMenu hides the
 * sub-window and finalizes the list part.
 */
using UnityEngine;

public class MenuScreen_MonsterListSelect : MenuScreenBase
{
	/// <summary>読みだすパーツのインデックス</summary>
	private const int		USE_PARTS_MONSTER_LIST_SELECT		= 0;	//!< モンスターリスト選択パーツ.
	private const int		USE_PARTS_MENU_BG					= 1;	//!< メニュー背景パーツ.
	private const int		USE_PARTS_MAIN_UI					= 2;	//!< メインUIパーツ.

	/// <summary>
	/// Allocated only when it is null or empty, so a later initialization reuses the same array and
	/// overwrites its slots.
	/// </summary>
	private UnityEngine.GameObject[]		menuPartsObj_;
	private MenuParts_MonsterSelectList		menuParts_MonsterSelectList_;	// モンスターリスト選択画面パーツ.
	private MenuParts_MenuBG				menuParts_MenuBG_;				// メニュー背景.
	private MenuParts_MainUI				menuParts_MainUi_;				// 共通UI.

	/// <summary>
	/// The order must match the USE_PARTS_ constants; the third entry is a part name rather than a
	/// prefab path.
	/// </summary>
	string[] useMenuParts_ = {
		"Prefabs/GUI/Menu/Panel_monster",
		"Prefabs/GUI/Menu/Panel_MenuBg",
		"Menu_MainUI"
	};

	// Use this for initialization.
	public override System.Collections.IEnumerator InitializeMenu(MenuManager menuManager, System.Collections.Hashtable args)
	{
		// 呼び出し元クラスの初期化終了まで待機.
		yield return StartCoroutine(base.InitializeMenu (menuManager, args));
		
		if( menuPartsObj_==null || menuPartsObj_.Length == 0 ){
			menuPartsObj_ = new UnityEngine.GameObject[useMenuParts_.Length];
		}
		// 画面に表示するパーツを取得.
		for (int i=0; i<useMenuParts_.Length; ++i ){
			// Each part is fetched by its string and activated before its component is read below.
			menuPartsObj_[i] = menuManager_.GetMenuParts (useMenuParts_[i]);
			menuPartsObj_[i].SetActive(true);
		}
		
		// 各パーツから内容操作用コンポーネント取得.
		menuParts_MonsterSelectList_ = menuPartsObj_[USE_PARTS_MONSTER_LIST_SELECT].GetComponent<MenuParts_MonsterSelectList>();
		menuParts_MenuBG_			 = menuPartsObj_[USE_PARTS_MENU_BG].GetComponent<MenuParts_MenuBG>();
		menuParts_MainUi_			 = menuPartsObj_[USE_PARTS_MAIN_UI].GetComponent<MenuParts_MainUI>();

		// 渡されたパラメータを解析して初期化.
		StartCoroutine(menuParts_MonsterSelectList_.InitializeParts(args) );
		StartCoroutine(menuParts_MenuBG_.InitializeParts(args) );
		
		// 強化ボタンにNewをつける.
		menuParts_MonsterSelectList_.SetNewUnitNum (4);


		menuParts_MainUi_.GetSubWindowObject().SetActive(true);
		menuParts_MainUi_.GetSubWindowLabel().text = TextMessage.Instance.getMessage(3008);
		menuParts_MainUi_.SetButtonCB_SubWindowButton(new MenuParts_MainUI.ButtonCB(OnButton_SubWindowBack));
		
		
		menuParts_MonsterSelectList_.SetButtonCB_EditParty   ( new MenuParts_MonsterSelectList.ButtonCB( OnButton_EditTeam ) ); // パーティ編集ボタンを押した.
		menuParts_MonsterSelectList_.SetButtonCB_PowerUpUnit ( new MenuParts_MonsterSelectList.ButtonCB( OnButton_PowerUp)  ); // 強化ボタンを押した.
		menuParts_MonsterSelectList_.SetButtonCB_EvolutionUnit( new MenuParts_MonsterSelectList.ButtonCB( OnButton_MonsterEvo)); // 進化ボタンを押した.
		menuParts_MonsterSelectList_.SetButtonCB_SelectCrane ( new MenuParts_MonsterSelectList.ButtonCB( OnButton_CraneSelect) ); // 合成ボタンを押した.
		menuParts_MonsterSelectList_.SetButtonCB_UnitTable   ( new MenuParts_MonsterSelectList.ButtonCB( OnButton_MonsterList) ); // モンスター図鑑を押した.
		menuParts_MonsterSelectList_.SetButtonCB_SaleUnit	 ( new MenuParts_MonsterSelectList.ButtonCB( OnButtion_MonsterSale) );

		// メインUIにテキスト表示.
		menuParts_MainUi_.SetScreenInfo(TextMessage.Instance.getMessage(40018));

		// メインスクリプトから継承先の処理を実行する.
		StartCoroutine( execute() );
	}

	protected override System.Collections.IEnumerator execute()
	{
		// チュートリアルを進める.
		if (Tutorial.Instance.isActive()) {
			Tutorial.Instance.advanceTutorial(-1);			
		}

		// メニュークリック時の演出をおこなう.
		yield return StartCoroutine(base.execute ());
		Debug.Log ("MenuScreen MonsterListSelect start.");
	}
	
	public override System.Collections.IEnumerator InitializeTween ()
	{
		// Waits until the button group has finished sliding in.
		yield return StartCoroutine( menuParts_MonsterSelectList_.StartMonsuterSelectListSlideInAnimation() );		// ボタン群をスライドインする.
	}

	// パーティ編集ボタンを押したときのコールバック関数.
	void OnButton_EditTeam ()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterEditTeam , null );
	}

	// 強化ボタンを押したときのコールバック関数.
	void OnButton_PowerUp()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterPowerUp , null );
	}
	
	// 進化ボタンを押したときのコールバック関数.
	void OnButton_MonsterEvo()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterEvo , null );
	}

	// クレーン選択ボタンを押したときのコールバック関数.
	void OnButton_CraneSelect()
	{
		Sound.Instance.playSe (eSe.c_se1);
		System.Collections.Hashtable addData = new System.Collections.Hashtable();
		// Only the crane lab transition passes arguments; every other handler passes null.
		addData.Add ("prevScreenMonster", true);	// モンスターの画面に戻ってくるようにする.

		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.CraneLabList , addData );
	}

	// モンスター売却を押したときのコールバック関数.
	void OnButtion_MonsterSale()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterSale , null );
	}

	// モンスター図鑑ボタンを押したときのコールバック関数.
	void OnButton_MonsterList()
	{
		Sound.Instance.playSe (eSe.c_se1);
		// メニュー画面遷移.
		menuManager_.MenuRequestTransition ( MenuManager.eMenuType.MonsterList , null );
	}

    public override void FinalizeMenu( bool isFading )
	{
		// Hides the sub-window that InitializeMenu turned on.
		menuParts_MainUi_.GetSubWindowObject().SetActive(false);

		// 背景破棄.
		menuParts_MenuBG_.SetTransitionThrough(false);
		
		// 必要なくなったパーツ破棄.	
		menuParts_MonsterSelectList_.FinalizeParts();
	}

	private void OnButton_SubWindowBack()
	{
		// Unlike the other buttons, back plays no sound effect.
		menuManager_.MenuRequestTransition( MenuManager.eMenuType.Home , null);
	}
}
