/*
 * Runs one battle for quest, mining, one-on-one colosseum or group battle, from setup to the
 * server report. setup loads a resumed local save or builds one from the transition arguments and
 * a start request. It then creates the scene objects, plays the versus cut-in and starts execute,
 * which launches the mode's turn loop. The loops drive the crane selector and enemy manager and
 * end in clear, defeat, give-up or result coroutines that set the clear state and request a
 * transition; OnDestroyCB picks its server report from that state. Pop-up windows set flags that
 * the coroutines poll, and local saves plus a stored retry key let interrupted battles and
 * requests resume.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CommonDefine;
using Param;

public class Part_Battle : PartBase
{
	#region messageid

	/// <summary>
	/// Text message ids passed to TextMessage.getMessage for the no-friend-point dialog, the OK
	/// button label and the tips window title.
	/// </summary>
	private const int _NO_FRIENDPOINT_TITLE = 26;
	private const int _NO_FRIENDPOINT_MESSAGE = 27;
	private const int _COMMON_OK = 28;
	private const int _TIPS_TITLE = 29;

	/// <summary>
	/// Message ids for the Photon disconnection error; the _G variant is used when a group battle
	/// is cut off, the other one for colosseum.
	/// </summary>
	private const int _PHOTON_OUT_TITLE = 31;
	private const int _PHOTON_OUT_MESSAGE = 32;
	private const int _PHOTON_OUT_MESSAGE_G = 53;

	/// <summary>
	/// Each tips constant is both the first message id of its range and a key of _TIPS_RANGE;
	/// Initialize_CommonWindow extends each range over the consecutive ids that TextMessage
	/// contains. _TIPS_MESSAGE_DEFAULT also serves as the finished marker for _tutorial_step.
	/// </summary>
	public const int _TIPS_MESSAGE_DEFAULT = 100;
	public const int _TIPS_MESSAGE_MINE = 200;
	public const int _TIPS_MESSAGE_CRANE = 180;
	public const int _TIPS_MESSAGE_UNIT = 190;

	/// <summary>
	/// Length of a colosseum or group battle round, passed to ColosseumTimeDisplay.TimeStart.
	/// </summary>
	private const float _COLOSSEUM_PLAY_TIME = 180f;

	#endregion

	#region shortcut class

	/// <summary>
	/// Play mode of the battle. It is stored in the save data and selects the setup request, UI
	/// prefabs, turn loop and result report. NULL marks a local save that must not be resumed.
	/// </summary>
	public enum eState
	{
		NULL,
		Quest,
		Mine,
		Colosseum,
		GroupBattle,
		GimmickEditor
	};

	/// <summary>
	/// How the battle ended; OnDestroyCB switches on it to pick the server report. Continue is
	/// written while a paid continue request is under way, so a resumed defeat goes straight back
	/// into that request.
	/// </summary>
	public enum eClearState
	{
		None,
		Clear,
		Gameover,
		Giveup,
		Colosseum,
		GroupBattle,
		Continue
	};

	/// <summary>
	/// Set at the start of setup so other battle components can reach the running battle.
	/// </summary>
	public static Part_Battle instance{private set; get;}
	/// <summary>
	/// Quest master row looked up from the quest id; its BGM names feed PlayBgm and its helper exp
	/// feeds the quest result arguments.
	/// </summary>
	public Param_m_quest _m_quest {private set; get;}
	/// <summary>
	/// Transition arguments received by setup; keys such as ReEntry, Scene, quest_id and
	/// friend_auid are read again long after setup.
	/// </summary>
	public Hashtable _args {private set; get;}
	/// <summary>
	/// Set when the battle reaches a result, defeat or disconnection screen. BonusFinishCheck,
	/// PlayBgm, the fever restart and LostPriseItem check it, and a successful continue clears it
	/// again.
	/// </summary>
	public bool _isFinish{private set; get;}
	/// <summary>
	/// Countdown display created for colosseum and group battle rounds; its _playTime is reported
	/// to the server as battle_time_sec.
	/// </summary>
	public ColosseumTimeDisplay _colosseupTime {private set; get;}

	public UIBattleMainPanelController _mainPanel {private set; get;}
	public EnemyMonstorManager _enemyManager {private set; get;}
	public CraneSelecter _selecter {private set; get;}
	public UIBattleTopController _topMenu{private set; get;}
	public BGController _bgController {private set; get;}
	public GimmickManager _gimickManager{private set;get;}
	public BattleEffectController _effectController {private set; get;}
	public UIBattleCutinController _cutin {private set; get;}
	public PopUpCountController _popupNumbers{private set; get;}
	public UIBattleDropItemManager _dropManager {private set; get;}
	public ComboManager _comboManager {private set; get;}
	public UIBattleMonsterInfo _monsterInfo {private set; get;}
	public CharangeBoxController _bonusBox {private set; get;}
	/// <summary>
	/// Local scale of the UI root's parent, captured in setup_Instance and passed to the top menu.
	/// </summary>
	public Vector3 _nguiScale {private set;get;}
	public ColosseumEnemy _colosseumEnemy {private set; get;}
	/// <summary>
	/// Party units for the chosen party number; empty in Mine mode. In colosseum and group battle
	/// the first of them also becomes the friend unit.
	/// </summary>
	public Param.UserUnit[] _user_units {private set; get;}

	#endregion
	
	#region variable

	/// <summary>
	/// Found by object name in setup_Instance and handed to NGUIPositionConverter to map between
	/// battle space and UI space.
	/// </summary>
	private Camera _battle_camera;
	private Camera _ui_camera;
	private GameObject uiQuestClear_;
	/// <summary>
	/// Game-over panel, created hidden in modes other than colosseum and group battle; Defeated
	/// shows it and a continue or tutorial retry hides it again.
	/// </summary>
	private GameObject uiQuestGameOver_;

	// ポーズ中に開くメニューに関する変数群
	private GameObject _menuObj;
	/// <summary>
	/// Pause menu controller, built only in Quest and Mine modes, so MenuFadeAppear and
	/// MenuFadeDisappear are only usable there.
	/// </summary>
	private UIBattleMenuController _menu;
	// オプションパネル関連
	private GameObject _optionObj;
	private UIBattleOption _option;
	/// <summary>
	/// Item-lost animation currently on screen; the bonus end checks wait for it to trigger before
	/// they show the time-up panel.
	/// </summary>
	private UIAnimationPanel _bonusLosts;
	/// <summary>
	/// Added to this object on the first shop visit and reused on later visits.
	/// </summary>
	private BattleShopRoutine _shop_routine;
	private UIBattleGetItemWindow _get_item_window;
	private UIBattleInfomationWindow _battle_info_window;

	// コモンウィンドウ関連変数
	private MenuParts_CommonWindow _common_window;
	/// <summary>
	/// Polled by the common-window coroutines. OnButton_CommonWindow sets it true for any button,
	/// and each window coroutine clears it before the window appears.
	/// </summary>
	private bool _press_common_window_button;
	/// <summary>
	/// True after Yes, false after No; callers read it once CommonWindow2Button has returned.
	/// </summary>
	private bool _press_common_window_yes;

	// continue window関連
	private MenuParts_CommonWindow _continue_window;
	/// <summary>
	/// Continue-window counterparts of the common-window flags; the answer records which of the
	/// three buttons was pressed.
	/// </summary>
	private bool _press_continue_window_button;
	private MenuParts_CommonWindow.eCommonWindowButtonType _press_continue_window_ans;

	// TIPS. messageidは固まっているので管理が面倒. メッセージナンバーは必ずここで振る
	private Dictionary<int, int> _TIPS_RANGE;

	// Tutorial関連
	private Tutorial _tutorial;

	// Groupbattleアイコンパネル挟み込み
	private GroupBattleFriendManager _groupbattle_friends;
	/// <summary>
	/// Top status panel for group battle; execute slides it in when the crane starts, and the
	/// grayscale helpers reboot it.
	/// </summary>
	private UIGroupBattleTop _groupbattle_top;

	// 対戦コロシアム
	private ColosseumDataManager _colosseumData;
	/// <summary>
	/// Opponent record passed as EnemyUserData; its crane, party and name fill the colosseum
	/// opposite side.
	/// </summary>
	private Param.EnemyUserData _oppositeUser;
	/// <summary>
	/// Result code sent as battle_result. Colosseum uses 1 or 4 with the win panel, 2 with the loss
	/// panel and 3 with the draw panel; 4 is chosen in ranking matches when this player's rank is 0
	/// or a larger number than the opponent's. Group battle uses 101 to 103 for a win and 111 to
	/// 113 for a loss, by battle rank.
	/// </summary>
	private int _colosseumResult;

	// 共闘バトル
	private GroupBattleDataManager _groupBattleData;

	#endregion

	#region data

	/// <summary>
	/// Mutable battle state that Save writes through LocalSaveData; on re-entry it is the resumed
	/// save object itself.
	/// </summary>
	public BattleSaveData _saveData{private set; get;}
	/// <summary>
	/// Wrapper built from _saveData that holds counters such as quest id, stage, play count,
	/// tickets, remaining challenges and friend points; Save writes it back with SetSave.
	/// </summary>
	public BattleCodedData	_codedData {private set; get;}

	/// <summary>
	/// Set once the bonus stage has been entered, so CheckClear_Quest runs the entry sequence only
	/// once.
	/// </summary>
	private bool _changed_bonus;
	/// <summary>
	/// Raised by other components; PlayerRoutine saves once per turn when it sees the flag and then
	/// clears it.
	/// </summary>
	public bool _save_flag_from_units;

	/// <summary>
	/// Tutorial progress. It is -1 before a tutorial starts, counted up by ctrlWaitCB, and set to
	/// _TIPS_MESSAGE_DEFAULT (100) when the tutorial is done or disabled; every tutorial check
	/// treats 100 or more as finished.
	/// </summary>
	private int _tutorial_step;
	/// <summary>
	/// Set by FeverFinishCB so PlayerRoutine runs the tutorial finish and the enemy first attack
	/// before it goes on waiting for a drop.
	/// </summary>
	private bool _feverFinished;

	private bool _enemy_first_attack;

	/// <summary>
	/// Matching type from the arguments; CheckConnection still shows the disconnect error after an
	/// opponent shutdown when it equals Colosseum_Battle_Result_Lose.
	/// </summary>
	private CommonDefine.Colosseum_Define _matching_type;

	/// <summary>
	/// Group battle boss id from the EnemyId argument; used for the cut-in and for the enemy name
	/// in the result arguments.
	/// </summary>
	public int _m_group_battle_enemy_id {private set; get;}

	#endregion

	#region state

	/// <summary>
	/// SetPause forwards it to the enemy manager, selector and group battle friends. UpdateWait
	/// ignores the back and menu keys while it is true.
	/// </summary>
	public bool _isPause{private set; get;}
	/// <summary>
	/// True for quests 1, 2 and 3 while the matching tutorial is not yet played. It blocks the back
	/// key, turns a defeat into a free retry and skips the paid bonus extension.
	/// </summary>
	public bool _is_on_tutorial {private set; get;}

	/// <summary>
	/// Physics steps left before FixedUpdate restores normal gravity after Shuffle has reversed it.
	/// </summary>
	private int _gravity_reverse;

	/// <summary>
	/// _enemy_ranking stays 0 when no PvpEnemyRank is passed; a win then always gives result 1.
	/// </summary>
	private int _enemy_ranking;		// 対戦相手ランキング（対戦コロなし）
	private int _this_ranking;		// 自分ランキング（対戦コロなし）
	public bool _is_ranking {private set; get;}		// ランキングフラグ（対戦コロあり）

	/// <summary>
	/// Set once a disconnection error has started, so the detection points (the cut-in, execute,
	/// CheckConnection, OnApplicationPause) show it only once. The start-up coroutines also wait
	/// while it is set.
	/// </summary>
	private bool _photon_sutdown_window;
	/// <summary>
	/// True when the arguments contain is_dummy; the colosseum disconnection checks then do
	/// nothing.
	/// </summary>
	private bool _is_dummy;

	/// <summary>
	/// Set when resuming a save taken mid-drop. It blocks the side buttons until PlayerRoutine
	/// clears it just before that drop runs.
	/// </summary>
	private bool _first_down_lock;

	#endregion

	/// <summary>
	/// Original shader of every registered material, so ResetGrayscale can undo ToGrayscale.
	/// </summary>
	private Dictionary<Material, Shader> _preset_shaders;

	#region setup
	/// <summary>
	/// Each tips range starts with 0 as its upper bound until Initialize_CommonWindow scans the
	/// messages.
	/// </summary>
	public Part_Battle():base()
	{
		_tutorial_step = -1;
		_preset_shaders = new Dictionary<Material, Shader>();
		_TIPS_RANGE = new Dictionary<int, int>()
		{
			{_TIPS_MESSAGE_DEFAULT, 0},
			{_TIPS_MESSAGE_CRANE, 0},
			{_TIPS_MESSAGE_UNIT, 0},
			{_TIPS_MESSAGE_MINE, 0},
		};
	}
	
	private void Initialize_CommonWindow()
	{
		// Builds the one-button common window and the three-button continue window under the UI
		// root and wires their button callbacks, then measures the tips ranges. Each window's
		// Initialize is called before InitializeParts starts.
		GameObject common_obj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_common_window_battle") as GameObject);
		_common_window = common_obj.GetComponent<MenuParts_CommonWindow>();
		_common_window.Initialize(); // 先にコモンウィンドウを初期化しておく。

		StartCoroutine(_common_window.InitializeParts(null));
		_common_window.ChangePatten_1Button("common_button_02");

		_common_window.SetButtonCB(OnButton_CommonWindow);

		_common_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, TextMessage.Instance.getMessage(_COMMON_OK));

		GameObject continue_obj = NGUITools.AddChild(uiRoot,Resources.Load("Prefabs/GUI/Battle/Panel_common_window_M_battle") as GameObject);

		_continue_window = continue_obj.GetComponent<MenuParts_CommonWindow>();
		_continue_window.Initialize();	// これがないと多分ダメ
		StartCoroutine(_continue_window.InitializeParts(null));
		_continue_window.Set3Button_GachaVersion();
		_continue_window.ChangePatten_3Button();
		_continue_window.SetButtonCB(OnButton_ContinueWindow);
		_continue_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		_continue_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right, TextMessage.Instance.getMessage((int)TextMessage.eID.eID_menu_common_no));
		_continue_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center, TextMessage.Instance.getMessage(7));
		
		
		TextMessage tm = TextMessage.Instance;

		// Keys are copied first because the dictionary values are rewritten inside the loop. Each
		// value ends as the first id after the key that has no message; for example, if ids 200 to
		// 203 exist and 204 does not, _TIPS_RANGE[200] becomes 204.
		List<int> keys = new List<int>(_TIPS_RANGE.Keys);
		foreach(int key in keys)
		{
			int value = key;

			while(tm.Contains(value))
			{
				value ++;
			}
			_TIPS_RANGE[key] = value;
		}
	}
	private int dispTips(int tips_message_type)
	{
		// Unknown types fall back to the default range. Unity's integer Random.Range excludes the
		// upper bound, so the range 200 to 204 returns 200 to 203; when no message exists at the
		// key both bounds are equal and the key itself is returned.
		if(!_TIPS_RANGE.ContainsKey(tips_message_type))tips_message_type = _TIPS_MESSAGE_DEFAULT;
		int num = UnityEngine.Random.Range(tips_message_type, _TIPS_RANGE[tips_message_type]);

		return num;
	}

	#endregion

	#region show window
	public void AppearOption()
	{
		_optionObj.SetActive(true);
		_option.Appear();
	}

	public IEnumerator DisappearOption(bool menuFinish)
	{
		// With menuFinish the pause menu is also faded out, which unpauses the battle, before the
		// option panel closes.
		if (menuFinish)
			MenuFadeDisappear();
		yield return StartCoroutine(_option.Disappear());
	}

	/// <summary>
	/// Shows the pause menu with the current stage, the stage count and the bonus flag;
	/// MenuFadeAppear pauses the battle first.
	/// </summary>
	public void AppearMenu()
	{
		_menuObj.SetActive(true);
		MenuFadeAppear();
		_menu.Appear(_codedData.current_stage.Value, _enemyManager._stageMax, _codedData.is_in_gimmick);
	}

	public IEnumerator AppearGetItemWindow()
	{
		// After the item window closes, the pause menu is shown again.
		_get_item_window.gameObject.SetActive(true);
		yield return StartCoroutine(_get_item_window.Display());
		_menu.Appear(_codedData.current_stage.Value, _enemyManager._stageMax, _codedData.is_in_gimmick);
	}

	public IEnumerator DisappearMenu(bool menuFinish)
	{
		if (menuFinish)
			MenuFadeDisappear();
		yield return StartCoroutine(_menu.Disappear());
	}

	public IEnumerator AtQuestGiveup()
	{
		// Give-up from the pause menu. Outside the bonus stage a confirmed dialog ends with
		// Giveup; inside it ends with ToResult, which goes through GameClear. No shows the menu
		// again.
		bool atBonus = _codedData.is_in_gimmick;
		if(atBonus == false)
		{
			yield return StartCoroutine(CommonWindow2Button(8));
		}
		else
		{
			yield return StartCoroutine(CommonWindow2Button(19));
		}
		if(_press_common_window_yes)
		{
			MenuFadeDisappear();
			if(atBonus == false)
			{
				yield return StartCoroutine(Giveup());
			}
			else
			{
				yield return StartCoroutine(ToResult());
			}
		}
		else
		{
			AppearMenu();
		}
	}

	private IEnumerator AtBackKey()
	{
		// Back key handler: pauses, then asks with a mode-specific message. Mining and the bonus
		// stage end through ToResult, while an ordinary quest ends through Gameover, unlike the
		// menu give-up, which uses Giveup. Cancelling fades out the menu, which also unpauses.
		Sound.Instance.playSe(eSe.c_se1);

		SetPause(true);
		if(_saveData.state == eState.Mine)
		{
			yield return StartCoroutine(CommonWindow2Button(22));
		}
		else if(_codedData.is_in_gimmick)
		{
			yield return StartCoroutine(CommonWindow2Button(19));
		}
		else
		{
			yield return StartCoroutine(CommonWindow2Button(8));
		}
		if(_press_common_window_yes)
		{
			MenuFadeDisappear();
			if(_saveData.state == eState.Mine || _codedData.is_in_gimmick)
			{
				yield return StartCoroutine(ToResult());
			}
			else
			{
				yield return StartCoroutine(Gameover());
			}
		}
		else
		{
			MenuFadeDisappear();
		}
	}
	
	private IEnumerator AtGameOverDialog()
	{
		// Continue offer after a defeat or after the bonus challenges run out. The message shows
		// the total of free and paid core stones; the bonus version also shows the play count from
		// bonus_challange_payed_playcount.
		bool atBonus = _codedData.is_in_gimmick;
		SetPause(true);

		int corestoneNum = GetServer_UserDataMng.GetUserData().free_corestone_now
			+ GetServer_UserDataMng.GetUserData().pay_corestone_now;

		if(atBonus == false)
		{
			string mes = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(10),1,corestoneNum.ToString());
			
			yield return StartCoroutine(ContinueWindowRoutine(mes,false));
		}
		else
		{
			string mes = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(34),2,corestoneNum.ToString());
			mes = TextMessage.Instance.castCtrlCode(mes,1,SettingData.getInt("bonus_challange_payed_playcount").ToString());

			yield return StartCoroutine(ContinueWindowRoutine(mes,true));

		}

		// Left (yes): if the shop function is closed, the closed notice is shown and the dialog
		// asked again. With at least one stone the normal or bonus continue request runs. With
		// none, the shop is offered, and the shop flow reopens this dialog afterwards.
		if(_press_continue_window_ans == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Left)
		{
			if(ClosedFuncWindow.Instance.isClosedFunc(CommonDefine.Function_Manage_Define.Ui_Btn_Shop))
			{
				Sound.Instance.playSe(eSe.c_se2);
				yield return ClosedFuncWindow.Instance.openAndCloseWait();
				yield return StartCoroutine(AtGameOverDialog());
			}

			else if(corestoneNum > 0)
			{
				if(atBonus == false)
				{
					yield return StartCoroutine(ContinueCoroutine());
				}
				else
				{
					yield return StartCoroutine(BonusContinueCoroutine());
				}
			}
			else
			{
				yield return StartCoroutine(GotoShop());
			}
		}
		else if(_press_continue_window_ans == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right)
		{
			// Right (no) asks for confirmation; the center button shows the item window and then
			// this dialog again.
			yield return StartCoroutine(AtGameOverDialogNoCheck(atBonus));
		}
		else if(_press_continue_window_ans == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Center)
		{
			yield return StartCoroutine(AtGameOverGetItemWIndow());// アイテムウィンドウ表示

		}
	}

	private IEnumerator AtGameOverGetItemWIndow()
	{
		_get_item_window.gameObject.SetActive(true);
		yield return StartCoroutine(_get_item_window.Display());
		yield return StartCoroutine(AtGameOverDialog());
	}


	private IEnumerator AtGameOverDialogNoCheck(bool atBonus)
	{
		// Confirmation after a declined continue. Yes on an ordinary quest ends with Gameover. In
		// the bonus stage Yes only fades the menu out, which unpauses, so BonusContinue returns
		// with no challenges left and CheckClear_Quest goes on to GameClear. No returns to the
		// continue dialog.
		if(atBonus == false)
		{
			yield return StartCoroutine(CommonWindow2Button(8, false));
		}
		else
		{
			yield return StartCoroutine(CommonWindow2Button(19, false));
		}


		if(_press_common_window_yes)
		{
			MenuFadeDisappear();
			if(atBonus == false)
			{
				yield return StartCoroutine(Gameover());
			}
		}
		else
		{
			yield return StartCoroutine(AtGameOverDialog());
		}
	}

		private IEnumerator RetireMine()
	{
		// Mining end button: the pause is cleared whatever the answer, and only Yes leads to
		// ToResult.
		SetPause(true);
		yield return StartCoroutine(CommonWindow2Button(22));
		MenuFadeDisappear();
		SetPause(false);
		if(_press_common_window_yes)
		{
			yield return StartCoroutine(ToResult());
		}
	}

	public IEnumerator ChangeMineDisplay()
	{
		yield return StartCoroutine(_mainPanel.SlideOutCountMine());

		// Runs once the free plays are used up. If the remaining friend points cannot pay for one
		// play, a notice is shown and mining ends; otherwise the pay-per-play offer runs. With 30
		// points left and a play cost of 50, the notice path is taken.
		if(_codedData.rest_friend_point.Value < _saveData.mine_data.play_cost)
		{
			yield return StartCoroutine(CommonWindow1Button(37,-1,true));

			MenuFadeDisappear();
			yield return StartCoroutine(ToResult());
		}
		else
		{
			yield return StartCoroutine(ChangeMineDisplayCoroutine1());
		}

		SetPause(false);
	}



	private IEnumerator ChangeMineDisplayCoroutine1()
	{
		// Offer to keep mining with friend points; the message gets the play cost and the
		// remaining points. Yes slides in the friend-point counter. No moves on to a second
		// confirmation, and the two coroutines call each other until one ends with Yes.
		TextMessage textMsg = TextMessage.Instance;
		string str = textMsg.getMessage(36);
		str = textMsg.castCtrlCode(str, 1, _saveData.mine_data.play_cost.ToString());
		str = textMsg.castCtrlCode(str, 2, _saveData.rest_friend_point.ToString());

		yield return StartCoroutine(CommonWindow2Button(str));
		
		if(_press_common_window_yes)
		{
			MenuFadeDisappear();
			yield return StartCoroutine(_mainPanel.SlideInFriendMine());
		}
		else
		{
			yield return StartCoroutine(ChangeMineDisplayCoroutine2());
		}
	}
	
	private IEnumerator ChangeMineDisplayCoroutine2()
	{
		// Second confirmation: Yes ends mining through ToResult, No goes back to the pay offer.
		yield return StartCoroutine(CommonWindow2Button(38));
		
		if(_press_common_window_yes)
		{
			MenuFadeDisappear();
			SetPause(false);

			yield return StartCoroutine(ToResult());
		}
		else
		{
			yield return StartCoroutine(ChangeMineDisplayCoroutine1());
		}
	}

	public void AppearGotoShop()
	{
		// Public entry that runs the shop flow without waiting for it; like every shop visit, it
		// ends by reopening the continue dialog.
		StartCoroutine(GotoShop());
	}

	// ショップの処理
	private IEnumerator GotoShop()
	{
		// Asks whether to open the shop, and Yes runs BattleShopRoutine. Either way the continue
		// dialog is then started without being awaited, so this coroutine finishes while the
		// dialog keeps running.
		yield return StartCoroutine(CommonWindow2Button(33, true, true));
		if(_press_common_window_yes)
		{
			if(_shop_routine == null)
				_shop_routine = gameObject.AddComponent<BattleShopRoutine>();
			
			yield return StartCoroutine(_shop_routine.PlayRoutine(uiRoot, partManager));
		}
		StartCoroutine(AtGameOverDialog());
	}

	public void MenuFadeAppear()
	{
		// Pauses the battle and fades in the pause menu; it needs _menu, which exists only in
		// Quest and Mine modes.
		SetPause(true);
		_menuObj.SetActive(true);
		StartCoroutine(_menu.FadeAppear());
	}

	public void MenuFadeDisappear()
	{
		// Unpauses and starts the pause menu's fade-out without waiting for it.
		SetPause(false);
		StartCoroutine(_menu.FadeDisappear());
	}
	#endregion

	#region コモンウィンドウ
	// コロシアム用

	private IEnumerator colosseumSingleWindow(int text, int title = -1)
	{
		// One-button message used by the colosseum and group battle result screens. Unlike
		// CommonWindow1Button it never calls MenuFadeAppear, since those modes have no pause menu.
		// It returns as soon as the window starts closing. A title id of 0 or less leaves the
		// title empty.
		if(_common_window == null)
			yield break;
		
		_common_window.ChangePatten_1Button("common_button_02");
		
		TextMessage textMsg = TextMessage.Instance;
		if(title > 0)
			_common_window.SetWindowMainText(textMsg.getMessage(text), textMsg.getMessage(title));
		else
			_common_window.SetWindowMainText(textMsg.getMessage(text), string.Empty);
		
		_press_common_window_button = false;
		yield return StartCoroutine(_common_window.AppearCommonWindowPopUp());
		
		while(!_press_common_window_button)
			yield return 0;
		
		Sound.Instance.playSe(eSe.c_se1);
		
		StartCoroutine(_common_window.DisapperCommonWindowPopUp("out"));
	}

	private IEnumerator CommonWindow1Button(int text, int title = -1, bool fadeOn = true, bool isLargeTest = false)
	{
		// fadeをつけないのは少なくともピンチのとき
		if(fadeOn)
			MenuFadeAppear();

		// Shows message id text with an optional title (ids above 0) or in the large text layout,
		// then waits for the OK callback. The closing animation is started but not awaited.
		_common_window.ChangePatten_1Button("common_button_02");
		
		TextMessage textMsg = TextMessage.Instance;
		if(title > 0)
			_common_window.SetWindowMainText(textMsg.getMessage(text), textMsg.getMessage(title));
		else if(isLargeTest)
			_common_window.SetWindowMainText_l(textMsg.getMessage(text));
		else
			_common_window.SetWindowMainText(textMsg.getMessage(text), string.Empty);
		
		_press_common_window_button = false;
		yield return StartCoroutine(_common_window.AppearCommonWindowPopUpNoFade("in",true));
		
		while(!_press_common_window_button)
			yield return 0;
		
		Sound.Instance.playSe(eSe.c_se1);
		
		StartCoroutine(_common_window.DisapperCommonWindowPopUp("out"));
	}
	/// <summary>
	/// Overload that turns a message id into its text first.
	/// </summary>
	private IEnumerator CommonWindow2Button(int textId, bool fadeOn = true, bool isLargeTest = false,bool isContine = false)
	{
		yield return StartCoroutine(CommonWindow2Button(TextMessage.Instance.getMessage(textId),fadeOn,isLargeTest,isContine));
	}

	private IEnumerator CommonWindow2Button(string text, bool fadeOn = true, bool isLargeTest = false,bool isContine = false)
	{
		// Two-button Yes/No window. The main text goes into the continue layout, the normal layout
		// or the large layout depending on the flags. It waits for the closing animation before
		// returning, and the caller then reads _press_common_window_yes.
		_common_window.ChangePatten_2Button();

		TextMessage textMsg = TextMessage.Instance;
		
		_common_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_yes));
		_common_window.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_No, textMsg.getMessage((int)TextMessage.eID.eID_menu_common_no));
		
		if(isContine)
			_common_window.SetWindowMainText_BattleContinue(text);
		else if(!isLargeTest)
			_common_window.SetWindowMainText(text, string.Empty);
		else
			_common_window.SetWindowMainText_l(text);
		
		// Cleared before the window appears, so a press from an earlier window cannot end this
		// wait.
		_press_common_window_button = false;

		if(fadeOn)
			MenuFadeAppear();

		yield return StartCoroutine(_common_window.AppearCommonWindowPopUpNoFade("in",true));
		
		while(!_press_common_window_button)
			yield return 0;
		
		if(_press_common_window_yes)
		{
			Sound.Instance.playSe(eSe.c_se1);
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se2);
		}
		yield return StartCoroutine(_common_window.DisapperCommonWindowPopUp("out"));

	}

	private void OnButton_CommonWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Button callback for the common window: Ok only ends the wait, Yes and No also record the
		// answer.
		switch(buttonType)
		{
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok:
			_press_common_window_button = true;
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_Yes:
			_press_common_window_button = true;
			_press_common_window_yes = true;
			break;
		case MenuParts_CommonWindow.eCommonWindowButtonType.Button_No:
			_press_common_window_button = true;
			_press_common_window_yes = false;
			break;
		}
	}

	private void OnButton_ContinueWindow(MenuParts_CommonWindow.eCommonWindowButtonType buttonType)
	{
		// Continue-window callback: plays the cancel sound for the right button and the confirm
		// sound otherwise, stores which button was pressed and ends the wait.
		if(buttonType == MenuParts_CommonWindow.eCommonWindowButtonType.Button_Right)
		{
			Sound.Instance.playSe(eSe.c_se2);
		}
		else
		{
			Sound.Instance.playSe(eSe.c_se1);
		}
		_press_continue_window_ans = buttonType;
		_press_continue_window_button = true;
	}

	private IEnumerator ContinueWindowRoutine(string text, bool fadeOn)
	{
		// Shows the continue window with the given text and waits for any of its three buttons;
		// the answer is left in _press_continue_window_ans for AtGameOverDialog.
		_continue_window.SetWindowMainText_BattleContinue(text);
		
		_press_continue_window_button = false;

		if(fadeOn)
			MenuFadeAppear();

		yield return StartCoroutine(_continue_window.AppearCommonWindowPopUpNoFade_forContinue("in",true));

		while(!_press_continue_window_button)
			yield return 0;

		yield return StartCoroutine(_continue_window.DisapperCommonWindowPopUp("out"));

	}

	#endregion
	
	#region setup
	
	public override IEnumerator setup(Hashtable args)
	{
		// Entry point of the part, and the order matters. Data comes first, from the local save
		// when ReEntry is passed and otherwise from the arguments and a start request. Then come
		// the variables that depend on it, then the scene objects, then the versus cut-in for
		// colosseum or group battle. execute is started without waiting, so setup returns once the
		// scene is ready.
		instance = this;
		_args = args;
		
		// 演出用の予約紐づけ領域を確保する
		BattleStopEffect.initialize();

		if(_args.Contains("ReEntry"))
		{
			yield return StartCoroutine(setup_ReEentryData());
		}
		else
		{
			yield return StartCoroutine(setup_Data());
		}
		
		partManager.showLoadingIcon(true);
		yield return StartCoroutine(setup_variable());
		yield return StartCoroutine(setup_Instance());
		partManager.showLoadingIcon(false, true);

		// 戦いの通知
		if(_saveData.state == eState.Colosseum)
			yield return StartCoroutine(startCutin_Colosseum());
		else if(_saveData.state == eState.GroupBattle)
			yield return StartCoroutine(startCutin_GroupBattle());


		StartCoroutine(execute());
	}

	private IEnumerator setup_ReEentryData()
	{
		// Resumes from the battle saved in LocalSaveData. With the tutorial argument, all progress
		// in that save is reset so the quest restarts from the beginning in Quest mode.
		_saveData = LocalSaveData.Instance.battle_;

		if(_args.ContainsKey("tutorial"))
		{
			_saveData.state = Part_Battle.eState.Quest;
			_saveData.current_stage = -1;
			_saveData.enemy_state.Clear();
			_saveData.get_drops.Clear();
			_saveData.get_exp = 0;
			_saveData.get_ticket = 0;
			_saveData.get_bell_enemy = 0;
			_saveData.destroy_gimmicks.Clear();
			_saveData.clear_state = eClearState.None;
			_saveData.is_downed = false;
			_saveData.crane_fever = 0f;
			_saveData.crane_x = 0f;
			_saveData.crane_hp = - 1;
			_saveData.is_fever = false;
			_saveData.is_in_gimmick = false;
			_saveData.skill_Deffence.Clear();
			_saveData.skill_Heal.Clear();
			_saveData.skill_state.Clear();
			_saveData.fever_units.Clear();
			_saveData.normal_units.Clear();
			_saveData.get_gimmick_pos_id.Clear();
		}

		// The coded data wraps the same save object, so both views see later changes.
		_codedData = new BattleCodedData(_saveData);

		yield break;
	}

	private IEnumerator setup_Data()
	{
		// Builds a new battle from the transition arguments, using defaults where a key is
		// missing: quest id -1, crane id 1, party 1, helper id 1, mine id 1 and an empty follow-up
		// scenario.
		_saveData = new BattleSaveData();
		_codedData = new BattleCodedData(_saveData);
		
		if(_args.Contains("Scene") && _args["Scene"] is eState)
			_saveData.state = (eState)_args["Scene"];
		
		_codedData.quest_id.Value = -1;
		if(_args.Contains("quest_id"))
			_codedData.quest_id.Value = (int)_args["quest_id"];
		
		_saveData.after_scenario = string.Empty;
		if(_args.Contains("scenario_after"))
			_saveData.after_scenario = (string)_args["scenario_after"];
		
		_saveData.gimmick_id = 0;
		// Quests take a gimmick (bonus stage) id from master data; setup_Data_Quest may overwrite
		// it with the id sent by the server.
		if(_saveData.state == eState.Quest)
			_saveData.gimmick_id = MasterData.getGimmickIdFromQuest(_codedData.quest_id.Value);

		_saveData.u_crane_id = 1;
		if(_args.Contains("crane_id"))
			_saveData.u_crane_id = (int)_args["crane_id"];

		_saveData.party_num = 1;
		if(_args.Contains("party_id"))
			_saveData.party_num = (int)_args["party_id"];
		
		// ダミー用の対戦リクエストフラグ
		_is_dummy = _args.ContainsKey("is_dummy");

		// ヘルパーユニット
		if(_args.Contains("friend_unit"))
			_saveData.friendUnit = _args["friend_unit"] as UserUnit;
		if(_args.Contains("friend_type"))
			_saveData.friend_type = (int)_args["friend_type"];
		
		if (_args.Contains("FriendName"))
			_saveData.friend_name = (string)_args["FriendName"];
		
		_saveData.friend_u_id = 1;
		if(_args.Contains("helper_id"))
			_saveData.friend_u_id = (int)_args["helper_id"];
		
		_saveData.mine_id = 1;
		
		
		// Each mode runs its own start request or matching wait.
		if(_saveData.state == eState.Quest)
		{
			yield return StartCoroutine(setup_Data_Quest());
		}
		else if(_saveData.state == eState.Mine)
		{
			yield return StartCoroutine(setup_Data_Mine());
		}
		else if(_saveData.state == eState.Colosseum)
		{
			yield return StartCoroutine(setup_Data_Colosseum());
		}
		else if(_saveData.state == eState.GroupBattle)
		{
			yield return StartCoroutine(setup_Data_GroupBattle());
		}
		// Once the start has succeeded, the retry key is cleared, the previous-battle slot is
		// emptied and the new battle is saved with its resumed-drop flag.
		ClearApiExecKey();
		LocalSaveData.Instance.pre_battle_ = null;
		Save(_saveData.is_downed);
	}
	
	private IEnumerator setup_Data_Quest()
	{
		// Sends the quest start request and repeats it while CommErrorWindow reports the error as
		// retryable. The helper unit id is sent as 0 when there is no friend unit, and the party
		// number is at least 1.
		WWWManager mng = WWWManager.Instance;

		bool roop = false;
		do{

			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_quest_id",_codedData.quest_id.Value.ToString());
			mng.addPostParameter("u_crane_id",_saveData.u_crane_id.ToString());
			mng.addPostParameter("helper_id",_saveData.friend_u_id.ToString());
			mng.addPostParameter("helper_u_unit_id",Mathf.Max(0,_saveData.friendUnit != null? _saveData.friendUnit.id: 0).ToString().ToString());
			mng.addPostParameter("party_num",Mathf.Max(1,_saveData.party_num).ToString());

			// SendRequest reuses the stored retry key, so every attempt in this loop is sent with
			// the same key until ClearApiExecKey runs.
			SendRequest(URL.BATTLE_START);

			
			while(!mng.isDone())
			{
				yield return 0;
			}
			partManager.showLoadingIcon(false, true);
			
			int err_no = mng.getError();
			if(err_no < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(err_no);

				// For these two error codes the battle cannot start. The local battle, the
				// previous battle and the retry key are wiped, and user data and quests are
				// refreshed. The game then returns to the menu, or to dungeon select when the
				// quest lies in area 1 and a quest record for that area exists.
				if(err_no == -300006 || err_no == -510001)
				{
					LocalSaveData.Instance.battle_ = null;
					LocalSaveData.Instance.pre_battle_ = null;
					LocalSaveData.Instance.battle_api_retry_key = string.Empty;
					LocalSaveData.Instance.save();
					
					_saveData = new BattleSaveData();
					_saveData.state = eState.NULL;
					yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
					yield return StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest(true));
					
					bool isEventArea = false;
					
					Param_m_quest mQuest = MasterData.getQuestData(_codedData.quest_id.Value);
					Param_m_dungeon mDungeon = null;
					
					if(mQuest != null)
						mDungeon = MasterData.getDungeonData(mQuest.m_dungeon_id);
					
					if(mDungeon != null && mDungeon.m_area_id == 1)
					{
						Param.UserQuest userQuest = GetServer_UserQuestMng.GetUserQuestFromAreaId(mDungeon.m_area_id);
						
						if(userQuest != null)
						{
							// 期間イベント専用エリアではクエストIDからダンジョンを割り出す部分がおかしくなるので指定する
							Hashtable arg = new Hashtable();
							arg.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
							
							arg.Add("UserQuestData", userQuest);
							isEventArea = true;
							
							partManager.ForceTransit(PartManager.ePart.Menu, arg);
						}
					}

					if(!isEventArea)
						partManager.ForceTransit(PartManager.ePart.Menu);
					
					Input.enable = true;
					yield break;
				}
				
				// Any other error repeats the request while AtBattle_NoError returns false.
				roop = !CommErrorWindow.Instance.AtBattle_NoError(err_no);
			}
			else
				roop = false;

		}while(roop);

		Param.QuestData[] quests;
		// Only the first quest record is used; checkQuestDropOpend removes drops that are not
		// available before it is stored.
		JsonParamBase.parce_basic<Param.QuestData>(out quests,mng.getResponseBody(),"quest_data");
		
		if(quests.Length > 0)
		{
			checkQuestDropOpend(quests[0]);
			
			_saveData.quest_data = quests[0];
		}
		
		// The first bonus entry, when present, supplies the gimmick layout and id of the bonus
		// stage.
		if(_saveData.quest_data.bonus_data != null && _saveData.quest_data.bonus_data.Length > 0)
		{
			_saveData.gimmick_data = _saveData.quest_data.bonus_data[0].gimmick_data;
			_saveData.gimmick_id = _saveData.quest_data.bonus_data[0].m_gimmick_id;
		}
	}

	private IEnumerator setup_Data_Mine()
	{
		// Same retry pattern as the quest start, sending the mine detail id and crane id; the same
		// two fatal error codes wipe the local battle data and return to the menu.
		WWWManager mng = WWWManager.Instance;
		if(_args.Contains("mine_id"))
			_saveData.mine_id = (int)_args["mine_id"];

		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_mine_detail_id",_saveData.mine_id.ToString());
			mng.addPostParameter("m_crane_id",_saveData.u_crane_id.ToString());

			SendRequest(URL.MINE_START);

			
			while(!mng.isDone())
			{
				yield return 0;
			}
			partManager.showLoadingIcon(false, true);
			
			int err_no = mng.getError();
			if(err_no < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(err_no);

				if(err_no == -300006 || err_no == -510001)
				{
					LocalSaveData.Instance.battle_ = null;
					LocalSaveData.Instance.pre_battle_ = null;
					LocalSaveData.Instance.battle_api_retry_key = string.Empty;
					LocalSaveData.Instance.save();
					
					yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
					
					partManager.ForceTransit(PartManager.ePart.Menu);
					Input.enable = true;
					yield break;
				}

				roop = !CommErrorWindow.Instance.AtBattle_NoError(err_no);
			}
			else
				roop = false;

		}while(roop);
		
		Param.MineData[] mineData = null;
		JsonParamBase.parce_basic<Param.MineData>(out mineData,mng.getResponseBody(),"mine_data");
		
		// When the server sends no mine data, a placeholder with gimmick 1, zero points and zero
		// play cost is used.
		if(mineData != null && mineData.Length > 0)
		{
			checkMineDropOpened(mineData[0]);
			
			_saveData.mine_data = mineData[0];
		}
		else
		{
			_saveData.mine_data = new Param.MineData();
			_saveData.mine_data.m_gimmick_id = 1;
			_saveData.mine_data.friend_point_now = 0;
			_saveData.mine_data.play_cost = 0;
			_saveData.mine_data.gimmick_data = null;
		}
		
		// The first mine_minimum_playcount plays are free. Their cost is reserved from the current
		// friend points, and they become the remaining challenges. For example, with 300 points, 3
		// free plays and a cost of 50, rest_friend_point becomes 150 and rest_challenge 3.
		int servicePlay = SettingData.getInt("mine_minimum_playcount");
		_codedData.rest_friend_point.Value = _saveData.mine_data.friend_point_now - servicePlay * _saveData.mine_data.play_cost;
		_saveData.gimmick_id = _saveData.mine_data.m_gimmick_id;
		_saveData.gimmick_data = _saveData.mine_data.gimmick_data;
		
		_codedData.rest_challenge.Value = servicePlay;
	}

	private IEnumerator setup_Data_Colosseum()
	{
		// Prepares the opposite side of a colosseum match. The matching type is
		// Colosseum_Battle_Result_Win unless MatchingType is passed.
		_matching_type = CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Win;
		if(_args.ContainsKey("MatchingType"))
			_matching_type = (CommonDefine.Colosseum_Define)((int)_args["MatchingType"]);

		// The data manager lives on its own game object, which the result and disconnection paths
		// destroy.
		GameObject obj = new GameObject("ColosseumDataManager");
		_colosseumData = obj.AddComponent<ColosseumDataManager>();

		if(_args.Contains("EnemyUserData"))
		{

			_oppositeUser = (Param.EnemyUserData)_args["EnemyUserData"];
			
			if(_oppositeUser.u_crane_data != null && _oppositeUser.u_crane_data.Length > 0)
				_colosseumData._oppositeStational._craneData = _oppositeUser.u_crane_data[0];

			// The opposite party is built from the first unit of each party entry.
			if(_oppositeUser.u_unit_party_data != null && _oppositeUser.u_unit_party_data.Length > 0)
			{
				List<UserUnit> party = new List<UserUnit>();
				foreach(Param.UUnitPartyData uupd in _oppositeUser.u_unit_party_data)
				{
					party.Add(uupd.user_unit[0]);
				}
				party.Add(_oppositeUser.u_unit_party_data[0].user_unit[0]);
				_colosseumData._oppositeStational._party = party.ToArray();
			}
			
			if(_oppositeUser.name != null)
				_colosseumData._oppositeStational._userName = _oppositeUser.name;
		}

		// Fallbacks when no opponent data was passed: this player's own party, first crane (or
		// crane 1 at level 1) and own name with _d appended.
		if(_colosseumData._oppositeStational._party == null)
		{
			_colosseumData._oppositeStational._party = GetServer_UserUnitMng.GetPartyNumUnits(Mathf.Max(_saveData.party_num,1));
		}

		if(_colosseumData._oppositeStational._craneData == null)
		{
			_colosseumData._oppositeStational._craneData = new UCraneData();
			
			UserCrane u_crane = GetServer_UserCraneMng.GetUserCrane()[0];
			if(u_crane != null)
			{
				_colosseumData._oppositeStational._craneData.m_crane_id = u_crane.m_crane_id;
				_colosseumData._oppositeStational._craneData.lv = u_crane.lv;
			}
			else
			{
				_colosseumData._oppositeStational._craneData.m_crane_id = 1;
				_colosseumData._oppositeStational._craneData.lv = 1;
			}
		}
		
		if(_colosseumData._oppositeStational._userName == null || _colosseumData._oppositeStational._userName == string.Empty)
		{
			_colosseumData._oppositeStational._userName = GetServer_UserDataMng.GetUserData().name + "_d";
		}
		
		// A PvpEnemyRank argument turns on ranking mode and records both ranks for the result
		// code.
		if(_args.ContainsKey("PvpEnemyRank")){
			_is_ranking = true;
			_enemy_ranking = (int)_args["PvpEnemyRank"];
			_this_ranking = GetServer_RankingInfoMng.GetRankingInfo().disp_ranking;
		}
		
		// While connected, waits for the Photon opposite side, then waits for the opposite traffic
		// object whatever the connection state.
		while(PhotonNetwork.connected && _colosseumData._oppositeSide == null)
		{
			yield return 0;
		}
		
		while(_colosseumData._oppositeTraffic == null)
		{
			yield return 0;
		}
		
		
	}

	private IEnumerator setup_Data_GroupBattle()
	{
		// Prepares a group battle. The two partner records from the arguments initialise the data
		// manager, EnemyId picks the boss, and is_ranking turns on ranking mode.
		_matching_type = CommonDefine.Colosseum_Define.Matching_Type_Group_Battle_From_Server_Ids;
		if(_args.ContainsKey("MatchingType"))
			_matching_type = (CommonDefine.Colosseum_Define)(int)_args["MatchingType"];

		GameObject obj = new GameObject("GroupBattleDataManager");
		_groupBattleData = obj.AddComponent<GroupBattleDataManager>();

		PartnerUserData friend_1 = (PartnerUserData)_args["friend_Data_1"];
		PartnerUserData friend_2 = (PartnerUserData)_args["friend_Data_2"];
		_groupBattleData.initialize(friend_1, friend_2);


		// ボス
		if(_args.ContainsKey("EnemyId"))
			_m_group_battle_enemy_id = (int)_args["EnemyId"];

		_is_ranking = _args.ContainsKey("is_ranking");
		if(_is_ranking)
			_this_ranking = GetServer_RankingInfoMng.GetRankingInfo().disp_ranking;

		// While connected, waits until one friend side exists for every other player in the Photon
		// room; in a room of 3 it waits for 2.
		while(PhotonNetwork.connected && _groupBattleData._friend_sides.Count < PhotonNetwork.room.playerCount - 1)
		{
			Debug.Log(_groupBattleData._friend_sides.Count);
			yield return 0;
		}
	}
	
	private IEnumerator setup_variable()
	{
		// Falls back to the first owned crane when the saved crane id is not owned, and writes
		// that crane's id back into the save.
		UserCrane u_crane = GetServer_UserCraneMng.GetUserCrane(_saveData.u_crane_id);
		if(u_crane == null)
		{
			u_crane = GetServer_UserCraneMng.GetUserCrane()[0];
			_saveData.u_crane_id = u_crane.id;
		}

		CraneActionParameter.SetState(CraneActionParameter.eCraneStyle.AutoDefine);
		
		// Mining uses no party units.
		if(_saveData.state == eState.Quest || _saveData.state == eState.Colosseum || _saveData.state == eState.GroupBattle)
			_user_units = GetServer_UserUnitMng.GetPartyNumUnits(_saveData.party_num);
		else
			_user_units = new UserUnit[0];
		
		// In versus modes the friend unit is the first party unit; in other modes a missing friend
		// unit falls back to the first owned unit.
		if(_saveData.state == eState.Colosseum || _saveData.state == eState.GroupBattle)
			_saveData.friendUnit = _user_units[0];
		else if(_saveData.friendUnit == null)
			_saveData.friendUnit = GetServer_UserUnitMng.GetUserUnit()[0];
		
		_m_quest = MasterData.getQuestData(_codedData.quest_id.Value);

		_tutorial = Tutorial.Instance;
		_is_on_tutorial = false;
		// チュートリアル時はすべて操作不可
		if(_saveData.state == eState.Quest)
		{
			// Quests 1, 2 and 3 count as tutorials while tutorial 3, 5 or 8 respectively is not
			// yet marked as played.
			int quest_id = _codedData.quest_id.Value;
			if(quest_id == 1 && !GetServer_UserDataMng.CheckTutorialPlayed(3)){
				_is_on_tutorial = true;
			}
			if(quest_id == 2 && !GetServer_UserDataMng.CheckTutorialPlayed(5)){
				_is_on_tutorial = true;
			}
			if(quest_id == 3 && !GetServer_UserDataMng.CheckTutorialPlayed(8)){
				_is_on_tutorial = true;
			}
		}
		
		// A save taken after a drop was accepted skips the input wait of the first turn, so the
		// side buttons stay locked until that drop runs.
		if(_saveData.is_downed)
		{
			_first_down_lock = true;
		}
		
		yield break;
		
	}
	
	private IEnumerator setup_Instance()
	{
		// Creates every scene object for the mode. Quest and Mine get top and pause menus. Modes
		// other than colosseum and group battle get the game-over, boss and option panels, and
		// Quest also gets the item and information windows. Creation order follows what later
		// initialisers receive: the combo and drop managers take _topMenu, and the group battle
		// friends take _popupNumbers, _effectController and _enemyManager.
		_battle_camera = GameObject.Find("Battle_Camera").GetComponent<Camera>();
		_ui_camera = GameObject.Find("Camera").GetComponent<Camera>();
		
		NGUIPositionConverter.SetCamera(_battle_camera, _ui_camera, GameObject.Find("UI Root").GetComponent<NGUIUtilScalableUIRoot>());
		
		_nguiScale = uiRoot.transform.parent.localScale;
		// ギミックマネージャー
		GameObject objGimmickManager = Instantiate(Resources.Load("Gimmick/GimmickManager")) as GameObject;
		_gimickManager = objGimmickManager.GetComponent<GimmickManager>();
		objGimmickManager.transform.parent = modelRoot.transform;
		// UIの初期化
		int uiLayer = LayerMask.NameToLayer("NGUIFrontUI");
		
		GameObject uiMain = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_battlemain") as GameObject);
		uiMain.layer = uiLayer;
		_mainPanel = uiMain.GetComponent<UIBattleMainPanelController>();
		_mainPanel.Initialize();
		
		UIBattleDispStageNum phase = uiMain.transform.FindChild("phase_count").gameObject.AddComponent<UIBattleDispStageNum>();
		
		GameObject controller = uiMain.transform.FindChild("controller").gameObject;
		// Registers press and release triggers on the on-screen controller.
		setupButton(controller, false, eButtonTrigger.Press);
		setupButton(controller, false, eButtonTrigger.Release);
		
		GameObject cutinObj = NGUITools.AddChild(uiRoot, Resources.Load("prefabs/GUI/Battle/Panel_Cutin") as GameObject);
		_cutin = cutinObj.GetComponent<UIBattleCutinController>();
		_cutin.Initialize();
		
		
		// メニューパネルの初期化
		GameObject uiTop = null;
		
		if(_saveData.state == eState.Mine)
			uiTop = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_miningtop") as GameObject);
		else if(_saveData.state == eState.Quest)
			uiTop = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_battletop") as GameObject);
		
		if(uiTop != null)
		{
			uiTop.layer = uiLayer;
			_topMenu = uiTop.AddComponent<UIBattleTopController>();
			_topMenu.Initialize(_nguiScale);
			// Top panels are raised by the scalable root's top offset.
			uiTop.transform.localPosition += Vector3.up * NGUIUtilScalableUIRoot.offsetTop();
			
			setupButton(uiTop);
		}
		
		// ポーズメニューの初期化
		// ポーズメニュー自体は使いまわし
		if(_saveData.state == eState.Mine)
			_menuObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_miningmenu") as GameObject);
		else if(_saveData.state == eState.Quest)
			_menuObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_battlemenu") as GameObject);
		if(_menuObj != null)
		{
			_menu = _menuObj.AddComponent<UIBattleMenuController>();
			_menu.Initialize(this);
			_menuObj.SetActive(false);
		}

		

		// ボス処理
		UIBattleBossAppearingController bossAppear = null;
		// bossAppear stays null in colosseum and group battle and is passed to the background
		// controller that way.
		if(_saveData.state != eState.Colosseum && _saveData.state != eState.GroupBattle)
		{
			// クエスト失敗
			uiQuestGameOver_ = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_quest_go") as GameObject);
			uiQuestGameOver_.layer = uiLayer;
			uiQuestGameOver_.SetActive(false);
			
			// クエスト共通
			GameObject bossAppearObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_boss") as GameObject);
			
			// オプションを追加
			_optionObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Menu/Panel_Menu_Window") as GameObject);
			_option = _optionObj.AddComponent<UIBattleOption>();

			// ボスの初期化
			bossAppear = bossAppearObj.GetComponent<UIBattleBossAppearingController>();
			
			if(_saveData.state == eState.Quest)
			{
				GameObject getItemObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_GetItem_Window") as GameObject);
				_get_item_window = getItemObj.AddComponent<UIBattleGetItemWindow>();
				
				yield return StartCoroutine(_get_item_window.Initialize());
				
				getItemObj.SetActive(false);


				// バトルの説明ウィンドウ
				GameObject battleInfoObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_BattleInformation") as GameObject);
				if(battleInfoObj != null)
				{
					_battle_info_window = battleInfoObj.AddComponent<UIBattleInfomationWindow>();
					
					if(_battle_info_window != null)
					{
						yield return StartCoroutine(_battle_info_window.Initialize());
					}

					battleInfoObj.SetActive(false);
				}
			}
		}
		else if(_saveData.state == eState.Colosseum)
		{
			// 相手情報
			GameObject EnemyStatusObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_BattleColosseumTop") as GameObject);
			EnemyStatusObj.transform.localPosition += Vector3.up * NGUIUtilScalableUIRoot.offsetTop();
			EnemyStatusObj.AddComponent<UIColosseumEnemyUI>();
			
			// 相手タンク
			GameObject EnemyTankObj = Instantiate(Resources.Load("Prefabs/Battle/EPlayer01")) as GameObject;
			Utility.setParent(EnemyTankObj, modelRoot.transform, false);
			
			_colosseumEnemy = EnemyTankObj.AddComponent<ColosseumEnemy>();
			yield return StartCoroutine(_colosseumEnemy.Initialize());
		}
		
		Initialize_CommonWindow(); // ここで一回初期化
		
		// ダメージ表示コントローラー
		GameObject popCountController = Instantiate(Resources.Load("Prefabs/PopUpCountController")) as GameObject;
		_popupNumbers = popCountController.GetComponent<PopUpCountController>();
		_popupNumbers.Initialize(uiMain);
		
		// モンスター情報
		GameObject monsterInfo = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_monster_info") as GameObject);
		_monsterInfo = monsterInfo.GetComponent<UIBattleMonsterInfo>();
		
		GameObject comboObj = new GameObject("ComboManager");
		_comboManager = comboObj.AddComponent<ComboManager>();
		_comboManager.Initialize(uiMain.transform, _topMenu);
		
		// エフェクトの初期化
		GameObject effectController = Instantiate(Resources.Load("Prefabs/BattleEffectController")) as GameObject;
		_effectController = effectController.GetComponent<BattleEffectController>();
		_effectController.initialize(modelRoot.transform, uiRoot.transform);
		
		// 背景の初期化
		GameObject bgController = Instantiate(Resources.Load("Prefabs/BGController")) as GameObject;
		_bgController = bgController.GetComponent<BGController>();

		yield return StartCoroutine(_bgController.Initialize(modelRoot,phase,this,bossAppear));
		
		// モンスターコントローラー
		GameObject enemyController = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/NGUIEnemyMonstorController") as GameObject);
		_enemyManager = enemyController.GetComponent<EnemyMonstorManager>();
		enemyController.layer = LayerMask.NameToLayer("NGUIEnemyMonstor");

		if(_saveData.state == eState.GroupBattle)
		{
			GameObject upper_status = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_BattleColosseumTop") as GameObject);
			upper_status.transform.localPosition += Vector3.up * NGUIUtilScalableUIRoot.offsetTop();
			_groupbattle_top = upper_status.AddComponent<UIGroupBattleTop>();

			GameObject group_battle_friends_obj = new GameObject("FriendUnits");
			_groupbattle_friends = group_battle_friends_obj.AddComponent<GroupBattleFriendManager>();
			yield return StartCoroutine(_groupbattle_friends.Initialize(modelRoot.transform, _popupNumbers, _effectController, _enemyManager));
		}
		
		// ドロップ表示
		if(_topMenu != null)
		{
			GameObject dropObj = new GameObject("DropItemManager");
			Utility.setParent(dropObj, enemyController.transform, false);
			_dropManager = dropObj.AddComponent<UIBattleDropItemManager>();
			_dropManager.Initialize(_topMenu);
		}
		
		// クレーン
		GameObject feverManager = new GameObject("CraneSelecter");
		Utility.setParent(feverManager, modelRoot.transform, false);
		_selecter = feverManager.AddComponent<CraneSelecter>();
		yield return StartCoroutine(_selecter.Initialize(modelRoot.transform, uiMain.transform, this));
		
		_enemyManager.Initialize(this);
		
		// The challenge box exists only for quests with a bonus stage; CheckClear_Quest plays its
		// appear animation.
		if(_saveData.gimmick_id > 0 && _saveData.state == eState.Quest)
			_bonusBox = NGUITools.AddChild(enemyController, Resources.Load("Prefabs/GUI/Battle/Challenge_Box") as GameObject).GetComponent<CharangeBoxController>();

		
		BattleUnitAttackData.Initialize(this);
		BattleUnitGimmickThrow._part_battle = this;
		BattleUnitItem10.Initialize();
		
		Utility.setParent(((GameObject)Instantiate(Resources.Load("Prefabs/SafetyWall"))), modelRoot.transform, true);
	}

	private IEnumerator startCutin_Colosseum()
	{
		// Colosseum opening. If the connection is already lost, and was not closed by the opponent
		// and the match is not a dummy, the disconnection error is shown and the coroutine waits
		// until this object is destroyed. Otherwise it preloads a cut-in for every opponent unit,
		// colours the band by the leader's attribute and loads the leader's portrait.
		while(_photon_sutdown_window)
		{
			yield return 0;
		}
		if(!PhotonNetwork.connected && !_colosseumData._shutdown_by_opposite && !_photon_sutdown_window && !_is_dummy)
		{
			_photon_sutdown_window = true;
			Sound.Instance.stopBgm(true,0.5f);
			_isFinish = true;
			SetPause(true);
			
			if(_colosseumData != null)
				Destroy(_colosseumData.gameObject);
			
			Hashtable args = new Hashtable();
			if(_is_ranking)
			{
				args.Add("to_call_ranking_info", true);
				args.Add("NextMenu", MenuManager.eMenuType.ColosseumEventStart);
			}
			else
			{
				args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
			}
			
			yield return StartCoroutine(CommErrorWindow.Instance.PhotonNetworkDisconnectedError(args, _PHOTON_OUT_MESSAGE));
			
			while(this != null)
			{
				yield return 0;
			}
		}
		
		foreach(Param.UserUnit ouu in _colosseumData._oppositeStational._party)
		{
			if(ouu != null)
				yield return StartCoroutine(_cutin.InitializeSetOpposite(ouu.m_unit_id));
		}

		Param_m_unit mUnit = MasterData.getUnitData(_colosseumData._oppositeStational._party[0].m_unit_id);
		
		int leader_element = 1;
		if(mUnit != null)
			leader_element = mUnit.attribute;
		
		// Attributes 1 to 5 map to BAND_COLOR indexes 0 to 4, and other values are clamped:
		// attribute 7 uses index 4, and a missing unit defaults to attribute 1 and index 0.
		Color band_col = UIBattleCutin.BAND_COLOR[Mathf.Clamp(leader_element - 1, 0, 4)];

		Texture monster = null;
		
		// The portrait path pads the unit id to five digits, so unit 123 loads m00123.
		yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + _colosseumData._oppositeStational._party[0].m_unit_id.ToString("00000"), delegate(Texture2D t) {
			monster = t;
		});

		// Handshake: state 1 says this side has finished loading, and the cut-in panel is shown
		// only once the opponent has left state 0.
		_colosseumData._thisTraffic.state = 1;
		while(_colosseumData._oppositeTraffic.state == 0)
		{
			yield return 0;
		}

		GameObject oCutin = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_ColiseumCutIn");
		// In ranking matches the opponent's group name and rank are overlaid. The group falls back
		// to this player's own ranking group, and a rank of 0 or less uses the unranked text.
		if(_args.ContainsKey("PvpEnemy_m_colosseum_ev_group_id"))
		{
			string group_name = string.Empty;
			int enemy_m_colosseum_ev_group_id = (int)_args["PvpEnemy_m_colosseum_ev_group_id"];

			Param_m_colosseum_ev_group m_colosseum_ev_group = MasterData.getColosseumEvGroupDataFromId(enemy_m_colosseum_ev_group_id);

			if(m_colosseum_ev_group == null)
			{
				m_colosseum_ev_group = MasterData.getColosseumEvGroupDataFromId(GetServer_RankingInfoMng.GetRankingInfo().m_colosseum_ev_group_id);
			}

			if(m_colosseum_ev_group != null)
				group_name = m_colosseum_ev_group.name;
			
			string rank_str = TextMessage.Instance.getMessage(51);
			
			if(_enemy_ranking > 0)
				rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(48), 1, _enemy_ranking.ToString());

			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Pvp, group_name, rank_str);
		}
		
		Transform trans = oCutin.transform.FindChild("cut01_transform");
		trans.Find("band_sprite").GetComponent<UISprite>().color = band_col;
		UITexture uitex = trans.Find("monster").GetComponent<UITexture>();
		uitex.mainTexture = monster;
		uitex.MakePixelPerfect();
		
		
		trans.Find("label_skill").GetComponent<UILabel>().text = _colosseumData._oppositeStational._userName;
		
		Sound.Instance.playSe(eSe.b_se34);
		
		// Returns once the cut-in panel has destroyed itself.
		while(oCutin != null)
		{
			yield return 0;
		}


	}

	private IEnumerator startCutin_GroupBattle()
	{
		// Group battle opening: preloads the friend units' cut-ins and falls back to unit 10 when
		// the boss id is unknown. It then sets traffic state 1 and waits until all players agree
		// on wait_for_start_panel before showing the panel.
		while(_photon_sutdown_window)
		{
			yield return 0;
		}
		foreach(GroupBattleDataManager.Stational sta in GroupBattleDataManager.instance._friend_stationals)
		{
			foreach(Param.UserUnit ouu in sta._party)
			{
				if(ouu != null)
					yield return StartCoroutine(_cutin.InitializeSetFriend(1, ouu.m_unit_id));
			}
		}
		Param_m_group_battle_enemy m_enemy = MasterData.getGroupBattleEnemy( _m_group_battle_enemy_id);

		if( m_enemy == null)
		{
			m_enemy = new Param_m_group_battle_enemy();
			m_enemy.m_unit_id = 10;
		}
		Param_m_unit mUnit = MasterData.getUnitData(m_enemy.m_unit_id);
		
		int leader_element = 1;
		if(mUnit != null)
			leader_element = mUnit.attribute;
		
		Color band_col = UIBattleCutin.BAND_COLOR[Mathf.Clamp(leader_element - 1, 0, 4)];

		Texture monster = null;
		
		yield return Loader.Instance.load<Texture2D>("_Outside/Texture/MonsterImage/m" + (mUnit != null ? mUnit.id : m_enemy.m_unit_id).ToString("00000"), delegate(Texture2D t) {
			monster = t;
		});

		_groupBattleData._this_side._traffic.state = 1;

		while(!_groupBattleData.agreementState(GroupBattleTraffic.eState.wait_for_start_panel))
		{
			yield return 0;
		}

		GameObject oCutin = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_ColiseumCutIn");

		// With ranking, each of the three players shows an event rank, or the unranked text when
		// it is 0 or less; without ranking, each shows their player rank in message 52. Both
		// branches read two friend stationals.
		if(_is_ranking)
		{
			string rank_str = string.Empty;
			EvRankingInfo ranking_info = GetServer_RankingInfoMng.GetRankingInfo();
			
			if(ranking_info == null || ranking_info.disp_ranking <= 0)
				rank_str = TextMessage.Instance.getMessage(51);
			else
				rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(48), 1, ranking_info.disp_ranking.ToString());
			
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Mine, GetServer_UserDataMng.GetUserData().name, rank_str);
			
			if(_groupBattleData._friend_stationals[0]._rank_now <= 0)
				rank_str = TextMessage.Instance.getMessage(51);
			else
				rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(48), 1, _groupBattleData._friend_stationals[0]._rank_now.ToString());
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Left, _groupBattleData._friend_stationals[0]._userName, rank_str);
			
			if(_groupBattleData._friend_stationals[1]._rank_now <= 0)
				rank_str = TextMessage.Instance.getMessage(51);
			else
				rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(48), 1, _groupBattleData._friend_stationals[1]._rank_now.ToString());
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Right, _groupBattleData._friend_stationals[1]._userName, rank_str);
		}
		else
		{
			string rank_str = string.Empty;
			rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(52), 1, GetServer_UserDataMng.GetUserData().rank_now.ToString());
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Mine, GetServer_UserDataMng.GetUserData().name, rank_str);
			
			rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(52), 1, _groupBattleData._friend_stationals[0]._rank_now.ToString());
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Left, _groupBattleData._friend_stationals[0]._userName, rank_str);
			
			rank_str = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(52), 1, _groupBattleData._friend_stationals[1]._rank_now.ToString());
			UICilosseumRankingUserWindow.createAndPlay(oCutin.transform, UICilosseumRankingUserWindow.ePosition.Groupbattle_Right, _groupBattleData._friend_stationals[1]._userName, rank_str);
		}
		Transform trans = oCutin.transform.FindChild("cut01_transform");
		trans.Find("band_sprite").GetComponent<UISprite>().color = band_col;
		UITexture uitex = trans.Find("monster").GetComponent<UITexture>();
		uitex.mainTexture = monster;
		uitex.MakePixelPerfect();

		// Without boss unit data, the label falls back to a fixed name.
		if(mUnit == null)
		{
			mUnit = new Param_m_unit();
			mUnit.name = "共闘バトル";
		}
		trans.Find("label_skill").GetComponent<UILabel>().text = mUnit.name;

		Sound.Instance.playSe(eSe.b_se34);

		while(oCutin != null)
		{
			yield return 0;
		}


	}
	public IEnumerator PlayBgm()
	{
		// Picks the track by mode. In quests the bonus stage, fever, boss and normal states take
		// priority in that order, and the boss and normal tracks come from the quest master row,
		// turned into eBgm by name with Enum.Parse.
		float volumeFactor = 1f;
		bool loop = true;
		float fadeTime = 0;
		
		if(_isFinish)
			yield return 0;
		
		switch(_saveData.state)
		{
		case eState.Quest:
			
			if(_codedData.is_in_gimmick)
				Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), "b_bgm6"), loop, fadeTime, volumeFactor);
			else if(_codedData.is_fever)
				Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), "b_bgm5"), loop, fadeTime, volumeFactor);
			else if(_enemyManager != null && _enemyManager._isBoss)
				Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), _m_quest.bgm_boss), loop, fadeTime, volumeFactor);
			else
				Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), _m_quest.bgm_normal), loop, fadeTime, volumeFactor);
			
			break;
			
		case eState.Colosseum:
		case eState.GroupBattle:
			Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), "b_bgm7"), loop, fadeTime, volumeFactor);
			break;
		case eState.Mine:
			Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), "b_bgm8"), loop, fadeTime, volumeFactor);
			break;
		default:
			Sound.Instance.playBgm((eBgm)Enum.Parse(typeof(eBgm), "b_bgm1"), loop, fadeTime, volumeFactor);
			break;
		}
		
		yield break;
	}

	private IEnumerator execute()
	{
		// Main start sequence after setup; UpdateWait runs for the whole battle. It waits for
		// input to be enabled and for any disconnection window, does the ready handshake in versus
		// modes, and shows the start panel (skipped on re-entry). It then starts the crane
		// selector and the mode's loop, plays BGM and shows the first-play information window.
		StartCoroutine(UpdateWait());

		while(!Input.enable)
		{
			yield return 0;
		}

		while(_photon_sutdown_window)
		{
			yield return 0;
		}

		// Last disconnection check before the round, with the same rules as in the cut-in.
		if(_saveData.state == eState.Colosseum)
		{
			if(!PhotonNetwork.connected && !_colosseumData._shutdown_by_opposite && !_photon_sutdown_window && !_is_dummy)
			{
				_photon_sutdown_window = true;
				Sound.Instance.stopBgm(true,0.5f);
				_isFinish = true;
				SetPause(true);
				
				Destroy(_colosseumData.gameObject);
				
				Hashtable args = new Hashtable();
				if(_is_ranking)
				{
					args.Add("NextMenu", MenuManager.eMenuType.ColosseumEventStart);
					args.Add("to_call_ranking_info", true);
				}
				else
				{
					args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
				}
				
				yield return StartCoroutine(CommErrorWindow.Instance.PhotonNetworkDisconnectedError(args, _PHOTON_OUT_MESSAGE));
				
				while(this != null)
				{
					yield return 0;
				}
			}
			
			// 準備完了を送信
			_colosseumData._thisTraffic.state = 2;
			
			// After sending ready state 2, waits while the opponent is still at state 1.
			while(_colosseumData._oppositeTraffic.state == 1)
			{
				yield return 0;
			}
		}
		else if(_saveData.state == eState.GroupBattle){
			// 準備完了を送信
			_groupBattleData._this_side._traffic.state = 2;
			
			// Group battle sends state 2 and waits for every player to reach wait_for_time_start.
			while(!_groupBattleData.agreementState(GroupBattleTraffic.eState.wait_for_time_start))
			{
				yield return 0;
			}
		}



		GameObject startObj = null;
		if(!_args.Contains("ReEntry"))
		{
			if(_saveData.state == eState.Quest)
				startObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_quest_start");
			else if(_saveData.state == eState.Mine)
				startObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_mining_start");
			else if(_saveData.state == eState.Colosseum)
				startObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_competition_start");
			else if(_saveData.state == eState.GroupBattle)
				startObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_cooperate_start");

					
			Sound.Instance.playSe(eSe.b_jg1);
			
			// The turn loop is not started until the start panel fires its trigger.
			if(startObj != null)
			{
				UIAnimationPanel startPanel = startObj.GetComponent<UIAnimationPanel>();
				while(!startPanel.triggered)
					yield return 0;
			}

		}


		yield return StartCoroutine(_selecter.StartGame());
		_mainPanel.StartMine();
		
		// The mode loop starts before the start panel is gone, so its first steps overlap the end
		// of the panel.
		if(_saveData.state == eState.Colosseum)
			StartCoroutine(ColosseumCoroutine());
		else if(_saveData.state == eState.GroupBattle)
			StartCoroutine(GroupBattleCoroutine());
		else
			StartCoroutine(BattleCoroutine());
		
		while(startObj != null)
		{
			yield return 0;
		}
		
		// In the bonus stage no BGM is started here.
		if(!_codedData.is_in_gimmick)
			StartCoroutine(PlayBgm());
		
		// 該当クエストの説明ウィンドウ
		if(_saveData.state == eState.Quest && _saveData.play_count == 0 && !_saveData.is_in_gimmick)
		{
			yield return StartCoroutine(WindowTutorialRoutine(_saveData.quest_id));
		}
		
		// 押下可能をかける前に１回遅延させてタッチ移動で押されるのを防止する
		yield return new WaitForSeconds(1f);
		
		// Runs after the one-second guard; colosseum and group battle call
		// CraneStartFromInitialize again at the end of their countdown.
		_selecter.CraneStartFromInitialize();
		if(_saveData.state == eState.GroupBattle)
			_groupbattle_top.StartIn();
	}
	
	private IEnumerator WindowTutorialRoutine(int quest_id)
	{
		// Shows a quest's information images once. It returns early when there is no information
		// window or master entry, or when LocalSaveData already records the entry as seen, and
		// records it after the window closes.
		if(_battle_info_window == null)
			yield break;
		
		Param_m_battle_infomation mBattleInfo = MasterData.getBattleInfomationFromQuestId(quest_id);
		
		if(mBattleInfo == null)
			yield break;
		
		if(LocalSaveData.Instance.checkSeenBattleInfomation(mBattleInfo.id))
			yield break;
		
		yield return new WaitForSeconds(0.5f);
		
		yield return StartCoroutine(_battle_info_window.BattleInfomationRoutine(mBattleInfo.info_images));
		LocalSaveData.Instance.addSeenBattleInfomation(mBattleInfo.id);
	}
	#endregion
	
	#region work
	
	private void OnClick_menu()
	{
		// Also called for the Menu key from UpdateWait; ignored while the selector does not allow
		// pausing.
		if(_selecter.IsPauseAvairable)
		{
			Sound.Instance.playSe(eSe.c_se1);
			
			AppearMenu();
		}
	}
	
	private void OnClick_End_Button()
	{
		// Mining end button: opens the retire confirmation when pausing is allowed.
		if(_selecter.IsPauseAvairable)
		{
			Sound.Instance.playSe(eSe.c_se1);
			
			StartCoroutine(RetireMine());
		}
	}
	
	
	
	private void OnPress_left()
	{
		// Side buttons work only when side control by button is enabled in the options and the
		// resumed-drop lock is off. Releases always clear the flag, so a held button cannot stay
		// set.
		if(!LocalSaveData.Instance.craneCtrlOption_.enableSideCtrlByButton_)
			return;
		
		if(_first_down_lock)
		{
			return;
		}

		_selecter.SetInputButtonLeftFlag(true);
	}
	
	private void OnRelease_left()
	{
		_selecter.SetInputButtonLeftFlag(false);
	}
	
	private void OnPress_right()
	{
		if(!LocalSaveData.Instance.craneCtrlOption_.enableSideCtrlByButton_)
			return;
		
		if(_first_down_lock)
		{
			return;
		}

		_selecter.SetInputButtonRightFlag(true);
	}
	
	private void OnRelease_right()
	{
		_selecter.SetInputButtonRightFlag(false);
	}

	
	private void OnPress_center()
	{
		// ボタン操作しない設定なら無視
		if(!LocalSaveData.Instance.craneCtrlOption_.enableDownCtrlByButton_)
			return;

		// Drop button: turns off touch movement and touch-selected drop, then raises
		// _pressDownCenter, which ends the input wait in PlayerRoutine.
		if(_selecter.IsPauseAvairable && !_selecter._lock_down_button)
		{
			_selecter._controllCrane._crane.isTouchMove = false;
			_selecter._controllCrane._crane.isSelectedDown = false;
			_selecter._pressDownCenter = true;
		}
	}
	
	
	private void OnRelease_center()
	{
	}
	
	#endregion
	
	#region monobehaivor
	
	private IEnumerator UpdateWait()
	{
		while(true)
		{
			// Runs every frame for the life of the battle. It copies the selector's controllable
			// flags to the main panel and top menu, and handles the Menu and Escape keys in quest
			// and mining only while unpaused and while a drop is possible.
			_mainPanel._LR_isEnable = _selecter._LR_isControllable;
			_mainPanel._Down_isEnable = _selecter._Down_isControllable;

			if(_topMenu != null)
				_topMenu.UpdateMenuButton(_selecter._Down_isControllable);
			
			// ポーズ・リザルト中とクレーンが落下している最中に遷移先への通信が走らないようにする
			if(!_isPause && _selecter._Down_isControllable)
			{
				if(_saveData.state == eState.Quest || _saveData.state == eState.Mine)
				{
					if(Input.GetKeyDown(KeyCode.Menu))
					{
						OnClick_menu();
					}
					else if(Input.GetKeyDown(KeyCode.Escape) && !_is_on_tutorial)
					{
						// 通信中にボタンを押せるので防止する
						StartCoroutine(AtBackKey());
					}
				}
			}
			
			yield return null;
		}
	}
	
	private void FixedUpdate()
	{
		// Counts down the steps set by Shuffle and restores downward gravity of 9.8 when it
		// reaches 0; with the value 2 from Shuffle, gravity stays reversed for two physics steps.
		if(_gravity_reverse > 0)
		{
			_gravity_reverse --;
			if(_gravity_reverse <= 0)
			{
				Physics2D.gravity = -9.8f * Vector2.up;
				_gravity_reverse = 0;
			}
		}
	}

	private IEnumerator OnApplicationQuit()
	{
		// On quit, restores shaders and gravity, then disconnects Photon, trying again each frame
		// while still connected.
		ResetGrayscale();

		Physics2D.gravity = -9.8f * Vector2.up;
		
		while(PhotonNetwork.connected)
		{
			// コネクション切断
			if(PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
			
			
			yield return 0;
		}
	}

	private IEnumerator OnApplicationPause(bool pause)
	{
		// Gravity is reset on every pause change; once the battle has no save data or has
		// finished, nothing else happens.
		Physics2D.gravity = -9.8f * Vector2.up;

		if(_saveData == null)
			yield break;

		if(_isFinish)
			yield break;
		
		// A colosseum match cannot survive suspension. Going to the background disconnects, and
		// coming back shows the disconnection error once and returns to the colosseum menu.
		if(_saveData.state == eState.Colosseum)
		{
			if(pause)
			{
				while(PhotonNetwork.connected)
				{
					// コネクション切断
					if(PhotonNetwork.connected)
						PhotonNetwork.Disconnect();
					
					
					yield return 0;
				}
			}
			else
			{
				if(!_photon_sutdown_window)
				{
					_photon_sutdown_window = true;
					
					while(PhotonNetwork.connected)
					{
						// コネクション切断
						if(PhotonNetwork.connected)
							PhotonNetwork.Disconnect();
						
						
						yield return 0;
					}

					Sound.Instance.stopBgm(true, 0.5f);

					_isFinish = true;
					SetPause(true);

					Hashtable args = new Hashtable();
					int message_id = _PHOTON_OUT_MESSAGE;
					if(_colosseumData != null)
					{
						Destroy(_colosseumData.gameObject);
						
						if(_is_ranking)
						{
							args.Add("to_call_ranking_info", true);
							args.Add("NextMenu", MenuManager.eMenuType.ColosseumEventStart);
						}
						else
						{
							args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
						}
					}
					else if(_groupBattleData != null)
					{
						// Inside the colosseum branch this is reached only when the colosseum data
						// is gone but group battle data exists; the group battle destination and
						// message are used.
						Destroy(_groupBattleData.gameObject);
						args.Add("NextMenu", MenuManager.eMenuType.ColosseumSelect);
						args.Add("back_menu_type", MenuManager.eMenuType.SelectBaseArea);
						
						if(_is_ranking)
						{
							args.Add("to_call_ranking_info", true);
							args.Add("init_draw_ranking_menu", true);
						}
						
						message_id = _PHOTON_OUT_MESSAGE_G;
						
					}
					yield return StartCoroutine(CommErrorWindow.Instance.PhotonNetworkDisconnectedError(args, message_id));
				}
			}
		}
		
		// Group battle only disconnects when the app is suspended.
		if(_saveData.state == eState.GroupBattle)
		{
			if(pause)
			{
				while(PhotonNetwork.connected)
				{
					// コネクション切断
					if(PhotonNetwork.connected)
						PhotonNetwork.Disconnect();
					
					
					yield return 0;
				}
			}
		}
	}


	
	#endregion
	
	#region battle state

	
	private IEnumerator BattleCoroutine()
	{
		// Turn loop for quest and mining. A resumed save that was already cleared goes straight to
		// the clear screen.
		if(_saveData.clear_state == eClearState.Clear)
		{
			yield return StartCoroutine(GameClear(_saveData.is_stopover));
			yield break;
		}

		bool isFirst = true;


		// Each pass resolves the stage, lets enemies act, handles defeat and tutorial steps,
		// saves, runs the player's drop, then applies shuffle and stop effects. The loop has no
		// exit of its own; it stops when the part is left.
		while(true)
		{
			// プレイヤーターン
			// ギミックの特徴では敵が死ぬことはないので
			if(!_codedData.is_in_gimmick)
				yield return StartCoroutine(_enemyManager.LeastOneIsLive());


			// When all stages are cleared, the mode's clear check runs; in quests it may enter the
			// bonus stage instead of finishing.
			if(_enemyManager.isStageAllClear_)
			{
				if(_saveData.state == eState.Quest)
					yield return StartCoroutine(CheckClear_Quest());
				
				if(_saveData.state == eState.Mine)
					yield return StartCoroutine(CheckClear_Mine());
			}

			// Outside the bonus stage: moves to the next stage, resumes BGM for a boss if it has
			// stopped, and restarts fever mode unless the battle has finished (from the saved
			// fever on the first pass). The enemies' first attack and turn count follow.
			if(!_codedData.is_in_gimmick)
			{
				if(!_enemyManager.isStageAllClear_)
					yield return StartCoroutine(_enemyManager.MoveStage());

				_selecter._feverStop = false;
				if(_enemyManager._isBoss && !Sound.Instance.isPlayingBgm())
					yield return StartCoroutine(PlayBgm());

				// フィーバー中に画面操作が許されるのはステージクリア直後だけなのでここに飛んでくる
				if(!_isFinish) // ガチャまで途中で終わっていた場合フィーバーの中でこめけーんが表示されているため再表示を行わない
					yield return StartCoroutine(_selecter.StartFeverMode(isFirst && _codedData.is_fever));
				

				// 先手攻撃
				yield return StartCoroutine(_enemyManager.FirstAttack());


				if(!_enemyManager.isStageAllClear_)
					yield return StartCoroutine(_enemyManager.CountTurn());

			}


			// Defeat is judged only after fever damage has finished.
			while(_selecter._is_in_feverdamaging)
			{
				yield return 0;
			}
			if(!_selecter.isLive)
			{
				yield return StartCoroutine(Defeated());
			}
			
			// tutorial用敵攻撃後にポーズ中かける用のstepがここで切れるので後付
			yield return StartCoroutine(TutorialTurnAfterEnemy());

			// フィーバー中にユニットが生き返る可能性があるので待機する
			while(!_selecter._isInitialized)
				yield return 0;
			
			// The first pass is not saved here; PlayerRoutine saves when the drop is accepted.
			if(!isFirst)
				Save();
			
			yield return StartCoroutine(PlayerRoutine(isFirst));
			
			// フィーバーの終了直後に死んだ場合フィーバーの終了を描画する処置を前に持ってくる
			if(!_selecter.isLive)
			{
				// If the crane died during the drop, Defeated runs now only when fever is at least
				// 20 or the stage is cleared; otherwise the check after the next enemy phase
				// handles it.
				if(_codedData.crane_fever >= 20f || _enemyManager.IsStageCleared())
				{
					yield return StartCoroutine(Defeated());
				}
			}
			else
			{
				// 2015/1/26 じゃらじゃらタイムを防止するための遅延挿入
				yield return StartCoroutine(Shuffle());

				yield return StartCoroutine(ControllStop());
			}
			
			isFirst = false;
			
			yield return 0;
		}
	}

	private IEnumerator ColosseumCoroutine()
	{
		// Sends state 3 and waits while the opponent is still at 2. After one second it starts the
		// 180-second countdown, the crane and the opposing tank, and starts the once-a-second
		// connection check. Each pass runs a drop without the first-turn rules and waits for the
		// life gauge after a death. It then shuffles, plays the stop effect and restarts fever
		// without waiting.
		_colosseumData._thisTraffic.state = 3;
		while(_colosseumData._oppositeTraffic.state == 2)
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(1f);
		
		GameObject timeDispObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_Countdown") as GameObject);
		_colosseupTime = timeDispObj.GetComponentInChildren<ColosseumTimeDisplay>();
		
		yield return StartCoroutine(_colosseupTime.TimeStart(_COLOSSEUM_PLAY_TIME));
		
		_selecter.CraneStartFromInitialize();
		_colosseumEnemy.BattleStart();
		
		StartCoroutine(CheckConnection());
		
		while(true)
		{
			yield return StartCoroutine(PlayerRoutine(false));
			
			if(!_selecter.isLive)
			{
				while(_selecter.isLiveGauge)
				{
					yield return 0;
				}
			}

			yield return StartCoroutine(Shuffle());
			if(BattleUnitItem10.is_to_stop)
			{
				while(_selecter.isPopUping)
					yield return 0;
				yield return StartCoroutine(BattleStopEffect.PlayStopEffect(this,uiRoot));
			}
			StartCoroutine(_selecter.StartFeverMode(false));
		}
	}

	private IEnumerator GroupBattleCoroutine()
	{
		// Same shape as the colosseum loop, but the handshake waits for every player to agree on
		// in_battle. The enemy manager's group battle start runs before the countdown, and no
		// connection check is started.
		_groupBattleData._this_side._traffic.state = 3;
		while(!_groupBattleData.agreementState(GroupBattleTraffic.eState.in_battle))
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(1f);
		
		GameObject timeDispObj = NGUITools.AddChild(uiRoot, Resources.Load("Prefabs/GUI/Battle/Panel_Countdown") as GameObject);
		_colosseupTime = timeDispObj.GetComponentInChildren<ColosseumTimeDisplay>();
		
		yield return StartCoroutine( _enemyManager.GroupBattleStart());

		yield return StartCoroutine(_colosseupTime.TimeStart(_COLOSSEUM_PLAY_TIME));
		
		_selecter.CraneStartFromInitialize();
		
		while(true)
		{
			yield return StartCoroutine(PlayerRoutine(false));
			
			if(!_selecter.isLive)
			{
				while(_selecter.isLiveGauge)
				{
					yield return 0;
				}
			}

			yield return StartCoroutine(Shuffle());
			if(BattleUnitItem10.is_to_stop)
			{
				while(_selecter.isPopUping)
					yield return 0;
				yield return StartCoroutine(BattleStopEffect.PlayStopEffect(this,uiRoot));
			}
			StartCoroutine(_selecter.StartFeverMode(false));
		}
	}
	
	private IEnumerator CheckConnection()
	{
		// Once a second while a drop is possible, checks for a disconnection: Photon disconnected,
		// match not finished, no error showing and not a dummy match. The error is then shown
		// unless the opponent closed the match; with the Lose matching type it is shown even then.
		while(true)
		{
			yield return new WaitForSeconds(1f);
			if(_selecter._Down_isControllable)
			{
				if(!PhotonNetwork.connected && !_colosseumData._isFinished && !_photon_sutdown_window && !_is_dummy)
				{
					if(!_colosseumData._shutdown_by_opposite || _matching_type == CommonDefine.Colosseum_Define.Colosseum_Battle_Result_Lose)
					{
						_photon_sutdown_window = true;
						Sound.Instance.stopBgm(true,0.5f);
						_isFinish = true;
						SetPause(true);
						PhotonNetwork.Disconnect();
						
						Destroy(_colosseumData.gameObject);
						
						Hashtable args = new Hashtable();
						if(_is_ranking)
						{
							args.Add("to_call_ranking_info", true);
							args.Add("NextMenu", MenuManager.eMenuType.ColosseumEventStart);
						}
						else
						{
							args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
						}
						
						yield return StartCoroutine(CommErrorWindow.Instance.PhotonNetworkDisconnectedError(args, _PHOTON_OUT_MESSAGE));
					}
				}
			}
		}
	}
	
	private IEnumerator CheckClear_Quest()
	{
		// A quest without a bonus stage finishes the tutorial and clears.
		if(_saveData.gimmick_id <= 0)
		{
			yield return StartCoroutine(TutorialFinish());
			yield return StartCoroutine(GameClear());
			yield break;
		}
		
		// finished is true only inside the bonus stage with exactly 0 challenges left.
		bool finished = _codedData.is_in_gimmick && _codedData.rest_challenge.Value == 0;
		
		// チャレンジ突入時
		if(!_changed_bonus && !finished)
		{
			// Entering the bonus stage adds one ticket, capped at 99. Coming from the normal
			// stages, the remaining challenges are set to the ticket count, so 2 tickets already
			// held give 3 tickets and 3 challenges.
			_changed_bonus = true;
			Sound.Instance.playSe(eSe.b_jg4);
			Sound.Instance.stopBgm(true,0.5f);
			_codedData.get_ticket.Value = Mathf.Min(_codedData.get_ticket.Value + 1, 99);
			if(!_codedData.is_in_gimmick)
				_codedData.rest_challenge.Value = _codedData.get_ticket.Value;
			
			_bonusBox.PlayAppear();
			
			if(!_codedData.is_in_gimmick)
				StartCoroutine(_selecter.StartBonus());
			
			_codedData.is_in_gimmick = true;
			
			CraneActionParameter.SetState(CraneActionParameter.eCraneStyle.Gimmick);
			
			StartCoroutine(_mainPanel.StartBonus(_codedData.rest_challenge.Value));
			yield return StartCoroutine(_topMenu.StartBonus());
			
			yield break;
		}
		
		
		// チャレンジ中
		if(_codedData.rest_challenge.Value <= 0 || _selecter._gimmickLoader.IsComplete())
		{
			// Reached when no challenges are left or all gimmicks are collected; outside the bonus
			// stage it goes straight to GameClear.
			if(_codedData.is_in_gimmick)
			{
				while(_bonusLosts != null && _bonusLosts._gameobject != null && !_bonusLosts.triggered)
					yield return 0;



				Sound.Instance.playSe(eSe.b_se52);
				GameObject timeup = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_timeup");
				while(timeup != null)
					yield return 0;

				// 延長確認
				if(_codedData.rest_challenge.Value <= 0 
				   && _selecter._gimmickLoader.IsComplete() == false
				   && _is_on_tutorial == false)
				{
					// When challenges ran out with items still left, a paid extension is offered
					// (not in tutorials); if it adds challenges, the stage goes on.
					yield return StartCoroutine(BonusContinue());
					
					if(_codedData.rest_challenge.Value > 0)
					{
						_mainPanel.SetAvairableNum(_codedData.rest_challenge.Value);
						yield break;
					}
				}
				
				// Unused challenges are counted down on the panel at 0.1 s a step and paid out as
				// 1000 bells each; 3 left shows 2, 1, 0 and adds 3000 bells.
				int rest_challenge = _codedData.rest_challenge.Value;
				
				if(rest_challenge > 0)
				{
					while(rest_challenge > 0)
					{
						rest_challenge--;
						_mainPanel.SetAvairableNum(rest_challenge);
						yield return new WaitForSeconds(0.1f);
					}
					
					QuestGetItemData money = new QuestGetItemData();
					money.type = Object_Type_Data.Object_Type_Bell;
					money.id = _codedData.rest_challenge.Value * 1000;
					StartCoroutine(_mainPanel.ExchangeMoney(_topMenu,money));
				}
			}
			
			yield return StartCoroutine(GameClear());
		}
	}
	
	private IEnumerator CheckClear_Mine()
	{
		// Mining clears once every gimmick is taken. When the free plays run out, rest_challenge
		// goes from 0 to -1 so the pay offer appears only once. Later, at -1, falling below the
		// play cost ends mining with a notice.
		if(_selecter._gimmickLoader.IsComplete())
		{
			yield return StartCoroutine(GameClear());
		}
		else if(_saveData.mine_data != null && _codedData.rest_challenge.Value <= 0)
		{
			if(_codedData.rest_challenge.Value == 0)
			{
				_codedData.rest_challenge.Value = -1;
				Save();

				// 2秒待ち
				if(BattleUnitLeveledItem._inThrowing > 0)
					yield return new WaitForSeconds(2f);

				yield return StartCoroutine(ChangeMineDisplay());
			}
			else if(_codedData.rest_friend_point.Value < _saveData.mine_data.play_cost)
			{
				SetPause(true);
				
				yield return StartCoroutine(CommonWindow1Button(_NO_FRIENDPOINT_MESSAGE, _NO_FRIENDPOINT_TITLE));
				
				MenuFadeDisappear();
				yield return StartCoroutine(ToResult());
			}
		}
	}
	
	private IEnumerator BonusFinishCheck()
	{
		// Polled every frame during the input wait. In a quest's bonus stage, once every gimmick
		// is collected, it pays out the remaining challenges like CheckClear_Quest and clears
		// without waiting for a drop. In that case it returns only after _isFinish is cleared.
		if(_saveData.state != eState.Quest)
			yield break;
		
		if(_saveData.gimmick_id <= 0)
			yield break;
		
		if(!_codedData.is_in_gimmick)
			yield break;
		if(_isFinish) // ポーズウィンドウが出ている時にここに飛んでくることを防ぐ
			yield break;
		
		
		if(_selecter._gimmickLoader.IsComplete())
		{
			while(_bonusLosts != null && _bonusLosts._gameobject != null && !_bonusLosts.triggered)
				yield return 0;



			Sound.Instance.playSe(eSe.b_se52);
			GameObject timeup = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_timeup");
			while(timeup != null)
				yield return 0;
			
			
			int rest_challenge = _codedData.rest_challenge.Value;
			
			if(rest_challenge > 0)
			{
				while(rest_challenge > 0)
				{
					rest_challenge--;
					_mainPanel.SetAvairableNum(rest_challenge);
					yield return new WaitForSeconds(0.1f);
				}
				
				QuestGetItemData money = new QuestGetItemData();
				money.type = Object_Type_Data.Object_Type_Bell;
				money.id = _codedData.rest_challenge.Value * 1000;
				StartCoroutine(_mainPanel.ExchangeMoney(_topMenu,money));
			}
			
			yield return StartCoroutine(GameClear());
			
			while(_isFinish)
				yield return 0;
		}
	}
	
	private IEnumerator PlayerRoutine(bool isFirst)
	{
		// One player turn. isFirstDown is true only for the first turn of a save taken mid-drop;
		// that turn skips the input wait and drops at once.
		bool isFirstDown = isFirst && _saveData.is_downed;

		StartCoroutine(_mainPanel.ChangeFeverDisplay(_saveData.fever_stop_turn));
		
		// クエストの初回落下時のみ「残りターン数」を減少させない
		if(!isFirst && !_codedData.is_fever)
		{
			StartCoroutine(_mainPanel._skillIcons.CountTurn());
		}

		// ラストチャンスエフェクト
		if(_codedData.is_in_gimmick && _codedData.rest_challenge.Value == 1)
		{
			// Shown when one bonus challenge is left before this drop.
			UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_lastchance");
		}


		// 落下ロック中
		while(_selecter._lock_down_button)
		{
			yield return 0;
		}
		
		// Clears any drop request made during the lock, so it does not count as this turn's input.
		_selecter._pressDownCenter = false;

		bool steady_unit = false;
		_save_flag_from_units = false;

		if(!isFirstDown)
		{
			// Input wait. Each frame it checks the bonus end, saves once if units asked for it and
			// handles the end of fever, until the drop button raises _pressDownCenter.
			// FeverFinishCB raises that flag too, which is why it is cleared again after the fever
			// handling.
			while(true)
			{
				yield return StartCoroutine(BonusFinishCheck());
				yield return 0;
				
				if(!steady_unit && _save_flag_from_units)
				{
					steady_unit = true;
					Save();
					_save_flag_from_units = false;
				}
				
				if(_feverFinished)
				{
					yield return StartCoroutine(TutorialFinish());
					yield return StartCoroutine(_enemyManager.FirstAttack());
					_feverFinished = false;
					_selecter._pressDownCenter = false;
				}
				
				if(_selecter._pressDownCenter)
				{
					break;
				}
			}
		}
		
		TutorialQuest1FirstTouch();
		
		// 操作を受け付けた直後に保存することで古い情報からSAVEをやり直すことを防止する
		_codedData.play_count.Value ++;
		// play_count goes up and the save is written with is_downed true before the drop, so a
		// restart during the drop resumes straight into it.
		Save(true);
		
		_first_down_lock = false;
		
		yield return StartCoroutine(_selecter.CatchDown());

		
		// ここでクレーンにカウントを設定しておく
		if(_saveData.fever_stop_turn > 0)
		{
			_saveData.fever_stop_turn --;
			StartCoroutine(_mainPanel.ChangeFeverDisplay(_saveData.fever_stop_turn));
		}
		
		// 回数制限ギミック
		if(_codedData.is_in_gimmick && _codedData.rest_challenge.Value > 0)
		{
			// Each bonus drop uses one challenge.
			_codedData.rest_challenge.Value --;
			_mainPanel.SetAvairableNum(_codedData.rest_challenge.Value);
		}
		// 採掘は導入時に無制限の可能性もあるのでここでコードを変えておいた方が良い
		else if(_saveData.state == eState.Mine)
		{
			// Mining uses a free play while any remain, then charges the play cost in friend
			// points; with 150 points and a cost of 50, three paid plays leave 0.
			if(_codedData.rest_challenge.Value > 0)
			{
				_codedData.rest_challenge.Value --;
			}
			else
			{
				_codedData.rest_friend_point.Value -= _saveData.mine_data.play_cost;
			}
			_mainPanel.CountMinePlay(_codedData.rest_challenge.Value, _codedData.rest_friend_point.Value);
		}
	}
	
	private IEnumerator ControllStop()
	{
		// Plays the stop effect when BattleUnitItem10.is_to_stop is set, unless the enemies are
		// cleared; it waits for pop-ups and enemy damage first.
		if(!BattleUnitItem10.is_to_stop)
			yield break;
		
		// ボス戦で最後の１匹が倒れた時は発表しない
		if(_enemyManager.IsCreared())
			yield break;
		
		while(_selecter.isPopUping)
			yield return 0;
		
		while(_enemyManager != null && _enemyManager.isDamaging())
		{
			yield return 0;
		}
		
		yield return StartCoroutine(BattleStopEffect.PlayStopEffect(this,uiRoot));
	}
	
	private IEnumerator GameClear(bool stopover = false)
	{
		// The clear state is written first, so a restart during the clear screen returns here
		// through BattleCoroutine. stopover is true when reached through ToResult, and in mining
		// it selects the end panel instead of the clear panel.
		_saveData.clear_state = eClearState.Clear;
		_saveData.is_stopover = stopover;	// セーブの内容が変わるため
		Save();
		
		_isFinish = true;
		_selecter.SetPause(true);
		
		if(Sound.Instance.isPlayingBgm())
			Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject clearObj = null;
		if(_saveData.state == eState.Quest)
		{
			Sound.Instance.playSe(eSe.b_jg2);
			
			clearObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_quest_clear");
		}
		else if(_saveData.state == eState.Mine)
		{
			// 中断の場合のみ掛け合わせモーションにする
			if(stopover == false)
			{
				Sound.Instance.playSe(eSe.b_jg2);
				
				clearObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_mining_clear");
				
			}
			else
			{
				// この辺は未確定
				Sound.Instance.playSe(eSe.b_jg2);
				
				clearObj = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_mining_end");
			}
		}
		
		if(clearObj != null)
		{
			UIAnimationPanel crearPanel = clearObj.GetComponent<UIAnimationPanel>();
			while(!crearPanel.animationFinished)
				yield return 0;
			
			// After the clear animation, waits for a tap.
			while(!Input.GetMouseButtonDown(0))
				yield return 0;
			
			Sound.Instance.playSe(eSe.c_se1);
		}
		
		
		yield return new WaitForSeconds(0.5f);
		// Shows one tip from the mining range or the default range.
		MenuFadeAppear();
		if(_saveData.state == eState.Mine)
		{
			yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_MINE), _TIPS_TITLE));
		}
		else
		{
			yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));
		}
		MenuFadeDisappear();
		
		Hashtable args = new Hashtable();
		
		// Sorts drops for the result screen: eggs, capsules and evolution stones are listed, bells
		// and scrap are summed, and in mining bells and scrap are listed as well.
		List<QuestGetItemData> dropList = new List<QuestGetItemData>();
		int dropBell = _saveData.get_bell_enemy;
		
		// Unused quest challenges are worth 1000 bells each; negative values count as 0.
		if(_saveData.state == eState.Quest)
			dropBell += Mathf.Max(0,_codedData.rest_challenge.Value) * 1000;
		
		int dropScrap = 0;
		foreach(QuestGetItemData got in _saveData.get_drops)
		{
			if(got.type == Object_Type_Data.Object_Type_Unit_Egg ||
			   got.type == Object_Type_Data.Object_Type_Crane_Capsule || got.type == Object_Type_Data.Object_Type_Evolution_Stone)
			{
				dropList.Add(got);
			}
			else if(got.type == Object_Type_Data.Object_Type_Bell)
			{
				dropBell += got.incentive.num;
			}
			else if(got.type == Object_Type_Data.Object_Type_Scrap)
			{
				dropScrap += got.incentive.num;
			}
			
			if(_saveData.state == eState.Mine)
			{
				// あえて除外したいものはないと判断したので丸投げ
				if(got.type == Object_Type_Data.Object_Type_Bell
				   || got.type == Object_Type_Data.Object_Type_Scrap)
				{
					dropList.Add(got);
				}
			}
		}
		args.Add("DropItem", dropList.ToArray());
		// Bell and experience totals are scaled by the leader skill rates and truncated; 1000
		// bells at a rate of 1.5 give 1500.
		args.Add("GetBell", (int)((float)(dropBell) * _selecter._leaderSkills.GetBellupRate()));
		args.Add("GetScrap", dropScrap);
		args.Add("GetExperience", (int)((float)(_enemyManager._part_battle._saveData.get_exp) * _selecter._leaderSkills.GetExpupRate()));
		
		if(_saveData.state == eState.Quest)
		{
			args.Add("FriendName", _saveData.friend_name);
			args.Add("friend_unit", _saveData.friendUnit);
			args.Add("friend_auid", _saveData.friend_u_id);
			args.Add("quest_id", _saveData.quest_id);
			
			// The friend point reward depends on helper type 1, 2 or 3, and type 3 also passes the
			// quest's helper exp; other types add neither.
			switch(_saveData.friend_type)
			{
			case 1:
				args.Add("FriendPoint", SettingData.getInt("tutorial_friend_type_equal_quest_point"));
				break;
			case 2:
				args.Add("FriendPoint", SettingData.getInt("tutorial_friend_type_student_quest_point"));
				break;
			case 3:
				args.Add("FriendPoint", SettingData.getInt("tutorial_friend_type_teacher_quest_point"));
				args.Add("Exp", _m_quest.helper_exp);
				break;
			}

		}
		
		// A follow-up scenario replaces the result menu, with the menu as the part after it.
		if(_saveData.after_scenario != string.Empty)
		{
			args.Add("ScenarioName",_saveData.after_scenario);
			args.Add("NextPart",(int)PartManager.ePart.Menu);
			Debug.Log(args["NextPart"]);
			
			partManager.requestTransition(PartManager.ePart.Scenario, args,FadeMng.eType.AllMask,true);
		}
		else
		{
			args.Add("FromScene", _saveData.state);
			if(_saveData.state != eState.Mine)
				args.Add("NextMenu", MenuManager.eMenuType.Result);
			else
			{
				args.Add("IsMine", true);
				
				args.Add("NextMenu", MenuManager.eMenuType.ResultMine);
			}
			
			partManager.requestTransition(PartManager.ePart.Menu, args, true);
		}
	}
	
	public IEnumerator ToResult()
	{
		// Clears as an early end and never returns, so a caller that yields on it stays suspended
		// until the part is left.
		yield return StartCoroutine(GameClear(true));
		
		// ボタンが押されるまで待機
		while(true)
		{
			yield return 0;
		}
	}
	
	
	private IEnumerator Defeated()
	{
		// Saves, waits for the life gauge to finish, then shows the game-over panel and waits for
		// the background and enemies to stop and for a tap.
		_selecter.SetPause(true);
		
		Save();
		
		while(_selecter.isLiveGauge)
		{
			yield return 0;
		}
		_isFinish = true;
		Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		SetPause(true);

		Sound.Instance.playSe(eSe.b_jg1_gameover);

		uiQuestGameOver_.SetActive(true);
		
		while(_bgController._isPlay || _enemyManager.isOnAction)
			yield return 0;
		
		while(!Input.GetMouseButtonDown(0))
			yield return 0;

		
		Sound.Instance.playSe(eSe.c_se1);
		
		// In a tutorial the crane is revived for free and play resumes.
		if(_is_on_tutorial)
		{
			MenuFadeAppear();
			yield return StartCoroutine(CommonWindow1Button(42, _TIPS_TITLE));

			MenuFadeDisappear();
			_selecter.RetryFromContinue();
			_saveData.clear_state = eClearState.None;
			Save();
			SetPause(false);

			uiQuestGameOver_.SetActive(false);
			
			_isFinish = false;
			yield return StartCoroutine(PlayBgm());
			
			yield break;
		}

		// A save left in the Continue state means a continue request was under way, so that
		// request is resumed; otherwise the continue offer is shown. Either way this waits until
		// the battle is no longer finished.
		if(_saveData.clear_state == eClearState.Continue)
		{
			StartCoroutine(ContinueCoroutine());
		}
		else
		{
			StartCoroutine(AtGameOverDialog());
		}
		
		while(_isFinish)
		{
			yield return 0;
		}
	}
	
	private IEnumerator BonusContinue()
	{
		// Runs when the bonus challenges run out. It waits while paused, which ends when the
		// dialog flow fades out the menu or a continue succeeds; CheckClear_Quest then reads
		// rest_challenge to see whether challenges were added.
		_isFinish = true;
		Save();

		Sound.Instance.stopBgm(true,0.5f);
		
		SetPause(true);
		
		yield return new WaitForSeconds(1.5f);
		
		if(_saveData.clear_state == eClearState.Continue)
		{
			StartCoroutine(BonusContinueCoroutine());
		}
		else
		{
			StartCoroutine(AtGameOverDialog());
		}
		
		while(_isPause)
		{
			yield return 0;
		}
	}
	
	public IEnumerator Giveup()
	{
		// Ends the quest as given up. The state is set to NULL before Save, so Save only marks the
		// local battle as not resumable; OnDestroyCB later sends the give-up report.
		_selecter.SetPause(true);
		
		_isFinish = true;
		_saveData.state = eState.NULL;
		_saveData.clear_state = eClearState.Giveup;
		Save();
		
		if(Sound.Instance.isPlayingBgm())
			Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		
		MenuFadeAppear();
		if(_saveData.state == eState.Mine)
		{
			yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_MINE), _TIPS_TITLE));
		}
		else
		{
			// Tip choice: unit tips until their id is in closeTips_, then crane tips, then default
			// tips.
			if(!LocalSaveData.Instance.closeTips_.Contains(_TIPS_MESSAGE_UNIT))
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_UNIT), _TIPS_TITLE));
			}
			else if(!LocalSaveData.Instance.closeTips_.Contains(_TIPS_MESSAGE_CRANE))
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_CRANE), _TIPS_TITLE));
			}
			else
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));
			}
		}
		MenuFadeDisappear();
		
		Hashtable args = new Hashtable();
		args.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
		args.Add("quest_id", _saveData.quest_id);
		
		partManager.requestTransition(PartManager.ePart.Menu, args, true);
	}
	
	
	public IEnumerator Gameover()
	{
		// Like Giveup, but with the game-over clear state and without pausing the selector or
		// fading the menu in; OnDestroyCB sends the game-over report.
		_saveData.state = eState.NULL;
		_saveData.clear_state = eClearState.Gameover;
		Save();
		
		_isFinish = true;
		
		yield return new WaitForSeconds(0.5f);
		
		if(_saveData.state == eState.Mine)
		{
			yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_MINE), _TIPS_TITLE));
		}
		else
		{
			if(!LocalSaveData.Instance.closeTips_.Contains(_TIPS_MESSAGE_UNIT))
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_UNIT), _TIPS_TITLE));
			}
			else if(!LocalSaveData.Instance.closeTips_.Contains(_TIPS_MESSAGE_CRANE))
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_CRANE), _TIPS_TITLE));
			}
			else
			{
				yield return StartCoroutine(CommonWindow1Button(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));
			}
		}
		
		Hashtable args = new Hashtable();
		args.Add("NextMenu", MenuManager.eMenuType.SelectDungeon);
		args.Add("quest_id", _saveData.quest_id);
		partManager.requestTransition(PartManager.ePart.Menu, args, true);
	}
	
	private IEnumerator ContinueCoroutine()
	{
		Debug.Log("-*-----------------continue start");
		// The Continue state is saved before the request, so an interruption leads Defeated back
		// into this coroutine on resume.
		_saveData.clear_state = eClearState.Continue;
		Save();

		WWWManager mng = WWWManager.Instance;

		bool roop = false;
		// Continue request with the usual retry loop; the response updates user data and stamina
		// before the crane is revived.
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_quest_id",_codedData.quest_id.Value.ToString());
			
			SendRequest(URL.BATTLE_CONTINUE);
			
			while(!mng.isDone())
				yield return 0;
			
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		
		Param.UserData[] userData;
		JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_data");


		GetServer_UserDataMng.SetUserData(userData);

		Debug.Log("-*-----------------continue finish");
		
		StaminaManager.Instance.SetStaminaParameter(userData[0].stamina_now, userData[0].stamina_max, userData[0].next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));
		
		
		_selecter.RetryFromContinue();
		
		ClearApiExecKey();
		// Back to normal play: the retry key is cleared, the clear state reset, the menu faded
		// out, the game-over panel hidden and BGM restarted.
		_saveData.clear_state = eClearState.None;
		Save();
		
		MenuFadeDisappear();
		SetPause(false);
		
		uiQuestGameOver_.SetActive(false);
		
		_isFinish = false;
		
		yield return StartCoroutine(PlayBgm());
	}
	
	private IEnumerator BonusContinueCoroutine()
	{
		Debug.Log("-*-----------------bonus continue start");
		// Paid extension of the bonus stage. It follows ContinueCoroutine, but instead of reviving
		// the crane it adds bonus_challange_payed_playcount challenges, at least 1.
		_saveData.clear_state = eClearState.Continue;
		Save();

		WWWManager mng = WWWManager.Instance;

		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_quest_id",_codedData.quest_id.Value.ToString());
			
			SendRequest(URL.BATTLE_BONUS_CONTINUE);
			
			while(!mng.isDone())
				yield return 0;
			
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		
		Param.UserData[] userData;
		JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_data");


		GetServer_UserDataMng.SetUserData(userData);

		Debug.Log("-*-----------------bonus continue finish");
		
		StaminaManager.Instance.SetStaminaParameter(userData[0].stamina_now, userData[0].stamina_max, userData[0].next_recovery_sec, SettingData.getInt("stamina_recovery_interval_sec"));
		
		int add = SettingData.getInt("bonus_challange_payed_playcount");
		
		_codedData.rest_challenge.Value += Mathf.Max(1,add);
		
		ClearApiExecKey();
		_saveData.clear_state = eClearState.None;
		Save();
		
		MenuFadeDisappear();
		SetPause(false);
		
		_isFinish = false;
		
		yield return StartCoroutine(PlayBgm());
	}
	
	
	
	public void SetPause(bool isPaused)
	{
		// Acts only on a change, then forwards the flag to the enemy manager, selector and group
		// battle friends when they exist.
		if(isPaused != _isPause)
		{
			_isPause = isPaused;
			
			if(_enemyManager != null)
				_enemyManager.SetPause(_isPause);
			
			if(_selecter != null)
				_selecter.SetPause(_isPause);

			if(_groupbattle_friends != null)
				_groupbattle_friends._is_pause = _isPause;
		}
	}
	
	public void FeverFinishCB()
	{
		// Called when fever ends; PlayerRoutine's input wait handles the flag on its next frame
		// and clears both flags.
		_feverFinished = true;
		_selecter._pressDownCenter = true;
	}

	public IEnumerator ColosseumResult()
	{
		// Ends a colosseum match by knock-out time. lose_time 0 on this side is a win and 0 on the
		// opposite side a loss; otherwise the side with the larger lose_time wins, and equal times
		// draw.
		_saveData.clear_state = eClearState.Colosseum;
		_isFinish = true;
		SetPause(true);
		Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		Sound.Instance.playSe(eSe.b_se52);
		GameObject timeup = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_timeup");
		while(timeup != null)
			yield return 0;
		
		_colosseupTime.Finish();
		
		// 今は相手がジャッジするので相手が出来ない（＝相手終了の宣言がない場合は）この値が絶対に残る
		PhotonNetwork.Disconnect();
		
		GameObject resultObj;
		
		
		if(_colosseumData._thisTraffic.lose_time == 0)
		{
			Sound.Instance.playSe(eSe.b_se34);
			
			// Ranking win: result 4 when this player is unranked (0) or has the larger rank
			// number, for example 50 against 10; otherwise 1.
			if(_is_ranking && _enemy_ranking != 0)
			{
				if(_this_ranking == 0 || _this_ranking > _enemy_ranking)
					_colosseumResult = 4;
				else
					_colosseumResult = 1;
			}
			else
				_colosseumResult = 1;
			
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_win");
		}
		else if(_colosseumData._oppositeTraffic.lose_time == 0)
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			
			_colosseumResult = 2;

			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_loss");
		}
		else if(_colosseumData._thisTraffic.lose_time > _colosseumData._oppositeTraffic.lose_time)
		{
			Sound.Instance.playSe(eSe.b_se34);
			
			if(_is_ranking && _enemy_ranking != 0)
			{
				if(_this_ranking == 0 || _this_ranking > _enemy_ranking)
					_colosseumResult = 4;
				else
					_colosseumResult = 1;
			}
			else
				_colosseumResult = 1;
			
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_win");
		}
		else if(_colosseumData._thisTraffic.lose_time < _colosseumData._oppositeTraffic.lose_time)
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			_colosseumResult = 2;
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_loss");	
		}
		else
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			_colosseumResult = 3;
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_draw");	
		}
		
		// Waits for the result tweens, a tap and one tip before leaving.
		UITweenPanel resultPanel = resultObj.GetComponent<UITweenPanel>();
		while(!resultPanel.tweensFinished)
			yield return 0;


		while(!Input.GetMouseButtonDown(0))
		 	yield return 0;
		
		Sound.Instance.playSe(eSe.c_se1);

		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(colosseumSingleWindow(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));

		// Destroy takes effect at the end of the frame, so the opponent fields read below are
		// still available.
		Destroy(_colosseumData.gameObject);

		Hashtable args = new Hashtable();
		args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
		
		Param.UserUnit userUnit = _colosseumData._oppositeStational._party[0];
		args.Add("FriendName", _colosseumData._oppositeStational._userName);
		args.Add("friend_unit", userUnit);
		if(_args.ContainsKey("friend_auid"))
			args.Add("friend_auid", (int)_args["friend_auid"]);

		partManager.requestTransition(PartManager.ePart.Menu, args, true);
	}
	
	public IEnumerator ColosseumTimeup()
	{
		// Ends a match when the clock runs out. The side with more real HP wins and equal HP
		// draws, with the same ranking win rule as ColosseumResult.
		_isFinish = true;
		_saveData.clear_state = eClearState.Colosseum;
		
		// 選択を封じる
		SetPause(true);
		
		Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		Sound.Instance.playSe(eSe.b_se52);
		GameObject timeup = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_timeup");
		while(timeup != null)
			yield return 0;
		
		_colosseupTime.Finish();
		
		// 今は相手がジャッジするので相手が出来ない（＝相手終了の宣言がない場合は）この値が絶対に残る
		PhotonNetwork.Disconnect();
		
		GameObject resultObj;
		
		
		if(_colosseumData._thisTraffic.hp_real > _colosseumData._oppositeTraffic.hp_real)
		{
			Sound.Instance.playSe(eSe.b_se34);
			
			if(_is_ranking && _enemy_ranking != 0)
			{
				if(_this_ranking == 0 || _this_ranking > _enemy_ranking)
					_colosseumResult = 4;
				else
					_colosseumResult = 1;
			}
			else
				_colosseumResult = 1;
			
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_win");
		}
		else if(_colosseumData._thisTraffic.hp_real < _colosseumData._oppositeTraffic.hp_real)
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			_colosseumResult = 2;
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_loss");	
		}
		else
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			_colosseumResult = 3;
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_draw");	
		}
		
		UITweenPanel resultPanel = resultObj.GetComponent<UITweenPanel>();
		while(!resultPanel.tweensFinished)
			yield return 0;
		
		while(!Input.GetMouseButtonDown(0))
			yield return 0;
		
		Sound.Instance.playSe(eSe.c_se1);
		yield return new WaitForSeconds(0.5f);
		
		yield return StartCoroutine(colosseumSingleWindow(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));
		
		Destroy(_colosseumData.gameObject);
		
		Hashtable args = new Hashtable();
		args.Add("NextMenu", MenuManager.eMenuType.Colosseum);
		
		Param.UserUnit userUnit = _colosseumData._oppositeStational._party[0];
		args.Add("FriendName", _colosseumData._oppositeStational._userName);
		args.Add("friend_unit", userUnit);
		if(_args.ContainsKey("friend_auid"))
			args.Add("friend_auid", (int)_args["friend_auid"]);
		
		partManager.requestTransition(PartManager.ePart.Menu, args, true);
	}

	public IEnumerator GroupBattleResult(bool b_won)
	{
		// Ends a group battle with the given outcome. The result code is 101 or 102 for battle
		// rank 1 or 2 and 103 for any other rank on a win, and 111 to 113 the same way on a loss;
		// rank 2 lost gives 112.
		_saveData.clear_state = eClearState.GroupBattle;
		_isFinish = true;
		SetPause(true);
		Sound.Instance.stopBgm(true,0.5f);
		
		yield return new WaitForSeconds(0.5f);
		Sound.Instance.playSe(eSe.b_se52);
		GameObject timeup = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_timeup");
		while(timeup != null)
			yield return 0;
		
		_colosseupTime.Finish();
		
		// 今は相手がジャッジするので相手が出来ない（＝相手終了の宣言がない場合は）この値が絶対に残る
		if(PhotonNetwork.connected)
			PhotonNetwork.Disconnect();
		
		GameObject resultObj;
		
		if(b_won)
		{
			Sound.Instance.playSe(eSe.b_se34);
			
			if(_groupBattleData.battle_rank == 1)
				_colosseumResult = 101;
			else if(_groupBattleData.battle_rank == 2)
				_colosseumResult = 102;
			else 
				_colosseumResult = 103;
			
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_win");
		}
		else 
		{
			Sound.Instance.playSe(eSe.b_jg1_gameover);
			
			
			if(_groupBattleData.battle_rank == 1)
				_colosseumResult = 111;
			else if(_groupBattleData.battle_rank == 2)
				_colosseumResult = 112;
			else 
				_colosseumResult = 113;
			resultObj = UITweenPanel.CreateTweenPanel(uiRoot, "Prefabs/GUI/Battle/Panel_coliseum_loss");	
		}
		
		UITweenPanel resultPanel = resultObj.GetComponent<UITweenPanel>();
		while(!resultPanel.tweensFinished)
			yield return 0;
		
		while(!Input.GetMouseButtonDown(0))
			yield return 0;
		
		Sound.Instance.playSe(eSe.c_se1);
		
		yield return new WaitForSeconds(0.5f);
		
		yield return StartCoroutine(colosseumSingleWindow(dispTips(_TIPS_MESSAGE_DEFAULT), _TIPS_TITLE));
		
		Destroy(_groupBattleData.gameObject);
		
		Hashtable args = new Hashtable();
		args.Add("NextMenu", MenuManager.eMenuType.ColosseumSelect);
		args.Add("back_menu_type", MenuManager.eMenuType.SelectBaseArea);


		// Passes the boss name (fixed text when there is no master data) and, for up to two
		// partners, their ids, names, ranks and lead units to the result menu.
		string enemy_name = "ボス";
		Param_m_group_battle_enemy m_enemy = MasterData.getGroupBattleEnemy(_m_group_battle_enemy_id);
		if(m_enemy != null)
		{
			Param_m_unit m_enemy_unit = MasterData.getUnitData( m_enemy.m_unit_id);
			if(m_enemy_unit != null)
			enemy_name = m_enemy_unit.name;
		}
		args.Add("enemy_name", enemy_name);

		if(_groupBattleData._friend_stationals.Count >= 1)
		{
			args.Add("friend_auid", _groupBattleData._friend_stationals[0]._auid);
			args.Add("FriendName", _groupBattleData._friend_stationals[0]._userName);
			args.Add("opponent_rank", _groupBattleData._friend_stationals[0]._rank_now);
			args.Add("friend_unit", _groupBattleData._friend_stationals[0]._party[0]);
		}
		
		if(_groupBattleData._friend_stationals.Count >= 2)
		{
			args.Add("friend_auid_2", _groupBattleData._friend_stationals[1]._auid);
			args.Add("FriendName_2", _groupBattleData._friend_stationals[1]._userName);
			args.Add("opponent_rank_2", _groupBattleData._friend_stationals[1]._rank_now);
			args.Add("friend_unit_2", _groupBattleData._friend_stationals[1]._party[0]);
		}
		
		Destroy(_groupBattleData.gameObject);
		
		args.Add("is_group_battle", true);

		partManager.requestTransition(PartManager.ePart.Menu, args, true);
	}
	
	
	#endregion
	
	#region destroy
	
	public override IEnumerator OnDestroyCB(Hashtable args,Action<Hashtable> action)
	{
		// Runs when the part is left, and the clear state picks the server report; states without
		// a report (None, Continue) just hand the arguments on. After a report, event and friend
		// data are refreshed and tutorials finished in this battle are stored. The local battle is
		// then marked not resumable and the arguments handed on.
		LocalSaveData.Instance.clearPhotonRoomName();

		CraneActionParameter.SetState(CraneActionParameter.eCraneStyle.Gimmick);


		switch(_saveData.clear_state)
		{
		case eClearState.Clear:
			yield return StartCoroutine(QuestClearConnect(args));
			break;
		case eClearState.Colosseum:
			yield return StartCoroutine(ColosseumClearConnect(args));
			break;
		case eClearState.GroupBattle:
			yield return StartCoroutine(GroupBattleClearConnect(args));
			break;
		case eClearState.Gameover:
			yield return StartCoroutine(BattleGameOver(_codedData.quest_id.Value, _enemyManager._part_battle._codedData.current_stage.Value, _saveData.friend_u_id, _codedData.play_count.Value));
			yield return StartCoroutine(GetServer_BattleHelperMng.GetServer_BattleHelperList(true));
			yield return StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest(true));
			yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(true));

			// The menu receives the quest record of the quest's area, found through the quest,
			// dungeon and area master data.
			args.Add("UserQuestData",GetServer_UserQuestMng.GetUserQuestFromAreaId(
				MasterData.getDungeonData(
				MasterData.getQuestData(_saveData.quest_id).m_dungeon_id
				).m_area_id));

			break;
		case eClearState.Giveup:
			yield return StartCoroutine(BattleGiveup(_codedData.quest_id.Value, _enemyManager._part_battle._codedData.current_stage.Value, _saveData.friend_u_id, _codedData.play_count.Value));
			yield return StartCoroutine(GetServer_BattleHelperMng.GetServer_BattleHelperList(true));
			yield return StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest(true));
			yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(true));

			args.Add("UserQuestData",GetServer_UserQuestMng.GetUserQuestFromAreaId(
				MasterData.getDungeonData(
				MasterData.getQuestData(_saveData.quest_id).m_dungeon_id
				).m_area_id));

			break;
		default:
			action(args);
			_codedData.Delete();
			ResetGrayscale();
			yield break;
		}

		// 共通
		// コロシアムの賞金がLHパラメータになっているのでイベント更新
		yield return StartCoroutine(GetServer_EventInfoMng.GetServer_EventInfo(true));
		
		// お知り合い情報の更新
		yield return StartCoroutine(GetServer_UserFriendMng.GetServer_UserFriendList(true));
		
		// チュートリアルクリア処理
		// [クリアした場合]次のチュートリアル未クリアすべて登録する
		if(GetServer_UserDataMng.CheckTutorialPlayed(2) && !GetServer_UserDataMng.CheckTutorialPlayed(3)){
			// Tutorial 3 is stored only when tutorial 2 is played and this battle's tutorial
			// reached the finished marker; 5 and 8 follow the same rule.
			if(_tutorial_step >= _TIPS_MESSAGE_DEFAULT)
				LocalSaveData.Instance.UpdateTutorialPlayed(3);
		}else if(GetServer_UserDataMng.CheckTutorialPlayed(4) && !GetServer_UserDataMng.CheckTutorialPlayed(5)){
			if(_tutorial_step >= _TIPS_MESSAGE_DEFAULT)
				LocalSaveData.Instance.UpdateTutorialPlayed(5);
		}else if(_codedData.quest_id.Value == 3 && !GetServer_UserDataMng.CheckTutorialPlayed(8) && _tutorial_step >= _TIPS_MESSAGE_DEFAULT){
			LocalSaveData.Instance.UpdateTutorialPlayed(8);
		}
		ResetSaveData();
		
		action(args);
		
		_codedData.Delete();
		ResetGrayscale();

	}
	
	private IEnumerator QuestClearConnect(Hashtable args)
	{
		// Reports a cleared quest or mining run with the usual retry loop. It then clears the
		// retry key and the local save and reloads the user data the result screens read.
		WWWManager mng = WWWManager.Instance;
		if(_saveData.state == eState.Quest)
		{
			bool roop = false;
			do{
				partManager.showLoadingIcon(true, true);
				mng.initRequest();
				mng.addPostParameter("m_quest_id",_codedData.quest_id.Value.ToString());
				mng.addPostParameter("get_exp",_saveData.get_exp.ToString());
				mng.addPostParameter("get_bell",_saveData.get_bell_enemy.ToString());
				mng.addPostParameter("get_ticket",_codedData.get_ticket.Value.ToString());
				mng.addPostParameter("helper_id",_saveData.friend_u_id.ToString());
				mng.addPostParameter("play_count",_codedData.play_count.Value.ToString());
				// Tickets used are those gained minus those left: 3 gained and 1 left sends 2.
				mng.addPostParameter("use_ticket_num",(_codedData.get_ticket.Value - _codedData.rest_challenge.Value).ToString());
				
				// Drops are split into quest drops and bonus drops and sent as JSON arrays of
				// incentive ids, with a comma after every entry but the last; ids 5 and 7 give
				// [{"m_incentive_id":"5"},{"m_incentive_id":"7"}].
				string questItem = "[";
				List<QuestGetItemData> questGet = _saveData.get_drops.FindAll(delegate(QuestGetItemData a) {
					return a.isquest == true;
				});
				for(int i = 0 ; i < questGet.Count ; i ++){
					if(questGet[i].isquest != true){
						continue;
					}
					questItem = questItem + "{\"m_incentive_id\":\"" + questGet[i].incentive.id.ToString() + "\"}";
					if(i+1 < questGet.Count)
						questItem = questItem + ",";
				}
				questItem = questItem + "]";
				mng.addPostParameter("quest_drop_data",questItem);
				
				
				string bonusItem = "[";
				List<QuestGetItemData> bonusGet = _saveData.get_drops.FindAll(delegate(QuestGetItemData a) {
					return a.isquest != true;
				});
				for(int i = 0 ; i < bonusGet.Count ; i ++){
					if(bonusGet[i].isquest == true){
						continue;
					}
					bonusItem = bonusItem + "{\"m_incentive_id\":\"" + bonusGet[i].incentive.id.ToString() + "\"}";
					if(i+1 < bonusGet.Count)
						bonusItem = bonusItem + ",";
				}
				bonusItem = bonusItem + "]";
				mng.addPostParameter("bonus_drop_data",bonusItem);
				
				SendRequest(URL.BATTLE_CLEAR);
				
				
				while(!mng.isDone())
					yield return 0;
				
				partManager.showLoadingIcon(false, true);
				
				
				if(mng.getError() < 0)
				{
					yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
					roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
					
				}
				else
					roop = false;

			}while(roop);
			
			int questId = _saveData.quest_id;
			
			ClearApiExecKey();
			ResetSaveData();


			Param.UserData[] userData;
			JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_data");
			GetServer_UserDataMng.SetUserData(userData);
			StaminaManager.Instance.SetStaminaParameter(userData[0].stamina_now,
			                                            userData[0].stamina_max,
			                                            userData[0].next_recovery_sec,
			                                            SettingData.getInt("stamina_recovery_interval_sec")
			                                            );
			
			// ユーザデータのバックアップから前回の状態をとる
			JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_before_data");
			GetServer_UserDataMng.SetUserDataBefore(userData);
			
			Param.UserQuest[] userQuest;
			JsonParamBase.parce_basic<Param.UserQuest>(out userQuest,mng.getResponseBody(),"user_quest");
			GetServer_UserQuestMng.SetUserQuest(userQuest);
			
			Param.ReceiveMissionIds[] receiveMissionIds;
			JsonParamBase.parce_basic<Param.ReceiveMissionIds>(out receiveMissionIds, mng.getResponseBody(), "clear_mission_ids");
			GetServer_UserMissionMng.SetMostRecentClearMissionIds(receiveMissionIds);
			
			yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits(true));
			yield return StartCoroutine(GetServer_UserCraneMng.GetServer_UserCrane(true, true, true));
			yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem(true));
			yield return StartCoroutine(GetServer_BattleHelperMng.GetServer_BattleHelperList(true));
			yield return StartCoroutine(GetServer_UserMissionMng.GetServer_UserMIssion(true));
			yield return StartCoroutine(GetServer_UserQuestMng.GetServer_UserQuest(true));
			yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(true));
			
			args.Add("UserQuestData",GetServer_UserQuestMng.GetUserQuestFromAreaId(
				MasterData.getDungeonData(
				MasterData.getQuestData(questId).m_dungeon_id
				).m_area_id));
		}
		else if(_saveData.state == eState.Mine)
		{
			bool roop = false;
			do{
				partManager.showLoadingIcon(true, true);
				mng.initRequest();
				mng.addPostParameter("m_mine_detail_id",_saveData.mine_id.ToString());
				mng.addPostParameter("m_gimmick_id",_saveData.mine_data.m_gimmick_id.ToString());
				mng.addPostParameter("play_count",_codedData.play_count.Value.ToString());
				
				// Mining sends every drop in one list, without the quest and bonus split.
				string postItem = "[";
				for(int i = 0 ; i < _saveData.get_drops.Count ; i ++){
					postItem = postItem + "{\"m_incentive_id\":\"" + _saveData.get_drops[i].incentive.id.ToString() + "\"}";
					if(i+1 < _saveData.get_drops.Count)
						postItem = postItem + ",";
				}
				postItem = postItem + "]";
				mng.addPostParameter("m_mine_item_datas",postItem);
				
				
				SendRequest(URL.MINE_RESULT);
				
				
				
				while(!mng.isDone())
					yield return 0;
				
				partManager.showLoadingIcon(false, true);
				
				
				if(mng.getError() < 0)
				{
					yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
					roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
				}
				else
					roop = false;

			}while(roop);
			
			
			ClearApiExecKey();
			ResetSaveData();
			
			Param.MineResult[] mineResult;
			JsonParamBase.parce_basic<Param.MineResult>(out mineResult,mng.getResponseBody(),"mine_result");
			
			// The mining response gives the bell and scrap values from before the run, used to
			// build the before-data for the result screen.
			yield return mng.StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
			
			GetServer_UserDataMng.CreateUserDataBeforeAtMine(mineResult[0].bell_before,mineResult[0].scrap_before);
			yield return StartCoroutine(GetServer_UserUnitMng.GetServer_UserUnits(true));
			yield return StartCoroutine(GetServer_UserCraneMng.GetServer_UserCrane(true, true, true));
			yield return StartCoroutine(GetServer_UserItemMng.GetServer_UserItem(true));
			yield return StartCoroutine(GetServer_UserMissionMng.GetServer_UserMIssion(true));
		}
	}
	
	private IEnumerator ColosseumClearConnect(Hashtable args)
	{
		// Disconnects Photon, then reports the play time (truncated to whole seconds) and the
		// result code to the colosseum or event result API.
		if(PhotonNetwork.connected)
			PhotonNetwork.Disconnect();
		
		WWWManager mng = WWWManager.Instance;
		
		string connect_api = URL.COLOSSEUM_RESULT;
		if(_is_ranking)
			connect_api = URL.COLOSSEUM_EVENT_RESULT;

		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("battle_time_sec",((int)(_colosseupTime._playTime)).ToString());
			mng.addPostParameter("battle_result",_colosseumResult.ToString());
			
			SendRequest(connect_api);
			
			
			while(!mng.isDone())
				yield return 0;
			
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		
		
		ClearApiExecKey();
		ResetSaveData();
		
		// Gains are the differences between the now and before values in the response, and stay 0
		// when there is no response entry; ranking adds battle, item and bonus fields plus the
		// opponent rank.
		if(_is_ranking)
		{
			Param.ColosseumResult[] rpc;
			JsonParamBase.parce_basic<Param.ColosseumResult>(out rpc, mng.getResponseBody(), "colosseum_result");
			
			int get_fp = 0;
			int get_bp = 0;
			int get_ip = 0;
			int get_isBonus = 0;
			if(rpc != null && rpc.Length > 0)
			{
				get_fp = rpc[0].friend_point_now - rpc[0].friend_point_before;
				get_bp = rpc[0].battle_point_now - rpc[0].battle_point_before;
				get_ip = rpc[0].item_point_now - rpc[0].item_point_before;
				get_isBonus = rpc[0].is_point_bonus;
			}
			
			args.Add("is_ranking", true);
			args.Add("battle_point", get_bp);
			args.Add("FriendPoint", get_fp);
			args.Add("item_point",get_ip);
			args.Add("is_point_bonus", get_isBonus);
			args.Add("result_status", _colosseumResult);
			args.Add("opponent_rank", _enemy_ranking);
		}
		else
		{
			// FP調査
			Param.ColosseumResult[] rpc;
			JsonParamBase.parce_basic<Param.ColosseumResult>(out rpc, mng.getResponseBody(), "colosseum_result");
			
			int get_fp = 0;
			if(rpc != null && rpc.Length > 0)
			{
				get_fp = rpc[0].friend_point_now - rpc[0].friend_point_before;
			}
			
			args.Add("FriendPoint", get_fp);
		}
		
		yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
		yield return StartCoroutine(GetServer_UserMissionMng.GetServer_UserMIssion(true));
		yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(true));
		if(_is_ranking)
			yield return StartCoroutine(GetServer_UserExchangeItemMng.GetServer_UserExchangeItem());
	}
	
	private IEnumerator GroupBattleClearConnect(Hashtable args)
	{
		// Same flow as ColosseumClearConnect with the group battle APIs; result_status is always
		// passed, and ranking mode adds the point gains.
		if(PhotonNetwork.connected)
			PhotonNetwork.Disconnect();
		
		WWWManager mng = WWWManager.Instance;
		
		string connect_api = URL.GROUPBATTLE_RESULT;
		if(_is_ranking)
			connect_api = URL.GROUPBATTLE_EVENT_RESULT;

		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("battle_time_sec",((int)(_colosseupTime._playTime)).ToString());
			mng.addPostParameter("battle_result",_colosseumResult.ToString());
			
			SendRequest(connect_api);
			
			
			while(!mng.isDone())
				yield return 0;
			
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		
		
		ClearApiExecKey();
		ResetSaveData();
		

		
		args.Add("result_status", _colosseumResult);
		if(_is_ranking)
		{
			Param.ColosseumResult[] rpc;
			JsonParamBase.parce_basic<Param.ColosseumResult>(out rpc, mng.getResponseBody(), "colosseum_result");
			
			int get_fp = 0;
			int get_bp = 0;
			int get_ip = 0;
			int get_isBonus = 0;
			if(rpc != null && rpc.Length > 0)
			{
				get_fp = rpc[0].friend_point_now - rpc[0].friend_point_before;
				get_bp = rpc[0].battle_point_now - rpc[0].battle_point_before;
				get_ip = rpc[0].item_point_now - rpc[0].item_point_before;
				get_isBonus = rpc[0].is_point_bonus;
			}
			
			args.Add("is_ranking", true);
			args.Add("battle_point", get_bp);
			args.Add("FriendPoint", get_fp);
			args.Add("item_point",get_ip);
			args.Add("is_point_bonus", get_isBonus);
		}
		else
		{
			// FP調査
			Param.ColosseumResult[] rpc;
			JsonParamBase.parce_basic<Param.ColosseumResult>(out rpc, mng.getResponseBody(), "colosseum_result");
			
			int get_fp = 0;
			if(rpc != null && rpc.Length > 0)
			{
				get_fp = rpc[0].friend_point_now - rpc[0].friend_point_before;
			}
			
			args.Add("FriendPoint", get_fp);
		}
		
		yield return StartCoroutine(GetServer_UserDataMng.GetServer_UserData(true, true));
		yield return StartCoroutine(GetServer_UserMissionMng.GetServer_UserMIssion(true));
		yield return StartCoroutine(GetServer_RankingInfoMng.GetServer_RankingInfo(true));
		if(_is_ranking)
			yield return StartCoroutine(GetServer_UserExchangeItemMng.GetServer_UserExchangeItem());
	}

	public void Save(bool isDown = false)
	{
		// Only quest and mining battles are stored for resuming: the drop flag, selector and enemy
		// state and coded counters go into the save. Any other mode leaves the local battle marked
		// NULL, so it is not resumed.
		if(_saveData.state == eState.Quest || _saveData.state == eState.Mine)
		{
			_saveData.is_downed = isDown;
			LocalSaveData.Instance.battle_ = _saveData;
			
			if(_selecter != null)
				_selecter.Save();
			
			if(_enemyManager != null)
				_enemyManager.Save();
			
			_codedData.SetSave(_saveData);
		}
		else
		{
			if(LocalSaveData.Instance.battle_ == null)
				LocalSaveData.Instance.battle_ = new BattleSaveData();
			LocalSaveData.Instance.battle_.state = eState.NULL;
		}
		
		Debug.LogWarning("Save!!!");
		LocalSaveData.Instance.save();
	}
	
	private void ResetSaveData()
	{
		// Marks the local battle as not resumable, creating an empty one when none exists.
		if(LocalSaveData.Instance.battle_ == null)
			LocalSaveData.Instance.battle_ = new BattleSaveData();
		LocalSaveData.Instance.battle_.state = eState.NULL;
		LocalSaveData.Instance.save();
	}
	
	private void ctrlWaitCB(int tutorialId)
	{
		// Tutorial callback: each call moves to the next step, which ends the step waits in
		// TutorialTurnAfterEnemy and TutorialFinish.
		_tutorial_step ++;

	}


	
	private void disableCB(int tutorialId)
	{
		// Called when the tutorial is disabled; setting the finished marker ends every tutorial
		// wait.
		_tutorial_step = _TIPS_MESSAGE_DEFAULT;

	}

	private void TutorialQuest1FirstTouch()
	{
		// On quest 1 at step 1, the first accepted drop advances the tutorial.
		if(_tutorial_step >= _TIPS_MESSAGE_DEFAULT)
		{
			return;
		}
		
		if(_codedData.quest_id.Value == 1 && _tutorial_step == 1)
		{
			_tutorial.advanceTutorial(-1);
		}
	}
	
	private IEnumerator TutorialFinish()
	{
		// Switches touch input to tutorial mode while it runs; on quest 1 at step 4 it advances
		// the tutorial and waits until the finished marker is reached.
		if(_tutorial_step >= _TIPS_MESSAGE_DEFAULT)
		{
			yield break;
		}
		
		_selecter._touchInput.SetTutorial(true, false);
		// チュートリアル終了処理
		// ステップによって処理を分ける
		if(_codedData.quest_id.Value == 1 && _tutorial_step == 4)
		{
			_tutorial.advanceTutorial(-1);
			while(_tutorial_step < _TIPS_MESSAGE_DEFAULT)
			{
				yield return 0;
			}
			
			_tutorial_step = _TIPS_MESSAGE_DEFAULT;
		}
		
		_selecter._touchInput.SetTutorial(false, false);
		
	}
	
	private IEnumerator TutorialTurnAfterEnemy()
	{
		// Runs after each enemy phase until the tutorial is finished. Quest 1 starts tutorial 3 on
		// its first pass and waits for the first step; steps 2 and 3 are advanced here, and step 3
		// adds 20 fever so fever starts whatever the gauge held. Quests 2 and 3 run tutorials 5
		// and 8 to the end, quest 3 only in the bonus stage. Other quests, and quest 3 once
		// tutorial 8 is played, are marked finished at once.
		if(_tutorial_step >= _TIPS_MESSAGE_DEFAULT)
		{
			yield break;
		}
		
		_selecter._touchInput.SetTutorial(true, false);
		// チュートリアル終了処理
		// ステップによって処理を分ける
		if(_codedData.quest_id.Value == 1)
		{
			if(!_tutorial.isActive() && _tutorial_step == -1 && GetServer_UserDataMng.CheckTutorialPlayed(2) && !GetServer_UserDataMng.CheckTutorialPlayed(3))
			{
				Param_m_tutorial mTutorial = MasterData.getTutorialData(3);
				
				_tutorial.execute(mTutorial.tutorial_id, ctrlWaitCB);
				_tutorial.SetTutorialOnDisable(disableCB);
				_tutorial_step = 0;
				_selecter._pressDownCenter = false;
				
				while(_tutorial_step == 0)
				{
					yield return 0;
				}
				_selecter._touchInput.SetTutorial(false, true);

				yield break;
			}
			
			if(_tutorial_step > 0)
			{
				// ここまでのステップが任意化が進んでいるので
				switch(_tutorial_step)
				{
				case 2:
					
					_tutorial.advanceTutorial(-1);
					int oldStep = _tutorial_step;
					while(_tutorial_step == oldStep)
					{
						yield return 0;
					}
					break;
					
				case 3:
					_tutorial.advanceTutorial(-1);
					oldStep = _tutorial_step;
					while(_tutorial_step == oldStep)
					{
						yield return 0;
					}
					// チュートリアルでぴったりゲージをためられなくても突破できるようにするための処理
					// 解体キャンペーン導入のためハードコード対処へ変更
					_selecter.AddFever(20f);
					yield return StartCoroutine(_selecter.StartFeverMode());
					
					break;
				}
			}
			
		}
		else if(_codedData.quest_id.Value == 2 
		        && GetServer_UserDataMng.CheckTutorialPlayed(4) 
		        && !GetServer_UserDataMng.CheckTutorialPlayed(5) 
		        && _tutorial_step == -1)
		{
			_tutorial.SetTutorialOnDisable(this.disableCB);
			Param_m_tutorial mTutorial = MasterData.getTutorialData(5);
			
			_tutorial.execute(mTutorial.tutorial_id, this.ctrlWaitCB);
			
			while(_tutorial_step < _TIPS_MESSAGE_DEFAULT)
			{
				yield return 0;
			}
		}
		else if(_codedData.quest_id.Value == 3 
				&& !GetServer_UserDataMng.CheckTutorialPlayed(8)
		        && _tutorial_step == -1
		        && _codedData.is_in_gimmick)
		{
			_tutorial.SetTutorialOnDisable(this.disableCB);
			Param_m_tutorial mTutorial = MasterData.getTutorialData(8);
			
			_tutorial.execute(mTutorial.tutorial_id, this.ctrlWaitCB);
			
			while(_tutorial_step < _TIPS_MESSAGE_DEFAULT)
			{
				yield return 0;
			}
		}
		else if(_codedData.quest_id.Value != 3
		        || GetServer_UserDataMng.CheckTutorialPlayed(8))
		{
			_tutorial_step = _TIPS_MESSAGE_DEFAULT;
		}
		
		_selecter._touchInput.SetTutorial(false, false);
		
	}
	
	
	public IEnumerator BattleGiveup(int quest_id, int stage, int helper_id, int play_count)
	{
		// Sends the give-up report with stage, helper and play count, retrying as usual, then
		// stores the returned user data, quests and stamina.
		WWWManager mng = WWWManager.Instance;
		
		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_quest_id",quest_id.ToString());
			mng.addPostParameter("stage",stage.ToString());
			mng.addPostParameter("helper_id",helper_id.ToString());
			mng.addPostParameter("play_count",play_count.ToString());
			
			SendRequest(URL.BATTLE_GIVEUP);
			
			while(!mng.isDone())
			{
				yield return 0;
			}
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		ClearApiExecKey();
		ResetSaveData();

		Param.UserData[] userData;
		JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_data");
		GetServer_UserDataMng.SetUserData(userData);
		Param.UserQuest[] userQuest;
		JsonParamBase.parce_basic<Param.UserQuest>(out userQuest,mng.getResponseBody(),"user_quest");
		GetServer_UserQuestMng.SetUserQuest(userQuest);
		StaminaManager.Instance.SetStaminaParameter(userData[0].stamina_now,
		                                            userData[0].stamina_max,
		                                            userData[0].next_recovery_sec,
		                                            SettingData.getInt("stamina_recovery_interval_sec")
		                                            );
		yield break;
	}
	
	public IEnumerator BattleGameOver(int quest_id, int stage, int helper_id, int play_count)
	{
		// Same as BattleGiveup, sent to the game-over API.
		WWWManager mng = WWWManager.Instance;
		
		bool roop = false;
		do{
			partManager.showLoadingIcon(true, true);
			mng.initRequest();
			mng.addPostParameter("m_quest_id",quest_id.ToString());
			mng.addPostParameter("stage",stage.ToString());
			mng.addPostParameter("helper_id",helper_id.ToString());
			mng.addPostParameter("play_count",play_count.ToString());
			
			SendRequest(URL.BATTLE_GAMEOVER);
			
			while(!mng.isDone())
			{
				yield return 0;
			}
			partManager.showLoadingIcon(false, true);
			
			if(mng.getError() < 0)
			{
				yield return CommErrorWindow.Instance.errorCheckBattleStart(mng.getError());
				roop = !CommErrorWindow.Instance.AtBattle_NoError(mng.getError());
			}
			else
				roop = false;

		}while(roop);
		ClearApiExecKey();
		ResetSaveData();

		Param.UserData[] userData;
		JsonParamBase.parce_basic<Param.UserData>(out userData,mng.getResponseBody(),"user_data");
		GetServer_UserDataMng.SetUserData(userData);
		Param.UserQuest[] userQuest;
		JsonParamBase.parce_basic<Param.UserQuest>(out userQuest,mng.getResponseBody(),"user_quest");
		GetServer_UserQuestMng.SetUserQuest(userQuest);
		StaminaManager.Instance.SetStaminaParameter(userData[0].stamina_now,
		                                            userData[0].stamina_max,
		                                            userData[0].next_recovery_sec,
		                                            SettingData.getInt("stamina_recovery_interval_sec")
		                                            );
		yield break;
	}
	
	#endregion
	
	// リトライキーの制御
	private void SendRequest(string url)
	{
		// Every battle API call goes through here. The first call stores the execute key in the
		// local save; until ClearApiExecKey empties it, later calls, including retries after a
		// restart, are sent with that same key.
		WWWManager mng = WWWManager.Instance;
		LocalSaveData local = LocalSaveData.Instance;
		
		if(local.battle_api_retry_key == string.Empty)
		{
			mng.sendRequest(url);
			local.battle_api_retry_key = WWWManager.api_execute_key;
			local.save();
		}
		else
		{
			mng.sendRequest_identify_key(url, true, local.battle_api_retry_key);
		}
	}
	
	private void ClearApiExecKey()
	{
		// Called after each request has gone through, so the next battle request gets a new key.
		LocalSaveData local = LocalSaveData.Instance;
		
		local.battle_api_retry_key = string.Empty;
		local.save();
	}

	public void LostPriseItem()
	{
		// Shows the item-lost animation unless the battle has finished or an earlier one is still
		// on screen and has not triggered.
		if(_isFinish)
			return;

		if(_bonusLosts == null || _bonusLosts._gameobject == null || !_bonusLosts.triggered)
		{
			Sound.Instance.playSe(eSe.b_se53);
			_bonusLosts = UIAnimationPanel.CreateAnimationPanel(uiRoot, "Prefabs/GUI/Battle/Panel_bonus_itemlost").GetComponent<UIAnimationPanel>();
		}
	}
	
	// 報酬のドロップがOpenになったかどうかを確認する
	private void checkQuestDropOpend(QuestData questData)
	{
		
		// Enemy drops whose incentive is not available are set to 0 and the enemy kept. Bonus
		// gimmicks are rebuilt instead, keeping only those with an id above 0 that is available.
		foreach(EnemyData ed in questData.enemy_data)
		{
			if(ed.m_incentive_id <= 0)
				continue;
			
			if(MasterData.isAvailableIncentive(ed.m_incentive_id))
				continue;
			
			ed.m_incentive_id = 0;
		}
		
		if(questData.bonus_data == null || questData.bonus_data.Length <= 0)
			return;
		
		List<GimmickData> result = new List<GimmickData>();
		
		foreach(GimmickData gd in questData.bonus_data[0].gimmick_data)
		{
			if(gd.m_incentive_id <= 0)
				continue;
			
			if(!MasterData.isAvailableIncentive(gd.m_incentive_id))
				continue;
			
			result.Add(gd);
		}
		
		questData.bonus_data[0].gimmick_data = result.ToArray();
	}
	
	private void checkMineDropOpened(MineData mineData)
	{
		
		// Same gimmick filter for mining; an empty list is left as it is.
		if(mineData.gimmick_data.Length <= 0)
			return;
		
		List<GimmickData> result = new List<GimmickData>();
		
		foreach(GimmickData gd in mineData.gimmick_data)
		{
			if(gd.m_incentive_id <= 0)
				continue;
			
			if(!MasterData.isAvailableIncentive(gd.m_incentive_id))
				continue;
			
			result.Add(gd);
		}
		
		mineData.gimmick_data = result.ToArray();
	}

	public void AddSharedMaterial(Renderer render)
	{
		AddSharedMaterial(render.sharedMaterial);
	}

	public void AddSharedMaterial(Material shared_mat)
	{
		// Registers a material once, together with its current shader, so grayscale can be undone
		// later.
		if(_preset_shaders.ContainsKey(shared_mat))
			return;

		_preset_shaders.Add(shared_mat, shared_mat.shader);
	}


	// NGUIWindow：OpenedPanelをペアレンティングしているのでStateを含めこちらに来た時にはすでに反映ずみ
	public void ToGrayscale()
	{
		// Swaps every registered material to a grayscale shader: the opaque one when the shader
		// name contains Crane, Case or Floor, the transparent one otherwise. The UI panels are
		// then rebooted, and in quests the enemies are turned gray too.
		Shader gray = (Shader)Resources.Load("Shaders/Grayscale");
		Shader gray_t = (Shader)Resources.Load("Shaders/Grayscale_transparent");

		foreach(Material mat in _preset_shaders.Keys)
		{
			if(mat.shader.name.Contains("Crane")
			   || mat.shader.name.Contains("Case")
			   || mat.shader.name.Contains("Floor"))
			{
				mat.shader = gray;
			}
			else
				mat.shader = gray_t;
		}
		
		_mainPanel.RebootPanel();
		if(_topMenu != null)
			_topMenu.RebootPanel();
		if(_colosseumEnemy != null && _colosseumEnemy._ui != null)
			_colosseumEnemy._ui.rebootPanel();
		if(_groupbattle_top != null)
			_groupbattle_top.rebootPanel();

		if(_enemyManager != null && _saveData.state == eState.Quest)
			_enemyManager.SetGrayscale();
	}

	public void ResetGrayscale()
	{
		// Restores each material's recorded shader; the null checks let it run from
		// OnApplicationQuit and OnDestroyCB at any stage of setup.
		foreach(Material mat in _preset_shaders.Keys)
		{
			mat.shader = _preset_shaders[mat];
		}

		if(_mainPanel != null)
			_mainPanel.RebootPanel();
		if(_topMenu != null)
			_topMenu.RebootPanel();
		if(_colosseumEnemy != null && _colosseumEnemy._ui != null)
			_colosseumEnemy._ui.rebootPanel();
		if(_groupbattle_top != null)
			_groupbattle_top.rebootPanel();

		if(_enemyManager != null && _saveData.state == eState.Quest)
			_enemyManager.RevirtGrayscale();
	}

	private IEnumerator Shuffle()
	{
		// When BattleUnitItem09 asks for a shuffle, gravity points upward at 1000 for two physics
		// steps until FixedUpdate restores it, then play waits one second.
		if(!BattleUnitItem09.CheckToShuffle())
			yield break;

		Sound.Instance.playSe(eSe.b_se41);
		Physics2D.gravity = 1000 * Vector2.up;
		_gravity_reverse = 2;
		while(_gravity_reverse > 0)
		{
			yield return 0;
		}
		yield return new WaitForSeconds(1f);
	}
}
