using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

/// <summary>
/// Power-up panel: the base unit and up to five material units with the bell cost and the level
/// and attack they lead to (confirm mode), or the base unit's change after a power-up (result
/// mode, opened with isConfirm false).
/// </summary>
public class MenuParts_MonsterPowerUpConfirm : MenuPartsBase
{
	private const int MAX_MATERIAL_UNIT_NUM = 5;

	private Transform	transform_		= null;
	//	Unit Parts Instance
	private MenuParts_IconUnit		iconUnit_Base_		= null;
	private MenuParts_IconUnit[]	iconUnit_Material_	= null;
	//	Labels
	private UILabel	labelNeedMoney_		= null;
	private UILabel	labelLevel_			= null;
	private UILabel	labelLevelAfter_	= null;
	private UILabel	labelAttack_		= null;
	private UILabel	labelAttackAfter_	= null;
	private UILabel	labelBonus_			= null;
	private UILabel	labelBonusAfter_	= null;
	//	Mode Roots
	private GameObject	objConfirmRoot_		= null;
	private GameObject	objResultRoot_		= null;
	private GameObject	objSuccess_			= null;

	private UserUnit	baseUnit_	= null;
	private int			materialNum_	= 0;

	public delegate void ButtonCB();
	private ButtonCB	buttonCB_MaterialSelect_	= null;
	private ButtonCB	buttonCB_StartPowerUp_		= null;
	private ButtonCB	buttonCB_Ok_				= null;
	private ButtonCB	buttonCB_UnitBaseChoice_	= null;
	private ButtonCB	buttonCB_UnitMaterialChoice_	= null;
	private System.Action<UserUnit>	onHoldCB_	= null;

	/// <summary>
	/// Index 0 is the prefab cloned for the base icon and every material icon in Initialize.
	/// </summary>
	protected string[] usePartsChildName_ = new string[] {
		"Prefabs/GUI/Menu/hang_item_01",
	};

