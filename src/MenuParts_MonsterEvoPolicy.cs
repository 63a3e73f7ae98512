/*
 * Lists the units a base unit can evolve into and reports which one the player picks. Initialize
 * switches a shared prefab layout to its evolution view and builds the base unit icon.
 * StartMonsterEvoPolicy creates one tip per target whose release schedule has passed by server
 * time. Clicks and long presses are mapped back to the base icon or a tip by button object and
 * forwarded to callbacks. EndMonsterEvoPolicy destroys the tips so the next start builds fresh
 * ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

public class MenuParts_MonsterEvoPolicy : MenuPartsBase
{
	private Transform transform_ = null;
	//	 ScrollView
	private UIScrollView scrollEvo_	= null;
	//	Draggable Panel Grid
	private UIGrid gridEvo_			= null;
	//	Tips
	private List<MenuParts_MonsterEvoTip>	partsEvoPolicy_		= null;
	//	Base Unit Icon
	private	MenuParts_IconUnit	partsIconBaseUnit_;


	//	Delegates
	public delegate void ButtonCB();
	/// <summary>
	/// Receives the master unit id of the chosen target.
	/// </summary>
	public delegate void ButtonCB_ChoiceNext(int nextUnitMID);

	private ButtonCB_ChoiceNext	buttonCB_ChoiceNextUnit;
	private ButtonCB			buttonCB_ChoiceBaseUnit;	

    private System.Action<UserUnit> onHoldCB_;
	//
	/*	Public Methods
	 * 
	 */
	//	初期化処理
	public override void Initialize()
	{
		if(isInit_)
		{
			return;
		}
		transform_		= this.transform;
		// Hides the normal list parts of the prefab and shows the evolution-view parts of the same
		// hierarchy.
		transform.FindChild("ScrollView").gameObject.SetActive(false);
		transform.FindChild("ScrollBar").gameObject.SetActive(false);
		transform.FindChild("UI/Top/Sort_Window").gameObject.SetActive(false);
		transform.FindChild("UI/Top/Sort_Window").gameObject.SetActive(false);
		transform.FindChild("UI/Under").gameObject.SetActive(false);
		GameObject	objScrollEvo	= transform.FindChild("ScrollView_Evo_Vector").gameObject;

		objScrollEvo.SetActive(true);
		transform.FindChild("ScrollBar_Evo_Vector").gameObject.SetActive(true);
		transform.FindChild("UI/Top/Monster_Name").gameObject.SetActive(true);
		transform.FindChild("UI/Top/Evo_Vector_BaseMons").gameObject.SetActive(true);

		scrollEvo_	= objScrollEvo.GetComponent<UIScrollView>();
		gridEvo_	= scrollEvo_.transform.FindChild("Draggable_Evo_Vector").GetComponent<UIGrid>();

		//	Insert Moster Tip
		GameObject	objMonsterTip	= Instantiate(Resources.Load("Prefabs/GUI/Menu/hang_item_01")) as GameObject;
		Utility.setParent(objMonsterTip, transform.FindChild("UI/Top/Evo_Vector_BaseMons/Root_hang_item_01"), true);


		//	Insert Base Unit Icon
		partsIconBaseUnit_	= objMonsterTip.AddComponent<MenuParts_IconUnit>();
		partsIconBaseUnit_.InitializeParts(null);
		partsIconBaseUnit_.SetChangeDrawGrid(false);
		partsIconBaseUnit_.SetDrawPlate(true);
        partsIconBaseUnit_.SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_IconUnit));
		Utility.setupButtonWithArgument(partsIconBaseUnit_.GetButtonObject(), true, eButtonTrigger.Click, this, null);
		isInit_ = true;
	}

	//	ここで初期化が必要なパーツを初期化してください
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		gameObject.SetActive(false);
		yield break;
	}

	/*	進化相手に選択できるユニットTipを対象ユニット数分作る
	 * 
	 */
	public IEnumerator StartMonsterEvoPolicy( UserUnit baseUnit, Param_m_unit[] nextUnits )
	{
		// Old tips are destroyed only by EndMonsterEvoPolicy or FinalizeParts, so one of those
		// runs before another start.
		gameObject.SetActive(true);

		//	Base Unit Icon SetUp
		partsIconBaseUnit_.SetUnitIcon(baseUnit.m_unit_id, true);
		partsIconBaseUnit_.SetLabelUnitLevel(baseUnit.level.ToString());
		partsIconBaseUnit_.SetUserUnitData(baseUnit);
		

		//	Target's Tip
		partsEvoPolicy_	= new List<MenuParts_MonsterEvoTip>();

		// The server time in seconds is added to a fixed base instant so it can be compared with
		// release dates.
		System.DateTime	serverDateTime	= new System.DateTime(1970, 1, 1, 9, 0, 0).AddSeconds(WWWManager.lastServerTime);

		for(int count=0; count<nextUnits.Length; count++)
		{
			System.DateTime	releaseDateTime	= MasterData.getReleaseScheduleDataFromId(nextUnits[count].m_release_schedule_id).GetDateTime();
			//	リリースしていると思われるスケジュール
			if(releaseDateTime <= serverDateTime)
			{
				//	Monster Tip 生成
				GameObject		obj	= Instantiate(Resources.Load("Prefabs/GUI/Menu/Evo_select_tip")) as GameObject;
				Utility.setParent(obj, gridEvo_.transform, true);
				MenuParts_MonsterEvoTip	addParts_	= obj.AddComponent<MenuParts_MonsterEvoTip>();
				addParts_.Initialize();
				// Each tip's data finishes loading before the next tip is created, so tips enter
				// the grid in nextUnits order.
				yield return StartCoroutine(addParts_.SetTipData(nextUnits[count].id));
				Utility.setupButtonWithArgument(addParts_.GetIconUnit().GetButtonObject(), true, eButtonTrigger.Click, this, null);
				addParts_.GetIconUnit().SetDrawLevel(false);
				partsEvoPolicy_.Add(addParts_);
			}
		}

        foreach (MenuParts_MonsterEvoTip part in partsEvoPolicy_)
        {
            part.GetIconUnit().SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_IconUnit));
        }
	
		gridEvo_.Reposition();
		// Resets the scroll position to the start of the list.
		scrollEvo_.SetDragAmount(0,0, true);
	}

	//	Common Button CallBack
	private void MyOnClick(GameObject arg)
	{
		if(partsIconBaseUnit_.GetButtonObject() == arg)
		{
			if(buttonCB_ChoiceBaseUnit != null)
			{
				buttonCB_ChoiceBaseUnit();
			}
		}

		// Stays 0 when no tip matches, as with a base icon click, so only the base callback fires
		// in that case.
		int	unitMID	= 0;
		foreach(MenuParts_MonsterEvoTip part in partsEvoPolicy_)
		{
			if(part.GetIconUnit().GetButtonObject() == arg)
			{
				unitMID	= part.GetIconUnit().GetUnitId();
				break;
			}
		}

		if((unitMID > 0) && (buttonCB_ChoiceNextUnit != null))
		{
			buttonCB_ChoiceNextUnit(unitMID);
		}
	}

	public void SetButtonCB_ChoiceNextUnit(ButtonCB_ChoiceNext method)
	{
		buttonCB_ChoiceNextUnit	= method;
	}

	public void SetButtonCB_ChoiceBaseUnit(ButtonCB method)
	{
		buttonCB_ChoiceBaseUnit	= method;
	}

	public IEnumerator EndMonsterEvoPolicy()
	{
		// The null check allows an end call before any start.
		if(partsEvoPolicy_ != null)
		{
			foreach(MenuParts_MonsterEvoTip evoPolicy in partsEvoPolicy_)
			{
				Destroy(evoPolicy.gameObject);
			}
		}
		partsEvoPolicy_	= null;

		gameObject.SetActive(false);
		yield break;
	}

	public override void FinalizeParts()
	{
		if(partsEvoPolicy_ != null)
		{
			foreach(MenuParts_MonsterEvoTip evoPolicy in partsEvoPolicy_)
			{
				// Unity's null comparison skips tips whose objects have already been destroyed.
				if(evoPolicy.gameObject != null)
				{
					Destroy(evoPolicy.gameObject);
				}
			}
		}
		gameObject.SetActive(false);
	}

    private void OnHoldCB_IconUnit(GameObject arg)
    {
        // The base icon passes the user unit stored in it, while a tip builds a fresh level-1 unit
        // from the tip's id.
        if (partsIconBaseUnit_.GetButtonObject() == arg && onHoldCB_ != null)
        {
            onHoldCB_(partsIconBaseUnit_.GetUserUnitdata());
            return;
        }

        foreach (MenuParts_MonsterEvoTip part in partsEvoPolicy_)
        {
            if (part.GetIconUnit().GetButtonObject() == arg)
            {
                UserUnit holdUnit = new UserUnit();
                holdUnit.m_unit_id = part.GetIconUnit().GetUnitId();
                holdUnit.level = 1;
                holdUnit.create_reason_type = 3;
                if (onHoldCB_ != null)
                {
                    onHoldCB_(holdUnit);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A null argument is ignored, so any earlier callback stays in place.
    /// </summary>
    public void SetCB_IconUnit(System.Action<UserUnit> cb)
    {
        if (cb != null)
        {
            onHoldCB_ = cb;
        }
    }
}
