/*
 * Drives a unit icon in the menus. A one-time Initialize caches child nodes under the root
 * transform, spawns a rarity display, and either strips or enables the hinge physics. SetUnitIcon
 * then fills in the sprite, rarity, slayer icon and element background for a master unit id. The
 * label setters share the two level labels: SetLabelUnitAttack turns on isDrawLabelPower_ so
 * Update alternates the labels, and the other setters turn it off. Update also times a press and
 * fires the hold callback once it passes half a second. LoadCatchPoint loads a mini model with
 * effects for units of size two or more, and the New, Target and Using marks stay mutually
 * exclusive, with eIconState_ recomputed from whichever mark is lit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_IconUnit : MenuParts_Icon
{
	#region
	/// <summary>
	/// Which status mark the icon shows; State_None means none of the New, Using or Target marks is
	/// lit.
	/// </summary>
	public enum eIconUnit_State
	{
		State_New,	///< 新規
		State_Using,///< 配置中
		State_Target,///< ターゲット中
		State_None
	}
	#endregion
	#region
	/// <summary>
	/// Signature for the click and hold handlers; both are called with the object returned by
	/// GetButtonObject, not with the object that raised the event.
	/// </summary>
	public delegate void ButtonCB(GameObject obj);
	private ButtonCB buttonCB_Click = null;
	private ButtonCB buttonCB_OnHold = null;
	#endregion

	private const string OBJ_LEVEL_ROOT_PATH = "BG_Grid/Lv/";
	protected const float _SLAYER_FADE_TIME = 0.1f;
	/// <summary>
	/// Seconds a press must last before the hold callback fires.
	/// </summary>
	protected const float ONPRESS_ENABLE_TIME_ = 0.5f;

	[SerializeField] private string	raritySetPath_ = "Prefabs/GUI/Menu/Rarity_Set";
	/// <summary>
	/// Master unit id used by every lookup in this class; it holds 106 until SetUnitIcon replaces
	/// it.
	/// </summary>
	private int				unitId_ = 106;
	/// <summary>
	/// Per-user unit id stored by SetUnitUniqueID; it stays -1 until that is called.
	/// </summary>
	private int				u_unitId_ = -1;
	/// <summary>
	/// Static, so all instances share it; it is loaded only by the first Initialize that finds it
	/// null.
	/// </summary>
	private static GameObject objRaritySetResource_ = null;
	/// <summary>
	/// Hold timer in seconds; any value at or below zero means no press is being timed.
	/// </summary>
	protected float onPressEnableTimeCurrent_ = -1.0f;
	
	/** 
	 * 初期化
	 * @param args 
	 * @return 
	 */
	protected void Initialize(Hashtable args)
	{
		// すでに初期化済みなら何もしない
		if (isInit_)
		{
			// This guard makes repeated calls, such as a second InitializeParts, do nothing, so
			// nodes are not looked up again and a second rarity set is not spawned.
			return ;
		}
		//レアリティ表示用リソースの読み込み
		if (objRaritySetResource_ == null)
		{
			objRaritySetResource_ = Resources.Load<GameObject>(this.raritySetPath_);
		}
		
		/// 親とか初期化
		base.Initialize();
		objBattleUnitRoot_ = null;

		// Each FindChild below expects that path to exist in the prefab; a missing node throws as
		// soon as .gameObject or GetComponent is used on the null result.
		objLevel_Root_ = objRootTransform_.FindChild(OBJ_LEVEL_ROOT_PATH).gameObject;
		objLevel_Root_.SetActive(true);

		unitLevelLabel_ = objRootTransform_.FindChild("BG_Grid/Lv/Label_Lv").GetComponent<UILabel>();
		unitLevelLabel_2_ = objRootTransform_.FindChild("BG_Grid/Lv/Label_Lv_02").GetComponent<UILabel>();

		// The tweeners are cached so SetLabelUnitAttack can stop them and
		// GetLabelAttackTweenDelayTimeLength can read their delay.
		tweenUnitLabelFront_ = unitLevelLabel_.GetComponents<UITweener>();
		tweenUnitLabelBack_ = unitLevelLabel_2_.GetComponents<UITweener>();

		boxCollider_ = objRootTransform_.FindChild("BG_Grid").GetComponent<BoxCollider>();

		objBG_Fire_	= objRootTransform_.FindChild("BG_Grid/Lv/BG_fire").gameObject;
		objBG_Wood_ = objRootTransform_.FindChild("BG_Grid/Lv/BG_wood").gameObject;
		objBG_Water_= objRootTransform_.FindChild("BG_Grid/Lv/BG_water").gameObject;
		objBG_Light_= objRootTransform_.FindChild("BG_Grid/Lv/BG_light").gameObject;
		objBG_Dark_	= objRootTransform_.FindChild("BG_Grid/Lv/BG_dark").gameObject;
		objBG_		= objRootTransform_.FindChild("BG_Grid/Lv/BG").gameObject;


		objState_New_ = objRootTransform_.FindChild("BG_Grid/Icon_New").gameObject;
		objState_Target_ = objRootTransform_.FindChild("BG_Grid/Icon_Target").gameObject;
		objState_Using_ = objRootTransform_.FindChild("BG_Grid/Icon_Using").gameObject;
		objState_Lock_ = objRootTransform_.FindChild("BG_Grid/Icon_Lock").gameObject;
		_slayer_icon_obj = objRootTransform_.FindChild("BG_Grid/Icon_Slayer").gameObject;

		unitSprite_		= objHangRoot_.transform.FindChild("Monster_Root/Texture").GetComponent<UISprite>();
		unitAtlasManager_ = MenuManager.unitAtlasManager_;

		objSelectNum_ = objRootTransform_.FindChild("BG_Grid/Select_Num").gameObject;
		labelSelectNum_ = objSelectNum_.transform.FindChild("Label_Lv").GetComponent<UILabel>();
		
		//カプセルエフェクトリソースロード
		if (objCatchPointEffResource_ == null)
		{
			objCatchPointEffResource_ = Resources.Load("Prefabs/GUI/Menu/CatchPoint_eff") as GameObject;
		}
		
		//レアリティ表示用オブジェクトを生成して表示
		GameObject objRaritySet = MonoBehaviour.Instantiate(objRaritySetResource_) as GameObject;
		
		// The rarity set is parented under Rarity_Root and kept hidden until SetUnitIcon calls
		// DrawRaritySet(true).
		Utility.setParent(objRaritySet,objRootTransform_.FindChild("Rarity_Root"),true);
		
		partsRarity_ = objRaritySet.AddComponent<MenuParts_Rarity>();
		
		partsRarity_.Initialize();
		objRaritySetRoot_ = objRaritySet;
		objRaritySetRoot_.SetActive(false);

		enumIconType_ = eMenuIconType.Icon_Unit;

		eIconState_ = eIconUnit_State.State_None;

		userUnitData_ = null;

		// The 2D colliders on Pin and Hang are removed whether or not swinging is used;
		// DestroyImmediate removes them at once rather than at the end of the frame.
		DestroyImmediate(objRootTransform_.FindChild("BG_Grid/Pin").GetComponent<Collider2D>());
		DestroyImmediate(objRootTransform_.FindChild("BG_Grid/Hang").GetComponent<Collider2D>());


		// ValueLabel非表示
		objRootTransform_.FindChild("Caption_L").gameObject.SetActive(false);
		objRootTransform_.FindChild("Caption_C").gameObject.SetActive(false);
		objRootTransform_.FindChild("Caption_R").gameObject.SetActive(false);


		// Only the presence of the use_swing key matters; its value is never read. Without the
		// key, the icon's own Rigidbody2D and the Pin and Hang bodies and hinge are deleted, so
		// swingJoint_ stays null and StartSwing and EndSwing end at once.
		if ((args == null) || !args.ContainsKey("use_swing"))
		{
			DestroyImmediate(base.rigidbody2D);
			DestroyImmediate(objRootTransform_.FindChild("BG_Grid/Pin").GetComponent<Rigidbody2D>());
			DestroyImmediate(objRootTransform_.FindChild("BG_Grid/Hang").GetComponent<HingeJoint2D>());
			DestroyImmediate(objRootTransform_.FindChild("BG_Grid/Hang").GetComponent<Rigidbody2D>());
		}
		else if ((args != null) && args.ContainsKey("use_swing"))
		{
			// With swinging, the hinge is kept and the Hang body is made dynamic with free
			// rotation so the motor in StartSwing can turn it; Pin only gets free rotation.
			swingJoint_ = objRootTransform_.FindChild("BG_Grid/Hang").GetComponent<HingeJoint2D>();
			
			Rigidbody2D hangRig = objRootTransform_.FindChild("BG_Grid/Hang").rigidbody2D;
			Rigidbody2D pinRig = objRootTransform_.FindChild("BG_Grid/Pin").rigidbody2D;

			if (hangRig != null)
			{
				hangRig.fixedAngle = false;
				hangRig.isKinematic = false;
			}
			if (pinRig != null)
			{
				pinRig.fixedAngle = false;
			}
		}
		
		// The same button object is registered for the click, release and press triggers, with
		// this component as the target.
		Utility.setupButtonWithArgument(GetButtonObject(),true,eButtonTrigger.Click, this, null);
		Utility.setupButtonWithArgument(GetButtonObject(),true,eButtonTrigger.Release, this, null);
		Utility.setupButtonWithArgument(GetButtonObject(),true,eButtonTrigger.Press, this, null);
		isInit_ = true;
	}

	/**
	 * 引数付き初期化
	 * @param args 
	 * @return 
	 */
	public override void InitializeParts(Hashtable args)
	{
		Initialize(args);
	}

	/**
	 * ユニットアトラスのセット
	 * @param unitAtlasMng 
	 * @return 
	 */
	public void SetUnitAtlasManager(UnitAtlasManager unitAtlasMng)
	{
		unitAtlasManager_ = unitAtlasMng;
	}
	
	void Update ()
	{
		// Labels alternate only after SetLabelUnitAttack. A negative result leaves the front label
		// as it was. For example, result 3 hides the front label and result 4 shows it; the back
		// label is always set to the opposite.
		if (isDrawLabelPower_)
		{
			var result = SyncTimeManager.instance.isChanged(SyncTimeManager.eTime.Icon_data_update );
			if (result >= 0)
			{
				unitLevelLabel_.enabled = ((result % 2) == 0);
			}
			unitLevelLabel_2_.enabled = !unitLevelLabel_.enabled;
		}

		// MyOnPress starts the hold timer at the frame's deltaTime, and each frame here adds
		// deltaTime. Once the timer passes 0.5 seconds it resets to -1 and the hold callback runs,
		// so it fires once per press. If MyOnRelease resets the timer first, the hold is
		// cancelled.
		if (onPressEnableTimeCurrent_ <= 0.0f)
		{
			return;
		}
		
		onPressEnableTimeCurrent_ += Time.deltaTime;
		
		if (onPressEnableTimeCurrent_ <= ONPRESS_ENABLE_TIME_)
		{
			return;
		}
		onPressEnableTimeCurrent_ = -1.0f;
		if (buttonCB_OnHold != null)
		{
			buttonCB_OnHold(GetButtonObject());
		}
	}

	/** 
	 * 物理からだの起動
	 * @param motorPower モーターパワー 
	 * @return 
	 */
	public IEnumerator StartSwing(float motorPower)
	{
		// Without a hinge, meaning the icon was initialized without use_swing, the coroutine ends
		// immediately.
		if (swingJoint_ == null)
		{
			yield break;
		}

		// JointMotor2D is a struct, so the copy must be changed and assigned back before the new
		// speed takes effect.
		JointMotor2D motor = swingJoint_.motor;
		motor = swingJoint_.motor;
		motor.motorSpeed = motorPower;
		swingJoint_.motor = motor;

		swingJoint_.useMotor = true;

		// The motor pushes for a single frame; then the speed is zeroed and the motor turned off,
		// leaving the icon to swing under physics alone.
		yield return null;

		motor.motorSpeed = 0.0f;
		swingJoint_.motor = motor;

		swingJoint_.useMotor = false;
	}

	/** 
	 * 物理からだの終了
	 * @param なし 
	 * @return 
	 */
	public IEnumerator EndSwing()
	{
		if (swingJoint_ == null)
		{
			yield break;
		}

		swingJoint_.useMotor = false;
		// The limits are a struct copy. The original min and max are saved, both limits are
		// clamped to zero for one frame to snap the hinge to its rest angle, and the saved values
		// are then restored.
		JointAngleLimits2D angleLimit = swingJoint_.limits;
		
		float lMin = swingJoint_.limits.min;
		float lMax = swingJoint_.limits.max;

		angleLimit.max = 0.0f;
		angleLimit.min = 0.0f;

		swingJoint_.limits = angleLimit;

		yield return null;

		angleLimit.max = lMax;
		angleLimit.min = lMin;
		swingJoint_.limits = angleLimit;

	}

	/**
	 * クリック時コールバック
	 * @param arg 
	 * @return
	 */
	private void		MyOnClick(GameObject arg)
	{
		if (buttonCB_Click != null)
		{
			// The handler receives the button object, not arg.
			buttonCB_Click(GetButtonObject());
		}
	}

	/**
	 * ユニットの長押しのスタート
	 * @param arg 
	 * @return 
	 */
	private void		MyOnPress(GameObject arg)
	{
		// The timer starts only when idle, so repeated press events during one hold do not restart
		// the count.
		if (onPressEnableTimeCurrent_ < 0.0f)
		{
			onPressEnableTimeCurrent_ = Time.deltaTime;
			Debug.Log ("ユニット長押し開始");
		}
	}

	/**
	 * ユニットの長押しの解除
	 * @param なし 
	 * @return
	 */
	protected void	MyOnRelease()
	{
		onPressEnableTimeCurrent_ = -1.0f;
	}


	/**
	 * OnClickコールバックのセット
	 * @param method 
	 * @return 
	 */
	public void SetButtonCB_OnClick(ButtonCB method)
	{
		buttonCB_Click = method;
	}
	/**
	 * OnHoldコールバックのセット
	 * @param method 
	 * @return 
	 */
	public void SetButtonCB_OnHold(ButtonCB method)
	{
		buttonCB_OnHold = method;
	}


	/** 
	 * ユニットのレベルラベルのセット
	 * @param lv レベル文字列 
	 * @return 
	 */
	public void SetLabelUnitLevel(string lv)
	{
		if ((unitLevelLabel_ != null) && (unitLevelLabel_2_ != null))
		{
			// Turning off isDrawLabelPower_ stops Update from alternating, and both labels get the
			// same text, so whichever one is enabled shows it.
			isDrawLabelPower_ = false;
			// Levels at or above the max from GetUnitMaxLv show as Lv.MAX. For example, with max
			// 99, "50" gives Lv.50 and "99" gives Lv.MAX. lv must parse as an int or int.Parse
			// throws, and since the max is looked up by unitId_, SetUnitIcon should run first.
			int max = GetServer_UserUnitMng.GetUnitMaxLv(unitId_);
            if (int.Parse(lv) < max)
            {
                unitLevelLabel_.text = "Lv." + lv;
                unitLevelLabel_2_.text = unitLevelLabel_.text;
            }
            else
            {
                unitLevelLabel_.text = "Lv.MAX";
                unitLevelLabel_2_.text = unitLevelLabel_.text;
            }
		}
	}

	/** 
	 * ユニットのマスターIDのセット
	 * @param なし 
	 * @return 
	 */
	public void SetLabelUnitMasterId()
	{
		isDrawLabelPower_ = false;
		unitLevelLabel_.text = TextMessage.Instance.getMessage(3155);
		// The master id fills control code 1 of the message.
		unitLevelLabel_.text = TextMessage.Instance.castCtrlCode(unitLevelLabel_.text,1,unitId_.ToString());
		unitLevelLabel_2_.text = unitLevelLabel_.text;
	}

	/** 
	 * ユニットの種族ラベルのセット
	 * @param なし 
	 * @return 
	 */
	public void SetLabelUnitRace()
	{
		isDrawLabelPower_ = false;
		unitLevelLabel_.text = MasterData.getUnitData(unitId_).RaceString();
		unitLevelLabel_2_.text = unitLevelLabel_.text;
	}

	/** 
	 * ユニットの攻撃力ラベルのセット
	 * @param なし 
	 * @return 
	 */
	public void SetLabelUnitAttack()
	{
		string str = TextMessage.Instance.getMessage(3103);
		// userUnitData_ is used without a null check, so SetUserUnitData must be called before
		// this.
		Param_m_unit unitData = MasterData.getUnitData(userUnitData_.m_unit_id);

		// The front label shows base_attack plus gauge_lvup, and the back label shows gauge_bonus
		// in parentheses. For example, base_attack 1000 with gauge_lvup 50 gives 1050 in front,
		// and gauge_bonus 20 gives (20) behind.
		unitLevelLabel_.text = TextMessage.Instance.castCtrlCode(str,1,(unitData.base_attack + userUnitData_.gauge_lvup).ToString());
		unitLevelLabel_2_.text = TextMessage.Instance.castCtrlCode(str,1,("(" + userUnitData_.gauge_bonus.ToString() + ")") );
		// The back label's alpha is forced to 1 and every tweener on both labels is stopped, so
		// which label shows is left to Update's alternation.
		unitLevelLabel_2_.color = new Color(unitLevelLabel_2_.color.r, unitLevelLabel_2_.color.g, unitLevelLabel_2_.color.b, 1.0f);
		

		for (int i = 0 ; i < tweenUnitLabelBack_.Length ; i++ )
		{
			tweenUnitLabelBack_[i].enabled = false;
		}
		for (int i = 0 ; i < tweenUnitLabelFront_.Length ; i++ )
		{
			tweenUnitLabelFront_[i].enabled = false;
		}

		// This flag is set last so Update begins alternating the two labels.
		isDrawLabelPower_ = true;
	}

	/** 
	 * ユニットの重さラベルのセット
	 * @param  
	 * @return 
	 */
	public void SetLabelUnitWeight()
	{
		if ((unitLevelLabel_ != null) && (unitLevelLabel_2_ != null))
		{
			isDrawLabelPower_ = false;
			Param_m_unit unitData = MasterData.getUnitData(unitId_);
			unitLevelLabel_.text = TextMessage.Instance.getMessage(3104);
			// The weight fills control code 1 of the message, and both labels get the same text.
			unitLevelLabel_.text = TextMessage.Instance.castCtrlCode(unitLevelLabel_.text,1,unitData.weight.ToString());
			unitLevelLabel_2_.text = unitLevelLabel_.text;
		}
	}

	/** 
	 * ステ画面のユニットのレベル表示ステータスラベルのオンオフのセット
	 * @param flg オンオフ
	 * @return 
	 */
	public void SetLabelUnitActivate(bool flg)
	{
		if ((unitLevelLabel_ != null) && (unitLevelLabel_2_ != null))
		{
			unitLevelLabel_.gameObject.SetActive(flg);
			unitLevelLabel_2_.gameObject.SetActive(flg);
		}
	}

	/** 
	 * オブジェクト名のセット
	 * @param name 名前
	 * @return 
	 */
	public void SetObjectName(string name)
	{
		gameObject.name = name;
	}

	/** 
	 * ユニットのアイコンの設定
	 * @param unit_m_id m_unitのid
	 * @param enableSlayerIconDraw スレイヤーアイコン表示オンオフ
	 * @return 
	 */
	public void SetUnitIcon(int unit_m_id, bool enableSlayerIconDraw = true)
	{
		unitId_ = unit_m_id;
		// The object name is unit_m plus the id padded to five digits, so id 42 gives unit_m00042;
		// RemoveCatchPointObject searches for a child named in the same form.
		gameObject.name = "unit_m" + unit_m_id.ToString("00000");

		unitAtlasManager_.SettingUnitSprite(unitId_,unitSprite_);

		unitSprite_.MakePixelPerfect();
		
		// SetRarity uses userUnitData_ when it is present. Because SetUserUnitData also calls
		// SetRarity, either call order ends with the rarity of the current unit id.
		SetRarity();

		DrawRaritySet(true);
		_m_slayer_list = MasterData.getUnitSlayerData(unit_m_id);

		// The slayer icon shows only when the unit has slayer entries. Any previous sprite changer
		// is destroyed so one built for an earlier unit does not stay attached.
		_slayer_icon_obj.SetActive(_m_slayer_list.Count > 0);
		NGUISpriteSyncChanger changer = _slayer_icon_obj.transform.GetComponent<NGUISpriteSyncChanger>();
		if (changer != null)
			Destroy(changer);
		if (_m_slayer_list.Count > 0)
		{
			// The changer is created with the first slayer's sprite name and 0.2, and each further
			// slayer's name is added after it, so three entries register three names.
			changer = _slayer_icon_obj.AddComponent<NGUISpriteSyncChanger>();
			changer.initialize(GetServer_UserUnitMng.getSlayerIconName(_m_slayer_list[0].slayer_type, true), 0.2f);
			for (int i = 1; i < _m_slayer_list.Count; ++i)
				changer.addSpriteName(GetServer_UserUnitMng.getSlayerIconName(_m_slayer_list[i].slayer_type, true));
		}

		// A catch-point model left from a previous unit is hidden here, not destroyed;
		// LoadCatchPoint replaces it.
		if(objBattleUnitRoot_ != null)
		{
			objBattleUnitRoot_.SetActive(false);
		}
		//アトリビュートアイコンの設定
		SetElementIcon(unitId_);
	}
	
	/** 
	 * 1フレーム待ってアイコンの画像スプライトをピクセルパーフェクトにする
	 * @param なし 
	 * @return 
	 */
	private IEnumerator IconSpriteSnapOneFrameWait()
	{
		// Waits one frame before snapping the sprite to pixel size, so the snap uses the sprite as
		// it stands after that frame.
		yield return null;
		unitSprite_.MakePixelPerfect();
		yield break;
	}


	/** 
	 * スレイヤーアイコンオブジェクトのオフ
	 * @param なし 
	 * @return 
	 */
	public void DisableSlayerIcon()
	{
		if (_slayer_icon_obj != null)
		{
			_slayer_icon_obj.SetActive(false);
		}
	}

	/** 
	 * アイコンの画像スプライトの色のセット
	 * @param color 
	 * @return 
	 */
	public virtual void SetIconSpriteColor(Color color)
	{
		unitSprite_.color = color;
	}

	/** 
	 * レアリティのセット
	 * @param なし 
	 * @return 
	 */
	private void SetRarity()
	{
		Param_m_unit unitData = MasterData.getUnitData(unitId_);
		// Without user data, the reason type passed is 0.
		if (userUnitData_ != null)
		{
			partsRarity_.setRarity(unitData.rarity,userUnitData_.create_reason_type);
		}
		else
		{
			partsRarity_.setRarity(unitData.rarity,0);
		}
	}

	/** 
	 * レアリティのセット
	 * @param reasonType 
	 * @return 
	 */
	public void SetRarity(int reasonType)
	{
		Param_m_unit unitData = MasterData.getUnitData(unitId_);
		partsRarity_.setRarity(unitData.rarity,reasonType);
	}

	/** 
	 * レアリティSetの表示のセット
	 * @param flg 
	 * @return
	 */
	public void DrawRaritySet(bool flg)
	{
		// objRaritySetRoot_ exists only after Initialize, so calling this earlier throws.
		objRaritySetRoot_.SetActive(flg);
	}

	/** 
	 * ユーザユニットデータのセット
	 * @param unit 
	 * @return
	 */
	public void SetUserUnitData(Param.UserUnit unit)
	{
		userUnitData_ = unit;
		SetRarity();
	}

	/** 
	 * ユーザユニットデータの取得
	 * @param なし 
	 * @return ユーザユニットデータ
	 */
	public Param.UserUnit GetUserUnitdata()
	{
		return userUnitData_;
	}

	/** 
	 * カプセルやユニットオブジェクトを取り除く
	 * @param なし 
	 * @return 
	 */
	public void RemoveCatchPointObject()
	{
		if (objBattleUnitRoot_ != null)
		{
			// A tracked catch-point model is destroyed; otherwise a child under Monster_Root named
			// in the unit_m five-digit form is removed if one exists.
			DestroyImmediate(objBattleUnitRoot_);
		}
		else
		{
			Transform objTransform = objHangRoot_.transform.FindChild("Monster_Root/unit_m" + unitId_.ToString("00000"));
			if(objTransform != null)
			{
				DestroyImmediate(objTransform.gameObject);
			}
		}
	}

	/** 
	 * 属性Iconのセット
	 * @param unit_m_id 
	 * @return
	 */
	public void SetElementIcon(int unit_m_id)
	{
		Param_m_unit unitData = MasterData.getUnitData(unit_m_id);
		// An unknown unit id leaves the background untouched, and an attribute outside the five
		// listed elements matches no case and also changes nothing.
		if(unitData == null)
		{
			return;
		}
		switch ((CommonDefine.Element)unitData.attribute)
		{
		case CommonDefine.Element.Element_Fire:SetBGActive_Fire(true);
			break;
		case CommonDefine.Element.Element_Water:SetBGActive_Water(true);
			break;
		case CommonDefine.Element.Element_Wood:SetBGActive_Wood(true);
			break;
		case CommonDefine.Element.Element_Light:SetBGActive_Light(true);
			break;
		case CommonDefine.Element.Element_Darkness:SetBGActive_Dark(true);
			break;
		}
	}

	/** 
	 * ユニットのユニークデータIDのセット
	 * @param id 
	 * @return 
	 */
	public void SetUnitUniqueID(int id)
	{
		u_unitId_ = id;
	}

	/** 
	 * ユニットのユニークデータIDの取得
	 * @param なし 
	 * @return ユニットのユニークデータID
	 */
	public int GetUnitUniqueID()
	{
		return u_unitId_;
	}

	/** 
	 * ユニットマスターIDの取得
	 * @param なし 
	 * @return ユニットマスターID
	 */
	public int GetUnitId()
	{
		return unitId_;
	}

	/** 
	 * ロックアイコンの表示のセット
	 * @param flg 
	 * @return 
	 */
	public void SetIcon_Lock(bool flg)
	{
		objState_Lock_.SetActive(flg);
		// bLock_ is kept so SetDrawIcon can restore the lock mark after the icon has been hidden.
		bLock_ = flg;
	}

	/** 
	 * カプセルポイントの表示のセット
	 * @param flg 
	 * @return
	 */
	public void SetDrawCatchPoint(bool flg)
	{
		if (objBattleUnitRoot_ != null)
		{
			objBattleUnitRoot_.SetActive(flg);
		}
	}

	/** 
	 * カプセルポイントの読み込み
	 * @param なし 
	 * @return
	 */
	public IEnumerator LoadCatchPoint()
	{
		// An id below 1 means no unit is set, so nothing is loaded or destroyed.
		if (unitId_ < 1)
		{
			yield break;
		}
		//リソースの読み込み
		if (objBattleUnitRoot_ != null)
		{
			// Any previous model is destroyed first, so when the coroutine ends objBattleUnitRoot_
			// is either the new model or null.
			UnityEngine.Object.DestroyImmediate(objBattleUnitRoot_);
		}
		objBattleUnitRoot_ = null;

		Param_m_unit mUnit = MasterData.getUnitData(unitId_);
		
		// Only units of size 2 or more get a model; smaller units end with objBattleUnitRoot_
		// null.
		if (mUnit.size >= 2)
		{
			GameObject objCatchPointResource = null;
			// The loader reports through the callback, and the resource is checked after the
			// yield; a null result leaves no model.
			yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Monster_mini/unit_m" + unitId_.ToString("00000"),
			                                              (obj)=>{
				objCatchPointResource = obj;
			});
			
			if (objCatchPointResource != null)
			{
				//プレハブを生成してポジション等々の調整
				GameObject obj = (GameObject)MonoBehaviour.Instantiate(objCatchPointResource);
				objBattleUnitRoot_ = obj;
				// The (Clone) suffix is stripped from the instance name.
				objBattleUnitRoot_.name = objBattleUnitRoot_.name.Replace("(Clone)",string.Empty);
				
				Utility.setParent(objBattleUnitRoot_,objHangRoot_.transform.FindChild("Monster_Root") ,true);
				// The model is scaled by 100 on x and y, has gravity turned off and has every
				// collider disabled, so it neither falls nor collides while shown under the icon.
				objBattleUnitRoot_.transform.localScale = new Vector3(100,100,1);
				objBattleUnitRoot_.rigidbody2D.gravityScale = 0;
				
				Collider2D[] coll2Ds = objBattleUnitRoot_.GetComponents<Collider2D>();
				for (int i = 0; i < coll2Ds.Length; ++i)
				{
					coll2Ds[i].enabled = false;
				}
				
				objCatchPointEffect_ = null;
				// One effect is created per direct child of the model. Each child must carry a
				// CircleCollider2D, because its radius is read without a null check. The effect's
				// scale is the radius times 0.1, so radius 5 gives 0.5.
				objCatchPointEffect_ = new GameObject[objBattleUnitRoot_.transform.childCount];
				// カプセルポイント表示っぽいエフェクト生成
				for (int i = 0; i < objBattleUnitRoot_.transform.childCount; ++i)
				{
					GameObject effObj  = (GameObject)MonoBehaviour.Instantiate(objCatchPointEffResource_);
					
					objCatchPointEffect_[i] = effObj;
					Utility.setParent(objCatchPointEffect_[i],objBattleUnitRoot_.transform.GetChild(i),false);
					CircleCollider2D coll2D = objBattleUnitRoot_.transform.GetChild(i).GetComponent<CircleCollider2D>();
					objCatchPointEffect_[i].transform.localScale = new Vector3(coll2D.radius*_SLAYER_FADE_TIME,coll2D.radius*_SLAYER_FADE_TIME,1);
				}
			}
		}
		yield break;
	}

	/** 
	 * アイコンイメージの取得
	 * @param なし 
	 * @return アイコンイメージのゲームオブジェクト
	 */
	public GameObject GetUnitIconTextureGameObject()
	{
		return unitSprite_.gameObject;
	}

	/** 
	 * 裏面のオンオフ設定
	 * @param flg オンオフ
	 * @return
	 */
	public override void SetDrawBack(bool flg)
	{
		base.SetDrawBack(flg);
		DrawRaritySet(false);
	}

	/** 
	 * アイコンのステートのセット
	 * @param state ステート
	 * @param flg オンオフ
	 * @return 
	 */
	public void SetStateIcon(eIconUnit_State state ,bool flg = true)
	{
		// The state is cleared, the requested mark is toggled, and then eIconState_ is recomputed
		// from the lit marks, checking New first, then Target, then Using.
		eIconState_ = eIconUnit_State.State_None;
		switch (state)
		{
		// New is lit only when neither Target nor Using is on; otherwise the request is ignored.
		case eIconUnit_State.State_New:
			//新規や配置中が点灯した場合ターゲットほか２つを消灯
			if (!objState_Target_.activeSelf && !objState_Using_.activeSelf)
			{
				objState_New_.SetActive(flg);
				if (flg)
				{
					objState_Target_.SetActive(false);
					objState_Using_.SetActive(false);
				}
			}
			break;
		case eIconUnit_State.State_Target:
			// Target always applies and, when lit, clears New and Using.
			objState_Target_.SetActive(flg);
			if (flg)
			{
				objState_New_.SetActive(false);
				objState_Using_.SetActive(false);
			}
			break;
		// Using is refused while Target is lit. For example, with Target on,
		// SetStateIcon(State_Using) changes nothing and the state stays Target.
		case eIconUnit_State.State_Using:
			//ターゲット中が点灯した場合新規，配置中を消灯
			if (!objState_Target_.activeSelf)
			{
				objState_Using_.SetActive(flg);
				if (flg)
				{
					objState_New_.SetActive(false);
					objState_Target_.SetActive(false);
				}
			}
			break;
		default:
			break;
		}
		
		if (IsStateNew())
		{
			eIconState_ = eIconUnit_State.State_New;
		}
		else if (IsStateTarget())
		{
			eIconState_ = eIconUnit_State.State_Target;
		}
		else if (IsStateUsing())
		{
			eIconState_ = eIconUnit_State.State_Using;
		}
	}

	/** 
	 * ステートが新規のものでるかブールで返す
	 * @param なし 
	 * @return ステートが新規かどうか
	 */
	public bool IsStateNew()
	{
		return objState_New_.activeSelf;
	}

	/** 
	 * ステートがターゲット中のものでるかブールで返す
	 * @param なし 
	 * @return ステートがターゲット中かどうか
	 */
	public bool IsStateTarget()
	{
		return objState_Target_.activeSelf;
	}

	/** 
	 * ステートが使用中のものでるかブールで返す
	 * @param なし 
	 * @return ステートが使用中かどうか
	 */
	public bool IsStateUsing()
	{
		return objState_Using_.activeSelf;
	}

	/** 
	 * アイコン状態の取得
	 * @param なし 
	 * @return アイコン状態
	 */
	public eIconUnit_State GetIconState()
	{
		return eIconState_;
	}



	/** 
	 * 選択順番のオブジェクトのオンオフのセット
	 * @param flg オンオフ
	 * @return 
	 */
	public void SetSelectNumActivate(bool flg)
	{
		objSelectNum_.SetActive(flg);
	}

	/** 
	 * 選択順番のオブジェクトの番号のセット
	 * @param num 選択順番
	 * @return 
	 */
	public void SetSelectNumNumber(int num)
	{
		labelSelectNum_.text = num.ToString();
	}

	/** 
	 * ユニットのアタックラベルのTween時間の取得
	 * @param なし 
	 * @return ユニットのアタックラベルのTween時間
	 */
	public float GetLabelAttackTweenDelayTimeLength()
	{
		// Reads the delay of the first front tweener; this throws if the level label has no
		// tweeners.
		return tweenUnitLabelFront_[0].delay;
	}

	/** 
	 * 火属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive_Fire(bool flg)
	{
		// Each SetBGActive variant sets only its own background to flg and turns the other five
		// off, so at most one background is lit.
		objBG_Fire_.SetActive(flg);
		objBG_Wood_.SetActive(false);	
		objBG_Water_.SetActive(false);
		objBG_Light_.SetActive(false);
		objBG_Dark_.SetActive(false);
		objBG_.SetActive(false);	
	}
	/** 
	 * 木属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive_Wood(bool flg)
	{
		objBG_Fire_.SetActive(false);
		objBG_Wood_.SetActive(flg);
		objBG_Water_.SetActive(false);
		objBG_Light_.SetActive(false);
		objBG_Dark_.SetActive(false);
		objBG_.SetActive(false);
	}
	/** 
	 * 水属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive_Water(bool flg)
	{
		objBG_Fire_.SetActive(false);
		objBG_Wood_.SetActive(false);
		objBG_Water_.SetActive(flg);
		objBG_Light_.SetActive(false);
		objBG_Dark_.SetActive(false);
		objBG_.SetActive(false);
	}
	/** 
	 * 光属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive_Light(bool flg)
	{
		objBG_Fire_.SetActive(false);
		objBG_Wood_.SetActive(false);
		objBG_Water_.SetActive(false);
		objBG_Light_.SetActive(flg);
		objBG_Dark_.SetActive(false);
		objBG_.SetActive(false);
	}
	/** 
	 * 闇属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive_Dark(bool flg)
	{
		objBG_Fire_.SetActive(false);
		objBG_Wood_.SetActive(false);
		objBG_Water_.SetActive(false);
		objBG_Light_.SetActive(false);
		objBG_Dark_.SetActive(flg);
		objBG_.SetActive(false);
	}
	/** 
	 * 通常属性背景の表示のセット
	 * @param flg
	 * @return 
	 */
	public void SetBGActive(bool flg)
	{
		objBG_Fire_.SetActive(false);
		objBG_Wood_.SetActive(false);
		objBG_Water_.SetActive(false);
		objBG_Light_.SetActive(false);
		objBG_Dark_.SetActive(false);
		objBG_.SetActive(flg);
	}

	/** 
	 * アイコンの表示のセット
	 * @param flg
	 * @return 
	 */
	public override void SetDrawIcon(bool flg)
	{
		base.SetDrawIcon(flg);
		if (flg)
		{
			// Marks are restored from eIconState_ and bLock_, which survive hiding because hiding
			// changes only the objects and not these fields.
			switch (eIconState_)
			{
			case eIconUnit_State.State_New:objState_New_.SetActive(true);
				break;
			case eIconUnit_State.State_Target:objState_Target_.SetActive(true);
				break;
			case eIconUnit_State.State_Using:objState_Using_.SetActive(true);
				break;
			}
			objState_Lock_.SetActive(bLock_);
		}
		else
		{
			objState_New_.SetActive(false);
			objState_Target_.SetActive(false);
			objState_Using_.SetActive(false);
			objState_Lock_.SetActive(false);
		}
	}
	/** 
	 * ボックスコライダーの有効無効のセット
	 * @param bl 有効無効
	 * @return 
	 */
	public void SetBoxCollider(bool bl)
	{
		// boxCollider_ is null before Initialize, and the call then does nothing.
		if(boxCollider_ == null)
		{
			return;
		}
		boxCollider_.enabled = bl;
	}

	// ユニットのノード
	private GameObject			objUnitRoot_;
	private GameObject			objLevel_Root_;
	private GameObject			objBG_Fire_;
	private GameObject			objBG_Wood_;
	private GameObject			objBG_Water_;
	private GameObject			objBG_Light_;
	private GameObject			objBG_Dark_;
	private GameObject			objBG_;
	private GameObject			objState_New_;
	private GameObject			objState_Target_;
	private GameObject			objState_Using_;
	private GameObject			objState_Lock_;
	/// <summary>
	/// Slayer entries of the current unit, filled by SetUnitIcon.
	/// </summary>
	private List<Param_m_unit_slayer>	_m_slayer_list = null;
	protected GameObject		_slayer_icon_obj = null;

	// 戦闘用ModelRoot
	private GameObject			objBattleUnitRoot_;
	/// <summary>
	/// Effect prefab shared by all instances, loaded once in Initialize and instantiated per model
	/// child in LoadCatchPoint.
	/// </summary>
	private static GameObject	objCatchPointEffResource_;
	private GameObject[]		objCatchPointEffect_;
	
	private GameObject			objSelectNum_;
	private UILabel				labelSelectNum_;

	private UISprite			unitSprite_;
	// レアアリティ
	private GameObject				objRaritySetRoot_;
	protected MenuParts_Rarity		partsRarity_;

	private UITweener[] tweenUnitLabelFront_;
	private UITweener[] tweenUnitLabelBack_;

	/// <summary>
	/// Last computed mark state; SetDrawIcon uses it to restore the marks.
	/// </summary>
	private eIconUnit_State				eIconState_;
	private Param.UserUnit				userUnitData_;
	private HingeJoint2D				swingJoint_;
	protected UILabel					unitLevelLabel_;
	protected UILabel					unitLevelLabel_2_;

	public bool isSortOrderClear_ = false;
	/// <summary>
	/// True only after SetLabelUnitAttack; it turns on the label alternation in Update.
	/// </summary>
	protected bool isDrawLabelPower_ = false;
	private bool bLock_ = false;
	private BoxCollider boxCollider_ = null;
	private UnitAtlasManager			unitAtlasManager_;
}
