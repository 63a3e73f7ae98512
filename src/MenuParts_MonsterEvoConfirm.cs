/*
 * Shows a confirmation panel for evolving a unit. It compares the base unit with the unit it would
 * become, lists the required material items against the player's stock, and enables the start
 * button only when every check passes. Initialize builds the icon instances and caches the labels,
 * keeping their original text as templates. StartMonsterEvoConfirm fills everything for a given
 * base unit and target id, and stores the resulting target unit in nextUnit_. UpDateRoutine then
 * alternates each material label between the required count and the owned count, and button clicks
 * and long presses are forwarded to callbacks set from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

public class MenuParts_MonsterEvoConfirm : MenuPartsBase
{
	/// <summary>
	/// Number of material icon slots built in Initialize; requirement entries beyond this count get
	/// no icon.
	/// </summary>
	private const int MAX_EVO_MATERIAL_ITEM_NUM = 4;
	/// <summary>
	/// Seconds each half of the label alternation in UpDateRoutine stays on screen, so one full
	/// cycle takes four seconds.
	/// </summary>
	private const float INTERVAL_CONFIRM_EVO_TIME = 2.0f;

	private Transform	transform_		= null;
	//	Unit Parts Instance
	private MenuParts_IconUnit	iconUnit_Base_	= null;
	private MenuParts_IconUnit	iconUnit_Next_	= null;
	//	Material Items
	private MenuParts_IconItem[]	iconItem_Material_	= null;
	//	Material Item Root
	private GameObject 	objItemGridRoot_ = null;
	//	ConfrimReference Data
	private UserUnit baseUnit_	= null;
	/// <summary>
	/// Created once in Initialize and refilled by each StartMonsterEvoConfirm. UpDateRoutine waits
	/// until its id is at least 1, and the start callback receives this object.
	/// </summary>
	private UserUnit nextUnit_	= null;
	//	Labels
	private UILabel	labelNeedEvoMoney_		= null;
	private UILabel	labelEvoUnitAttack_		= null;
	private UILabel labelEvoUnitWeight_		= null;
	private UILabel	labelEvoUnitLevel_		= null;
	private UILabel labelEvoUnitSkillName_	= null;
	private UILabel	labelEvoUnitSkillDitail_	= null;
	private UILabel	labelEvoUnitSkillTurn_	= null;

    //激化スキル用ラベル
    private UILabel labelEvoUnitLSkillName_ = null;
    private UILabel labelEvoUnitLSkillDital_ = null;

	/// <summary>
	/// One label per material slot, indexed in parallel with iconItem_Material_, userEvoItem_ and
	/// the requirement array.
	/// </summary>
	private UILabel[] labelNeedItemNum_		= null;
	private UILabel labelEvoStartButtonLabel_	= null;
	//	Msg Sources
	private string msgSource_Attack_	= null;
	private string msgSource_Weight_	= null;
	private string msgSource_Level_		= null;
	private string msgSource_SkillTurn_	= null;
	private string msgSource_NeedItem_	= null;
	//	Item usable lift
	private UEvolutionItem[]	userEvoItem_				= null;
	//	Button For Confirm
	private UIButton[]	buttonEvoStart_				= null;
	private BoxCollider	colliderButtonEvoStart_		= null;
	//	Other
	private UISprite[]	spritePlus_	= null;
	//	Attack Gauge Icons Per 1
	private GameObject				objEvoUnitAttackGaugeRoot_	= null;
	//	EvoUnit Element Icons Per 1
	private UISprite				spriteEvoUnitElementIcon_	= null;

	//	Confirm Start Button Delegate
	public delegate void ButtonCB_StartEvo(Param.UserUnit nextUnit);
	private ButtonCB_StartEvo buttonCB_EvoStart;

    private System.Action<UserUnit> onHoldCB_;

	/// <summary>
	/// A single prefab that serves as both the unit icons and the item icons; each instance gets a
	/// different component added.
	/// </summary>
	protected string[] usePartsChildName_ = new string[] {
		"Prefabs/GUI/Menu/hang_item_01",
	};

	/// <summary>
	/// Stops any running copy before starting a new one, so reactivating the panel never leaves two
	/// loops writing the same labels. Both calls use the string name because stopping by name only
	/// affects coroutines started by name.
	/// </summary>
	private void OnEnable()
	{
		this.StopCoroutine("UpDateRoutine");
		this.StartCoroutine("UpDateRoutine");
	}

	//	初期化処理
	public override void Initialize()
	{
		// InitializeParts calls this every time, so the guard stops icons from being instantiated
		// twice.
		if(isInit_)
		{
			return;
		}

		nextUnit_		= new UserUnit();
		transform_		= this.transform;
		//	UnitIcon
		objItemGridRoot_ 	= transform_.FindChild("Origin/Background/Item_Grid").gameObject;
		Transform	tPlusRoot		= transform_.FindChild("Origin/Background/Plus").transform;
		// This prefab is instantiated six times: two unit icons and MAX_EVO_MATERIAL_ITEM_NUM item
		// icons.
		GameObject	objItemAndUnitIcon2Clone_	= Resources.Load(usePartsChildName_[0]) as GameObject;

		objEvoUnitAttackGaugeRoot_		= transform_.FindChild("After/status/Attack_Gauge").gameObject;

        GameObject gBaseUnitIcon = Instantiate(objItemAndUnitIcon2Clone_) as GameObject;
        GameObject gNextUnitIcon = Instantiate(objItemAndUnitIcon2Clone_) as GameObject;

        //	Unit SetParent
         Utility.setParent(gBaseUnitIcon, transform_.FindChild("Origin/Background/MonsterIcon_Root"), true);
        Utility.setParent(gNextUnitIcon, transform_.FindChild("After/unit_root"), true);

        iconUnit_Base_ = gBaseUnitIcon.AddComponent<MenuParts_IconUnit>();
        iconUnit_Next_ = gNextUnitIcon.AddComponent<MenuParts_IconUnit>();

        //	Item for Confirm
        iconItem_Material_ = new MenuParts_IconItem[MAX_EVO_MATERIAL_ITEM_NUM];
        for (int count = 0; count < iconItem_Material_.Length; count++ )
        {
            GameObject obj = Instantiate(objItemAndUnitIcon2Clone_) as GameObject;
            Utility.setParent(obj, objItemGridRoot_.transform, true);
            iconItem_Material_[count] = obj.AddComponent<MenuParts_IconItem>();
        }
		iconUnit_Base_.InitializeParts(null);
        iconUnit_Next_.InitializeParts(null);
        // Both unit icons share one long-press handler, which tells them apart by their button
        // object.
        iconUnit_Base_.SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_UnitIcon));
		iconUnit_Next_.SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_UnitIcon));
        for (int count = 0; count < iconItem_Material_.Length; count++ )
        {
            iconItem_Material_[count].InitializeParts(null);
            iconItem_Material_[count].SetDrawLevel(false);
            iconItem_Material_[count].SetChangeDrawGrid(false);
		}
		//	Plus Sprite
		spritePlus_ = new UISprite[tPlusRoot.childCount];
		for(int count=0; count<tPlusRoot.childCount; count++)
		{
			spritePlus_[count]	= tPlusRoot.GetChild(count).GetComponent<UISprite>();
		}

		//	EvoUnitElementIcon
		spriteEvoUnitElementIcon_	= transform_.FindChild("After/status/element_icon").GetComponent<UISprite>();

		//	Labels
		labelNeedEvoMoney_		= transform_.FindChild("Origin/Bell/bell_number_Label").GetComponent<UILabel>();
		labelEvoUnitAttack_		= transform_.FindChild("After/status/Attack_Label").GetComponent<UILabel>();
		labelEvoUnitWeight_		= transform_.FindChild("After/status/Weight_Label").GetComponent<UILabel>();
		labelEvoUnitLevel_		= transform_.FindChild("After/status/LV_Label").GetComponent<UILabel>();

        //激化スキル
        labelEvoUnitLSkillName_ =       transform_.FindChild("After/skills/L_skill/L_skill_name_Label").GetComponent<UILabel>();
        labelEvoUnitLSkillDital_ =  transform_.FindChild("After/skills/L_skill/L_skill_Detail_Label").GetComponent<UILabel>();

		labelEvoUnitSkillName_	=	transform_.FindChild("After/skills/skill/skill_name_Label").GetComponent<UILabel>();
		labelEvoUnitSkillDitail_	=	transform_.FindChild("After/skills/skill/skill_Detail_Label").GetComponent<UILabel>();	
		labelEvoUnitSkillTurn_	=	transform_.FindChild("After/skills/skill/skill_turn_Label").GetComponent<UILabel>();
		//	Labels Sorce
		labelNeedItemNum_	= new UILabel[transform_.FindChild("Origin/Background/Label").childCount];
		for(int count=0; count<labelNeedItemNum_.Length; count++)
		{
			labelNeedItemNum_[count]	= transform_.FindChild("Origin/Background/Label/Num_Label_" + (count+1).ToString("00")).GetComponent<UILabel>();
		}
		labelEvoStartButtonLabel_	= transform_.FindChild("StartButton/Label").GetComponent<UILabel>();
		//	Msg Source Set
		msgSource_NeedItem_		= labelNeedItemNum_[0].text;
		msgSource_Attack_		= labelEvoUnitAttack_.text;
		msgSource_Weight_		= labelEvoUnitWeight_.text;
		msgSource_Level_		= labelEvoUnitLevel_.text;
		msgSource_SkillTurn_	= labelEvoUnitSkillTurn_.text;

		//	Confirm Start Button
		Transform	tConfrimButton	= transform_.FindChild("StartButton");
		Utility.setupButton(tConfrimButton.gameObject, true, eButtonTrigger.Click, this);
		buttonEvoStart_	= tConfrimButton.GetComponents<UIButton>();
		colliderButtonEvoStart_	= tConfrimButton.GetComponent<BoxCollider>();

		isInit_ = true;
	}
	//	ここで初期化が必要なパーツを初期化してください
	public override IEnumerator InitializeParts( Hashtable args )
	{
		// Initialize guards itself, so the setup only runs on the first call.
		Initialize();

		// The panel starts hidden. The loop keeps this coroutine alive until Input.enable is true,
		// so a caller that yields on it waits for input to be allowed.
		gameObject.SetActive(false);
		while(!Input.enable)
		{
			yield return 0;
		}
	}

	public IEnumerator StartMonsterEvoConfirm(UserUnit baseUnit, int nextUnitMID)
	{
		// Input stays blocked while icons load across the yields below and is re-enabled at the
		// end. The method yields, so it must run through StartCoroutine.
		Input.enable	= false;
		gameObject.SetActive(true);

		baseUnit_	= baseUnit;
		Param_m_unit 		m_base_unit 	= MasterData.getUnitData(baseUnit.m_unit_id);
		Param_m_unit 		m_next_unit 	= MasterData.getUnitData(nextUnitMID);
		// Material requirements for the target, chosen by its evolution rarity and attribute; each
		// entry's num is the required count.
		Param_m_evolution_rarity[] m_next_evo = MasterData.getEvolutionRarityData( GetServer_UserUnitMng.GetUnitEvolutionRarity( m_next_unit ), m_next_unit.attribute );
		Param_m_unit_rarity	m_base_rarity	= MasterData.getUnitRarityData( GetServer_UserUnitMng.GetUnitEvolutionRarity( m_base_unit ) );
		Param_m_unit_rarity	m_next_rarity	= MasterData.getUnitRarityData( GetServer_UserUnitMng.GetUnitEvolutionRarity( m_next_unit ) );
		int 				nextUnitMaxLv 	= GetServer_UserUnitMng.GetUnitMaxLv(m_next_unit, m_next_rarity);
		// The evolution cost is looked up from the base unit's master id.
		int					evoBell			= GetServer_UserUnitMng.GetUnitEvolutionBell(m_base_unit.id);
		// Stock entries are fetched for the same requirement array, so index i in both refers to
		// the same material.
		userEvoItem_	= GetServer_UserItemMng.GetUserItemEvolution( m_next_evo );
		UserData			userData 		= GetServer_UserDataMng.GetUserData();
		//	Base And Next Unit Icon SetUp
		iconUnit_Base_.SetUnitIcon(baseUnit_.m_unit_id, true);
		iconUnit_Base_.SetLabelUnitLevel(baseUnit_.level.ToString());
        yield return StartCoroutine(iconUnit_Base_.LoadCatchPoint());
        iconUnit_Base_.SetDrawCatchPoint(true);
		iconUnit_Base_.SetUserUnitData(baseUnit_);

		// A temporary unit given to the next icon while its catch point loads; it is replaced by
		// nextUnit_ further down.
		UserUnit	nextUnit	= new UserUnit();
		nextUnit.m_unit_id		= nextUnitMID;
		nextUnit.create_reason_type = 3;
		iconUnit_Next_.SetUnitIcon(nextUnitMID, true);
        iconUnit_Next_.SetDrawLevel(false);			
        yield return StartCoroutine(iconUnit_Next_.LoadCatchPoint());
        iconUnit_Next_.SetDrawCatchPoint(true);
		iconUnit_Next_.SetUserUnitData(nextUnit);
		MenuPartsUtility.SetUnitElementIcon(m_next_unit.id, spriteEvoUnitElementIcon_);


		//	Unit Level Member Setup
		Param_m_unit_skill		skill		= MasterData.getUnitSkillData(m_next_unit.normal_skill_no);
		Param_m_leader_skill	leaderSkill	= MasterData.getLeaderSkillData(m_next_unit.leader_skill_no);
		labelNeedEvoMoney_.text		= evoBell.ToString();
		labelEvoUnitLevel_.text		= TextMessage.Instance.castCtrlCode( msgSource_Level_, 1, "1" );	//	まれに１以外になっているみたいな事を言っていたので
		// The second call fills code 2 in the text already filled by the first, so the label shows
		// level 1 together with the target's maximum level.
		labelEvoUnitLevel_.text		= TextMessage.Instance.castCtrlCode( labelEvoUnitLevel_.text, 2, nextUnitMaxLv.ToString() );
		labelEvoUnitWeight_.text	= TextMessage.Instance.castCtrlCode( msgSource_Weight_, 1, m_next_unit.weight.ToString());
		labelEvoUnitAttack_.text	= TextMessage.Instance.castCtrlCode( msgSource_Attack_, 1, m_next_unit.base_attack.ToString() );
		// Code 1 becomes the target's base attack and code 2 the gauge bonus carried over from the
		// base unit.
		labelEvoUnitAttack_.text	= TextMessage.Instance.castCtrlCode( labelEvoUnitAttack_.text, 2, baseUnit_.gauge_bonus.ToString() );
		labelEvoUnitSkillTurn_.text	= TextMessage.Instance.castCtrlCode( msgSource_SkillTurn_, 1, skill.turn.ToString() );

        //激化スキル用オブジェクト
        labelEvoUnitLSkillDital_.text = leaderSkill.description;
        labelEvoUnitLSkillName_.text = leaderSkill.name;
       
		labelEvoUnitSkillDitail_.text	= skill.description;
		labelEvoUnitSkillName_.text 		=		skill.name;

		nextUnit_.m_unit_id						= m_next_unit.id;
		// The gauge bonus and gauge_over values carry over from the base unit, while the level
		// resets to 1.
		nextUnit_.gauge_bonus					= baseUnit_.gauge_bonus;
        nextUnit_.gauge_over                    = baseUnit_.gauge_over;
		nextUnit_.level							= 1;
		nextUnit_.create_reason_type			= 3;
		MenuPartsUtility.SetUnitAttackGauge(objEvoUnitAttackGaugeRoot_.transform, nextUnit_);
		iconUnit_Next_.SetUserUnitData(nextUnit_);
		//	Item Root Setup
		Debug.Log(userEvoItem_.Length);
		for(int count=0; count<iconItem_Material_.Length; count++)
		{

			// A slot is shown only if a stock entry exists for it. For example, two entries show
			// slots 0 and 1 and hide slots 2 and 3 along with their labels.
			if(userEvoItem_.Length > count)
			{
				iconItem_Material_[count].gameObject.SetActive(true);
				labelNeedItemNum_[count].enabled	= true;
				iconItem_Material_[count].SetItemSprite("item_" + userEvoItem_[count].id.ToString("00"));

				Debug.Log("============== " + m_next_evo[count].num);

				// When the player owns fewer than required, the icon is dimmed to half brightness
				// and the label is wrapped in the red colour code and closed with "[-]".
				if(userEvoItem_[count].num < m_next_evo[count].num)
				{
					iconItem_Material_[count].SetSpriteColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
					labelNeedItemNum_[count].text	= TextMessage.Instance.getColorCode("[Red]");
					labelNeedItemNum_[count].text	+= TextMessage.Instance.castCtrlCode( msgSource_NeedItem_, 1, m_next_evo[count].num.ToString());
					labelNeedItemNum_[count].text	+= "[-]";
				}
				else
				{
					iconItem_Material_[count].SetSpriteColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
					labelNeedItemNum_[count].text	=TextMessage.Instance.castCtrlCode( msgSource_NeedItem_, 1, m_next_evo[count].num.ToString());
				}
			}
			else
			{
				iconItem_Material_[count].gameObject.SetActive(false);
				labelNeedItemNum_[count].enabled	= false;
			}
		}
		for(int count=0; count<spritePlus_.Length; count++)
		{
			// Plus signs sit between items, so there is one fewer than the item count. Three items
			// enable signs 0 and 1, and an empty stock array makes the left side -1, which hides
			// them all.
			if(userEvoItem_.Length-1 > count)
			{
				spritePlus_[count].enabled	= true;
			}
			else
			{
				spritePlus_[count].enabled	= false;
			}
		}
		//	Confirm Menu Complete
		bool	isEnableEvo		= true;
		for(int count=0; count<m_next_evo.Length; count++)
		{
			if(m_next_evo[count].num > userEvoItem_[count].num)
			{
				isEnableEvo	= false;
				labelEvoStartButtonLabel_.text	= TextMessage.Instance.getMessage(3406);
				// Stops at the first material shortfall, because one shortfall is enough to set
				// the label.
				break;
			}
		}
		if(userData.bell_now < evoBell)
		{
			isEnableEvo	= false;
			labelEvoStartButtonLabel_.text	= TextMessage.Instance.getMessage(3404);
		}
		// The base unit must already be at the maximum level for its own rarity.
		if(baseUnit.level < GetServer_UserUnitMng.GetUnitMaxLv(m_base_unit, m_base_rarity))
		{
			isEnableEvo	= false;
			labelEvoStartButtonLabel_.text	= TextMessage.Instance.getMessage(3405);
		}
		if(!isEnableEvo)
		{
			for(int count=0; count<buttonEvoStart_.Length; count++)
			{
				buttonEvoStart_[count].SetState(UIButtonColor.State.Disabled, true);
			}
			// Disabling the collider is what stops clicks; the Disabled state only changes how the
			// button looks.
			colliderButtonEvoStart_.enabled	= false;
		}
		else
		{
			for(int count=0; count<buttonEvoStart_.Length; count++)
			{
				buttonEvoStart_[count].SetState(UIButtonColor.State.Normal, true);
			}
			colliderButtonEvoStart_.enabled	= true;
			labelEvoStartButtonLabel_.text	= TextMessage.Instance.getMessage(3403);
		}
		//	Grid Adjust
		objItemGridRoot_.GetComponent<UIGrid>().Reposition();

		Input.enable	= true;
		// Restarted because the routine reads nextUnit_ and the requirements only once, at its
		// start.
		this.StopCoroutine("UpDateRoutine");
		this.StartCoroutine("UpDateRoutine");
	}

	public IEnumerator EndMonsterEvoConfirm()
	{
		Input.enable	= false;

		Input.enable	= true;
		// Deactivating the object also stops UpDateRoutine; OnEnable starts it again on the next
		// activation.
		gameObject.SetActive(false);
		yield break;
	}
    /// <summary>
    /// Waits for initialization and a target id, then loops until stopped. The first phase shows
    /// the required count through the cached template, and the second shows the owned count through
    /// message 3411. A label stays red in both phases while the player owns fewer than required.
    /// </summary>
    private IEnumerator UpDateRoutine()
    {
        while (!isInit_)
            yield return null;
        while (nextUnit_.m_unit_id < 1)
            yield return null;

        // The requirements are captured once here, so a new target only takes effect after the
        // routine restarts.
        Param_m_unit mNextUnit = MasterData.getUnitData(nextUnit_.m_unit_id);
        Param_m_evolution_rarity[] m_next_evo = MasterData.getEvolutionRarityData(GetServer_UserUnitMng.GetUnitEvolutionRarity(mNextUnit), mNextUnit.attribute);

        while (true)
        {
            for (int count = 0; count < labelNeedItemNum_.Length; count++)
            {
                if (userEvoItem_.Length > count)
                {
                    if (userEvoItem_[count].num < m_next_evo[count].num)
                    {
                        labelNeedItemNum_[count].text = TextMessage.Instance.getColorCode("[Red]");
                        labelNeedItemNum_[count].text += TextMessage.Instance.castCtrlCode(msgSource_NeedItem_, 1, m_next_evo[count].num.ToString());
                        labelNeedItemNum_[count].text += "[-]";
                    }
                    else
                    {
                        labelNeedItemNum_[count].text = TextMessage.Instance.castCtrlCode(msgSource_NeedItem_, 1, m_next_evo[count].num.ToString());
                    }
                }

            }
            yield return new WaitForSeconds(INTERVAL_CONFIRM_EVO_TIME);

            for (int count = 0; count < labelNeedItemNum_.Length; count++)
            {
                if (userEvoItem_.Length > count)
                {
                    if (userEvoItem_[count].num < m_next_evo[count].num)
                    {
                        labelNeedItemNum_[count].text = TextMessage.Instance.getColorCode("[Red]");
                        labelNeedItemNum_[count].text += TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(3411), 1, userEvoItem_[count].num.ToString());
                        labelNeedItemNum_[count].text += "[-]";
                    }
                    else
                    {
                        labelNeedItemNum_[count].text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(3411), 1, userEvoItem_[count].num.ToString());
                    }
                }
            }
            yield return new WaitForSeconds(INTERVAL_CONFIRM_EVO_TIME);
        }
    }
	//
	//	Button Evo Start
	//
	private void OnClick_StartButton()
	{
		// The click does nothing until a callback has been set.
		if(buttonCB_EvoStart != null)
		{
			buttonCB_EvoStart(nextUnit_);
		}
	}
	public void SetButtonCB_StartEvo(ButtonCB_StartEvo method)
	{
		buttonCB_EvoStart	= method;
	}
    /// <summary>
    /// A pressed object that matches neither icon, or a missing callback, leads to no call.
    /// </summary>
    private void OnHoldCB_UnitIcon(GameObject arg)
    {
        if (arg == iconUnit_Base_.GetButtonObject() && onHoldCB_ != null)
        {
            onHoldCB_(iconUnit_Base_.GetUserUnitdata());
            return;
        }
        else if (arg == iconUnit_Next_.GetButtonObject() && onHoldCB_ != null)
        {
            onHoldCB_(iconUnit_Next_.GetUserUnitdata());
            return;
        }
    }

    /// <summary>
    /// A null argument is ignored, so any earlier callback stays in place.
    /// </summary>
    public void SetCB_IconHold(System.Action<UserUnit> cb)
    {
        if (cb != null)
        {
            onHoldCB_ = cb;
        }
    }
	public override void FinalizeParts()
	{
	}
}