	//	初期化処理
	public override void Initialize()
	{
		if(isInit_)
		{
			return;
		}

		transform_		= this.transform;
		GameObject	objIconClone	= Resources.Load(usePartsChildName_[0]) as GameObject;

		//	Base Unit
		GameObject	gBaseUnitIcon	= Instantiate(objIconClone) as GameObject;
		Utility.setParent(gBaseUnitIcon, transform_.FindChild("Origin/MonsterIcon_Root"), true);
		iconUnit_Base_	= gBaseUnitIcon.AddComponent<MenuParts_IconUnit>();
		iconUnit_Base_.InitializeParts(null);
		iconUnit_Base_.SetButtonCB_OnClick(new MenuParts_IconUnit.ButtonCB(OnClickCB_UnitIcon));
		iconUnit_Base_.SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_UnitIcon));

		//	Material Units
		Transform	tGrid	= transform_.FindChild("Origin/Material_Grid");
		iconUnit_Material_	= new MenuParts_IconUnit[MAX_MATERIAL_UNIT_NUM];
		for(int count = 0; count < iconUnit_Material_.Length; count++)
		{
			GameObject obj = Instantiate(objIconClone) as GameObject;
			Utility.setParent(obj, tGrid, true);
			iconUnit_Material_[count] = obj.AddComponent<MenuParts_IconUnit>();
			iconUnit_Material_[count].InitializeParts(null);
			iconUnit_Material_[count].SetButtonCB_OnClick(new MenuParts_IconUnit.ButtonCB(OnClickCB_UnitIcon));
			iconUnit_Material_[count].SetButtonCB_OnHold(new MenuParts_IconUnit.ButtonCB(OnHoldCB_UnitIcon));
		}

		//	Labels
		labelNeedMoney_		= transform_.FindChild("Origin/Bell/bell_number_Label").GetComponent<UILabel>();
		labelLevel_			= transform_.FindChild("Status/LV_Label").GetComponent<UILabel>();
		labelLevelAfter_	= transform_.FindChild("Status/LV_After_Label").GetComponent<UILabel>();
		labelAttack_		= transform_.FindChild("Status/Attack_Label").GetComponent<UILabel>();
		labelAttackAfter_	= transform_.FindChild("Status/Attack_After_Label").GetComponent<UILabel>();
		labelBonus_			= transform_.FindChild("Status/Bonus_Label").GetComponent<UILabel>();
		labelBonusAfter_	= transform_.FindChild("Status/Bonus_After_Label").GetComponent<UILabel>();

		//	Buttons: confirm mode shows StartButton and MaterialButton, result mode OkButton
		objConfirmRoot_	= transform_.FindChild("Confirm").gameObject;
		objResultRoot_	= transform_.FindChild("Result").gameObject;
		objSuccess_		= transform_.FindChild("Result/Success").gameObject;
		Utility.setupButton(transform_.FindChild("Confirm/StartButton").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("Confirm/MaterialButton").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(transform_.FindChild("Result/OkButton").gameObject, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	//	ここで初期化が必要なパーツを初期化してください
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();

		gameObject.SetActive(false);
		while(!Input.enable)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Confirm mode (isConfirm true) previews what materialUnits would give baseUnit; result mode
	/// shows beforeUnit's values against baseUnit's, with the great-success mark when isSuccess.
	/// </summary>
	public IEnumerator StartMonsterPowerUpConfirm(UserUnit baseUnit, UserUnit[] materialUnits, bool isConfirm, UserUnit beforeUnit, bool isSuccess)
	{
		Initialize();
		gameObject.SetActive(true);

		baseUnit_	= baseUnit;
		Param_m_unit	m_base_unit	= MasterData.getUnitData(baseUnit.m_unit_id);

		//	Base Unit Icon
		iconUnit_Base_.SetUnitIcon(baseUnit.m_unit_id, true);
		iconUnit_Base_.SetLabelUnitLevel(baseUnit.level.ToString());
		iconUnit_Base_.SetUserUnitData(baseUnit);

		//	Material Icons (result mode: the materials are spent)
		int materialNum = (isConfirm && materialUnits != null) ? Mathf.Min(materialUnits.Length, MAX_MATERIAL_UNIT_NUM) : 0;
		materialNum_	= materialNum;
		for(int count = 0; count < iconUnit_Material_.Length; count++)
		{
			if(count < materialNum)
			{
				iconUnit_Material_[count].SetUnitIcon(materialUnits[count].m_unit_id, true);
				iconUnit_Material_[count].SetLabelUnitLevel(materialUnits[count].level.ToString());
				iconUnit_Material_[count].SetUserUnitData(materialUnits[count]);
				iconUnit_Material_[count].SetDrawIcon(true);
				iconUnit_Material_[count].SetDrawLevel(true);
			}
			else
			{
				iconUnit_Material_[count].SetDrawIcon(false);
				iconUnit_Material_[count].SetDrawLevel(false);
			}
		}

		objConfirmRoot_.SetActive(isConfirm);
		objResultRoot_.SetActive(!isConfirm);
		objSuccess_.SetActive(!isConfirm && isSuccess);

		if(isConfirm)
		{
			//	Preview: exp of every material, the levels it buys, and the bonus gauge it adds
			int getExp		= 0;
			int limitUp		= 0;
			int bonusUp		= 0;
			for(int count = 0; count < materialNum; count++)
			{
				getExp	+= GetServer_UserUnitMng.CalcPowerUpMaterialUnitExp(baseUnit, materialUnits[count]);
				limitUp	+= GetServer_UserUnitMng.CalcPowerUpMaterialUnitLimitUp(baseUnit, materialUnits[count], limitUp);
			}
			for(int count = 0; count < materialNum; count++)
			{
				bonusUp	+= GetServer_UserUnitMng.CalcPowerUpMaterialUnitBonusAttack(baseUnit, materialUnits[count], limitUp, bonusUp);
			}
			int lvUpNum		= GetServer_UserUnitMng.CalcPowerUpLevelNumFromExp(baseUnit, getExp);
			int lvMax		= GetServer_UserUnitMng.GetUnitMaxLv(baseUnit.m_unit_id);
			int afterLevel	= Mathf.Min(baseUnit.level + lvUpNum, lvMax);
			int afterAttack	= m_base_unit.base_attack + baseUnit.gauge_lvup
							+ GetServer_UserUnitMng.CalcPowerUpUnitOneLevelAttack(baseUnit) * (afterLevel - baseUnit.level);

			labelNeedMoney_.text	= GetServer_UserUnitMng.CalcPowerUpUnitBelCost(baseUnit, materialNum).ToString();
			labelLevel_.text		= baseUnit.level.ToString();
			labelLevelAfter_.text	= afterLevel.ToString();
			labelAttack_.text		= (m_base_unit.base_attack + baseUnit.gauge_lvup).ToString();
			labelAttackAfter_.text	= afterAttack.ToString();
			labelBonus_.text		= baseUnit.gauge_bonus.ToString();
			labelBonusAfter_.text	= (baseUnit.gauge_bonus + bonusUp).ToString();
		}
		else
		{
			//	Result: before → after
			UserUnit	before	= (beforeUnit != null) ? beforeUnit : baseUnit;
			labelNeedMoney_.text	= "0";
			labelLevel_.text		= before.level.ToString();
			labelLevelAfter_.text	= baseUnit.level.ToString();
			labelAttack_.text		= (m_base_unit.base_attack + before.gauge_lvup).ToString();
			labelAttackAfter_.text	= (m_base_unit.base_attack + baseUnit.gauge_lvup).ToString();
			labelBonus_.text		= before.gauge_bonus.ToString();
			labelBonusAfter_.text	= baseUnit.gauge_bonus.ToString();
		}
		yield break;
	}

	public IEnumerator EndMonsterPowerUpConfirm()
	{
		gameObject.SetActive(false);
		yield break;
	}

	//
	//	Buttons
	//
	// The screen hands its start handler to SetButtonCB_MaterialSelect and its material-select
	// handler to SetButtonCB_StartPowerUp, so each button fires the callback registered for what
	// the button does on the screen.
	private void OnClick_StartButton()
	{
		if(buttonCB_MaterialSelect_ != null)
		{
			buttonCB_MaterialSelect_();
		}
	}
	private void OnClick_MaterialButton()
	{
		if(buttonCB_StartPowerUp_ != null)
		{
			buttonCB_StartPowerUp_();
		}
	}
	private void OnClick_OkButton()
	{
		if(buttonCB_Ok_ != null)
		{
			buttonCB_Ok_();
		}
	}

	/// <summary>
	/// Clicks on the base icon choose another base; clicks on a material slot choose materials.
	/// Neither reacts in result mode.
	/// </summary>
	private void OnClickCB_UnitIcon(GameObject arg)
	{
		if(!objConfirmRoot_.activeSelf)
		{
			return;
		}
		if(arg == iconUnit_Base_.GetButtonObject())
		{
			if(buttonCB_UnitBaseChoice_ != null)
			{
				buttonCB_UnitBaseChoice_();
			}
			return;
		}
		for(int count = 0; count < iconUnit_Material_.Length; count++)
		{
			if(arg == iconUnit_Material_[count].GetButtonObject())
			{
				if(buttonCB_UnitMaterialChoice_ != null)
				{
					buttonCB_UnitMaterialChoice_();
				}
				return;
			}
		}
	}

	/// <summary>
	/// Long-press on a shown unit passes its data to the listener; empty slots are ignored.
	/// </summary>
	private void OnHoldCB_UnitIcon(GameObject arg)
	{
		if(onHoldCB_ == null)
		{
			return;
		}
		if(arg == iconUnit_Base_.GetButtonObject())
		{
			onHoldCB_(iconUnit_Base_.GetUserUnitdata());
			return;
		}
		for(int count = 0; count < materialNum_; count++)
		{
			if(arg == iconUnit_Material_[count].GetButtonObject())
			{
				onHoldCB_(iconUnit_Material_[count].GetUserUnitdata());
				return;
			}
		}
	}

	public void SetButtonCB_MaterialSelect(ButtonCB method)
	{
		buttonCB_MaterialSelect_	= method;
	}
	public void SetButtonCB_StartPowerUp(ButtonCB method)
	{
		buttonCB_StartPowerUp_	= method;
	}
	public void SetButtonCB_OkButton(ButtonCB method)
	{
		buttonCB_Ok_	= method;
	}
	public void SetButtonCB_UnitBaseChoice(ButtonCB method)
	{
		buttonCB_UnitBaseChoice_	= method;
	}
	public void SetButtonCB_UnitMaterialChoice(ButtonCB method)
	{
		buttonCB_UnitMaterialChoice_	= method;
	}
	public void SetCB_UnitHold(System.Action<UserUnit> cb)
	{
		onHoldCB_	= cb;
	}

	public override void FinalizeParts()
	{
	}
}
