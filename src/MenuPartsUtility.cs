/*
 * Static helpers for menu screens: they fill layered NGUI progress bars with a unit's attack,
 * build attack text through TextMessage control codes, and pick element and incentive icon
 * sprites. They also turn a minute count into a unit type and amount, fill step-up gacha text, and
 * look up allowed input code lengths. WaitGetIncentiveAnimationRoutine plays a reward effect and
 * then shows capped currency totals on the top status bar. The three gauge methods work out maxPow
 * the same way, size the frame bar from it, and scale every layer by the frame. The only shared
 * state is getParticle_ and nguiScale_, which are set on the first successful run of the incentive
 * routine and reused after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CommonDefine;

public class MenuPartsUtility
{
	/// <summary>
	/// Lowest value the frame bar may take, so low-attack units still show a visible gauge. For
	/// example, a ratio of 0.1 is raised to 0.3.
	/// </summary>
	private const float GAUGE_MIN_SCALE = 0.3f;

	/// <summary>
	/// Local scale of the UI Root. It is captured once, together with getParticle_, and used to
	/// divide world positions into UI Root units.
	/// </summary>
	private static Vector3 nguiScale_;

	/// <summary>
	/// Rows are indexed by the integer value of eValidInputCodeTypeDigitIdx, so their order must
	/// follow the enum's member order. The first row holds two values and the others hold one.
	/// </summary>
	public static int[][] inviteNum = new int[][]{
		new int[]{16, 14}, 
		new int[]{16},
		new int[]{4},
		new int[]{12}
	};

	/// <summary>
	/// The position is scaled by 1.35 and offset, then the object tweens to scale 2 and to the
	/// negated local position over 0.75s. For example, (100,50) with offset (0,10) becomes
	/// (135,77.5), and the object moves to (-135,-77.5). The coroutine waits only 0.35s, so it
	/// returns while both tweens are still running.
	/// </summary>
	public static IEnumerator EnterAreaScaling(Vector3 targetPos, Vector3 targetOffset, GameObject moveObj)
	{
		targetPos *= 1.35f;
		targetPos += targetOffset;
		Debug.Log(targetPos);
		iTween.ScaleTo(moveObj, iTween.Hash("x", 2.0f, "y", 2.0f, "time", 0.75f, "easetype", iTween.EaseType.easeInSine));
		iTween.MoveTo(moveObj, iTween.Hash("x", -targetPos.x, "y", -targetPos.y, "time", 0.75f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
		yield return new WaitForSeconds(0.35f);
	}

	public static void SetUnitAttackGauge(Transform rootTrans, Param.UserUnit unit)
	{
		// All six children must exist under rootTrans with these exact names, or the GetComponent
		// call fails on a null Transform.
		UIProgressBar Power_Frame_ = rootTrans.FindChild("Gauge_Frame").GetComponent<UIProgressBar>();
		UIProgressBar Power_Red_ = rootTrans.FindChild("Gauge_Red").GetComponent<UIProgressBar>();
		UIProgressBar Power_Orange_ = rootTrans.FindChild("Gauge_Orange").GetComponent<UIProgressBar>();
		UIProgressBar Power_White_ = rootTrans.FindChild("Gauge_White").GetComponent<UIProgressBar>();
		UIProgressBar Power_Gray_ = rootTrans.FindChild("Gauge_Gray").GetComponent<UIProgressBar>();
		UIProgressBar Power_BG_ = rootTrans.FindChild("Gauge_BG").GetComponent<UIProgressBar>();

		// マスターデータからユニットの情報を取得
		Param_m_unit master = MasterData.getUnitData(unit.m_unit_id);

		int add_attack = GetServer_UserUnitMng.GetUnitAddAttack(unit.m_unit_id);	// 追加攻撃力
		int add_attack_max = GetServer_UserUnitMng.GetUnitMaxAddAttack(unit.m_unit_id);		// 追加攻撃力

		int maxPow;
		int unitMaxLv = GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id);		// 最大レベル

		// A unit whose max level is 1 uses only its base attack. Otherwise the total also includes
		// level-up attack and both add-attack values.
		if (unitMaxLv > 1) {
			maxPow = master.lvup_attack + master.base_attack + add_attack_max + add_attack;
		} else {
			maxPow = master.base_attack;
		}

		// The frame length is maxPow relative to the configured maximum power, floored at
		// GAUGE_MIN_SCALE. For example, maxPow 1500 with a maximum of 3000 gives 0.5.
		Power_Frame_.value = (float)maxPow / (float)SettingData.UNIT_ATTACK_GAUGE_SCALE_MAX_POWER;
		if (Power_Frame_.value < GAUGE_MIN_SCALE) {
			Power_Frame_.value = GAUGE_MIN_SCALE;
		}

		// Orange stacks on top of red, and gray stacks on top of white, so each of those bars is
		// drawn as the sum of its own value and the layer under it.
		int ValRed    = master.base_attack + unit.gauge_lvup;
		int ValOrange = unit.gauge_bonus;
		int ValWhite  = master.base_attack + master.lvup_attack;
		int ValGray   = add_attack + unit.gauge_over;

		// Each layer is first a fraction of maxPow and is then multiplied by the frame value, so
		// all layers fit inside the frame. For example, base 500, lvup 500, add 200 and add max
		// 300 give maxPow 1500. White is then 1000/1500 = 0.667, times a 0.5 frame = 0.333.
		Power_Red_.value    = (float)ValRed / (float)maxPow;
		Power_Orange_.value = (float)( ValRed + ValOrange ) / (float)maxPow;
		Power_White_.value  = (float)ValWhite / (float)maxPow;
		Power_Gray_.value   = (float)( ValWhite + ValGray ) / (float)maxPow;
		Power_BG_.value     = (float)( ValWhite + add_attack_max ) / (float)maxPow;

		Power_Red_.value    *= Power_Frame_.value;
		Power_Orange_.value *= Power_Frame_.value;
		Power_White_.value  *= Power_Frame_.value;
		Power_Gray_.value   *= Power_Frame_.value;
		Power_BG_.value     = Power_Frame_.value;

		// This pulls a value in by 7.858% of its remaining gap to 1. For example, 0.5 becomes 0.5
		// - 0.5*0.07858 = 0.4607, while 1.0 stays unchanged. The frame must be adjusted last,
		// because the BG value is taken from it first.
		Power_BG_.value     = Power_BG_.value - ( 1.0f - Power_BG_.value ) * 0.07858f;
		Power_Frame_.value  = Power_Frame_.value - ( 1.0f - Power_Frame_.value ) * 0.07858f;
	}

	/// <summary>
	/// This overload takes the bars directly. Any bar except Power_Frame_ may be null and is then
	/// skipped, but Power_Frame_ is always written and must be set.
	/// </summary>
	public static void SetUnitAttackGauge(Param.UserUnit unit,
	                                      UIProgressBar Power_Frame_,
	                                      UIProgressBar Power_Red_,
	                                      UIProgressBar Power_Orange_,
	                                      UIProgressBar Power_White_,
	                                      UIProgressBar Power_Gray_,
	                                      UIProgressBar Power_BG_)
	{
		// マスターデータからユニットの情報を取得
		Param_m_unit master = MasterData.getUnitData(unit.m_unit_id);

		int add_attack = GetServer_UserUnitMng.GetUnitAddAttack(unit.m_unit_id);	// 追加攻撃力
		int add_attack_max = GetServer_UserUnitMng.GetUnitMaxAddAttack(unit.m_unit_id);		// 追加攻撃力

		int maxPow;
		int unitMaxLv = GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id);		// 最大レベル

		if (unitMaxLv > 1) {
			maxPow = master.lvup_attack + master.base_attack + add_attack_max + add_attack;
		} else {
			maxPow = master.base_attack;
		}

		Power_Frame_.value = (float)maxPow / (float)SettingData.UNIT_ATTACK_GAUGE_SCALE_MAX_POWER;
		if (Power_Frame_.value < GAUGE_MIN_SCALE) {
			Power_Frame_.value = GAUGE_MIN_SCALE;
		}

		int ValRed    = master.base_attack + unit.gauge_lvup;
		int ValOrange = unit.gauge_bonus;
		int ValWhite  = master.base_attack + master.lvup_attack;
		int ValGray   = add_attack + unit.gauge_over;

		if (Power_Red_ != null)    Power_Red_.value    = (float)ValRed / (float)maxPow;
		if (Power_Orange_ != null) Power_Orange_.value = (float)( ValRed + ValOrange ) / (float)maxPow;
		if (Power_White_ != null)  Power_White_.value  = (float)ValWhite / (float)maxPow;
		if (Power_Gray_ != null)   Power_Gray_.value   = (float)( ValWhite + ValGray ) / (float)maxPow;
		if (Power_BG_ != null)     Power_BG_.value     = (float)( ValWhite + add_attack_max ) / (float)maxPow;

		if (Power_Red_ != null)    Power_Red_.value    *= Power_Frame_.value;
		if (Power_Orange_ != null) Power_Orange_.value *= Power_Frame_.value;
		if (Power_White_ != null)  Power_White_.value  *= Power_Frame_.value;
		if (Power_Gray_ != null)   Power_Gray_.value   *= Power_Frame_.value;
		if (Power_BG_ != null){
			Power_BG_.value     = Power_Frame_.value;
			Power_BG_.value     = Power_BG_.value - ( 1.0f - Power_BG_.value ) * 0.078571f;
		}
		// This uses the factor 0.078571 on the frame. For example, a 0.3 frame becomes 0.3 -
		// 0.7*0.078571 = 0.245.
		Power_Frame_.value  = Power_Frame_.value - ( 1.0f - Power_Frame_.value ) * 0.078571f;
	}

	public static void SetUnitElementIcon(int unit_m_id, UISprite sprite)
	{
		// The method returns without change when the unit is unknown or the sprite is null.
		// Unlisted attributes also leave the sprite as it was.
		Param_m_unit unit_master = MasterData.getUnitData(unit_m_id);
		if(unit_master == null || sprite == null)
			return;

		switch((Element)unit_master.attribute)
		{
		// MakePixelPerfect resizes the widget to the new sprite's native size, so the icon's
		// layout size follows the atlas.
		case Element.Element_Fire:	sprite.spriteName = "icon_element_l_fire"; sprite.MakePixelPerfect(); break;
		case Element.Element_Water:	sprite.spriteName = "icon_element_l_water"; sprite.MakePixelPerfect(); break;
		case Element.Element_Wood:	sprite.spriteName = "icon_element_l_wood"; sprite.MakePixelPerfect(); break;
		case Element.Element_Light:	sprite.spriteName = "icon_element_l_light"; sprite.MakePixelPerfect(); break;
		case Element.Element_Darkness:	sprite.spriteName = "icon_element_l_dark"; sprite.MakePixelPerfect(); break;
		default: break;
		}
	}

	public static string GetUnitAttackText(Param.UserUnit unit, string cast_src_text)
	{
		// Control code 1 in the source text is replaced with the unit's current attack. A null
		// unit or empty text gives an empty string.
		if(unit == null || string.IsNullOrEmpty(cast_src_text))
			return string.Empty;

		return TextMessage.Instance.castCtrlCode( cast_src_text,1,
			GetServer_UserUnitMng.GetUnitAttack_Ver1_5_0(unit).ToString() );
	}
	
	public static string GetUnitSlayerText(Param_m_unit_slayer mUnitSlayer, Param.UserUnit unit, string cast_src_text, string colorCode = "")
	{
		if( mUnitSlayer == null || unit == null || string.IsNullOrEmpty(cast_src_text) )
			return string.Empty;
		
		string colorCodeText = TextMessage.Instance.castColorCode( colorCode );
		
		// The slayer value uses integer math, with attack times rate divided by 100. For example,
		// 1234*150/100 = 1851. The NGUI "[-]" closing tag is added only when a colour prefix was
		// produced.
		return colorCodeText + TextMessage.Instance.castCtrlCode( cast_src_text,1,
		     (GetServer_UserUnitMng.GetUnitAttack_Ver1_5_0(unit) * mUnitSlayer.slayer_rate / 100).ToString() ) + (string.IsNullOrEmpty(colorCodeText) ? string.Empty : "[-]");
	}

	public static string GetUnitAttackMaxText(Param.UserUnit unit, string cast_src_text)
	{
		if(unit == null || string.IsNullOrEmpty(cast_src_text))
			return string.Empty;

		Param_m_unit master = MasterData.getUnitData(unit.m_unit_id);
		if(master == null)
			return string.Empty;

		int maxPow;
		int unitMaxLv = GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id);		// 最大レベル

		// This maximum counts the current add attack plus gauge_over rather than the add-attack
		// maximum, so it can differ from maxPow in the gauge methods.
		if (unitMaxLv > 1) {
			maxPow = master.base_attack + master.lvup_attack + GetServer_UserUnitMng.GetUnitAddAttack(unit.m_unit_id) + unit.gauge_over;
		} else {
			maxPow = master.base_attack;
		}

		return TextMessage.Instance.castCtrlCode( cast_src_text,1,
			maxPow.ToString() );
	}

	// ver1.5.0
	public static void SetUnitAttackGauge_Ver1_5_0(Transform rootTrans, Param.UserUnit unit)
	{
		// This variant has four layers and no gray bar. Here orange stacks on white and holds add
		// attack plus gauge_over, while red is still drawn from base attack alone.
		UIProgressBar Power_Frame_ = rootTrans.FindChild("Gauge_Frame").GetComponent<UIProgressBar>();
		UIProgressBar Power_Red_ = rootTrans.FindChild("Gauge_Red").GetComponent<UIProgressBar>();
		UIProgressBar Power_Orange_ = rootTrans.FindChild("Gauge_Orange").GetComponent<UIProgressBar>();
		UIProgressBar Power_White_ = rootTrans.FindChild("Gauge_White").GetComponent<UIProgressBar>();
		UIProgressBar Power_BG_ = rootTrans.FindChild("Gauge_BG").GetComponent<UIProgressBar>();

		// マスターデータからユニットの情報を取得
		Param_m_unit master = MasterData.getUnitData(unit.m_unit_id);

		int add_attack = GetServer_UserUnitMng.GetUnitAddAttack(unit.m_unit_id);	// 追加攻撃力
		int add_attack_max = GetServer_UserUnitMng.GetUnitMaxAddAttack(unit.m_unit_id);		// 追加攻撃力

		int maxPow;
		int unitMaxLv = GetServer_UserUnitMng.GetUnitMaxLv(unit.m_unit_id);		// 最大レベル

		if (unitMaxLv > 1) {
			maxPow = master.lvup_attack + master.base_attack + add_attack_max + add_attack;
		} else {
			maxPow = master.base_attack;
		}

		Power_Frame_.value = (float)maxPow / (float)SettingData.UNIT_ATTACK_GAUGE_SCALE_MAX_POWER;
		if (Power_Frame_.value < GAUGE_MIN_SCALE) {
			Power_Frame_.value = GAUGE_MIN_SCALE;
		}

		int ValRed    = master.base_attack + unit.gauge_lvup;
		int ValWhite  = master.base_attack + master.lvup_attack;
		// For example, white 1000 with add 200 and gauge_over 50 puts the orange end at
		// 1250/maxPow before scaling by the frame.
		int ValOrange = add_attack + unit.gauge_over;

		Power_Red_.value    = (float)ValRed / (float)maxPow;
		Power_Orange_.value = (float)( ValWhite + ValOrange ) / (float)maxPow;
		Power_White_.value  = (float)ValWhite / (float)maxPow;
		Power_BG_.value     = (float)( ValWhite + add_attack_max ) / (float)maxPow;

		Power_Red_.value    *= Power_Frame_.value;
		Power_Orange_.value *= Power_Frame_.value;
		Power_White_.value  *= Power_Frame_.value;
		Power_BG_.value     = Power_Frame_.value;

		Power_BG_.value     = Power_BG_.value - ( 1.0f - Power_BG_.value ) * 0.07858f;
		Power_Frame_.value  = Power_Frame_.value - ( 1.0f - Power_Frame_.value ) * 0.07858f;
	}

	// 受け取り日時ConvertText変換用
	public static void GetReceivedDateConvert(int minutes, out int type, out int num)
	{
		int nTemp = 0;

		// The method picks the largest unit whose count is non-zero: type 1 for minutes, 2 for
		// hours, 3 for days, and 4 for 30-day months. For example, 3000 minutes gives 3000/60 =
		// 50, then 3000/1440 = 2, so type 3 with num 2. Negative input below one hour gives type 1
		// with the negative minute count.
		nTemp = minutes / 60;
		if(nTemp == 0)
		{
			num = minutes;
			type = 1;
			return;
		}

		nTemp = minutes / 60 / 24;
		if( nTemp == 0)
		{
			num = minutes / 60;
			type = 2;
			return;
		}

		nTemp = minutes / 60 / 24 / 30;
		if( nTemp == 0)
		{
			num = minutes / 60 / 24;
			type = 3;
			return;
		}

		num = minutes / 60 / 24 / 30;
		type = 4;
	}

	// Incentive ベルアイコン差分取得
	public static string GetIconBellNameFromIncentiveId(int incentiveId)
	{
		// The method returns an empty string for an unknown id or a non-bell incentive. The bell
		// amount picks one of four sprites by threshold, so 1500 gives "item_19" and anything
		// above 5000 gives "item_21".
		Param_m_incentive paramIncentive = MasterData.getIncentiveFromId(incentiveId);

		if(paramIncentive == null)
			return string.Empty;

		if(paramIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Bell)
		{
			if(paramIncentive.num <= 1000)		return "item_18";
			if(paramIncentive.num <= 2000)		return "item_19";
			if(paramIncentive.num <= 5000)		return "item_20";
												return "item_21";
		}

		return string.Empty;
	}

	// Incentive スクラップアイコン差分取得
	public static string GetIconScrapNameFromIncentiveId(int incentiveId)
	{
		// This uses the same scheme with scrap thresholds of 500, 1000 and 2000. For example, 700
		// gives "item_23".
		Param_m_incentive paramIncentive = MasterData.getIncentiveFromId(incentiveId);

		if(paramIncentive == null)
			return string.Empty;

		if(paramIncentive.object_type == (int)CommonDefine.Object_Type_Data.Object_Type_Scrap)
		{
			if(paramIncentive.num <= 500)		return "item_22";
			if(paramIncentive.num <= 1000)		return "item_23";
			if(paramIncentive.num <= 2000)		return "item_24";
												return "item_25";
		}
		
		return string.Empty;
	}

	public static int GetIconBellIdxFromIncentiveId(int incentiveId)
	{
		// The sprite number minus 18 gives an index from 0 to 3. For example, "item_20" gives 2. A
		// non-bell or unknown incentive also returns 0, the same as "item_18".
		string name = GetIconBellNameFromIncentiveId(incentiveId);

		if(!name.Equals(string.Empty))
		{
			int nId = 0;
			System.Int32.TryParse(name.Replace("item_", string.Empty), out nId);
			return nId - 18;
		}

		return 0;
	}

	public static int GetIconScrapIdxFromIncentiveId(int incentiveId)
	{
		// The sprite number minus 22 gives an index from 0 to 3. A non-scrap or unknown incentive
		// returns 0.
		string name = GetIconScrapNameFromIncentiveId(incentiveId);
		
		if(!name.Equals(string.Empty))
		{
			int nId = 0;
			System.Int32.TryParse(name.Replace("item_", string.Empty), out nId);
			return nId - 22;
		}
		
		return 0;
	}

	/// <summary>
	/// One effect instance is kept for all calls. It is created and parented under Part_Menu_UI
	/// only on the first run that finds a MenuManager.
	/// </summary>
	private static GameObject getParticle_ = null;
	public static IEnumerator WaitGetIncentiveAnimationRoutine(int coreStoneNum, int bellNum)
	{
		// メインUIDにAnimationを再生
		GameObject objMenuManager = GameObject.FindWithTag("MenuManager");
		// Without a MenuManager the routine ends at once, and neither the effect nor the status
		// bar is touched.
		if(objMenuManager == null)
			yield break;

		// 以降、一度だけ実行される
		if(getParticle_ == null)
		{
			GameObject objParticle = Resources.Load<GameObject>("Prefabs/effect/Ef_Menu_convert_ticket");
			getParticle_ = Object.Instantiate(objParticle) as GameObject;
			
			// One frame passes between instantiating the effect and parenting it. A second call
			// made during that frame sees getParticle_ already set and continues without the
			// parenting.
			yield return null;

			// A GameObject named "UI Root" with a Part_Menu_UI child must exist at this point.
			Transform uiRootTrans = GameObject.Find("UI Root").transform;
			nguiScale_ = uiRootTrans.localScale;
			Utility.setParent(getParticle_, uiRootTrans.FindChild("Part_Menu_UI"), true);
		}

		EffectConvertTicket effectConv = getParticle_.GetComponent<EffectConvertTicket>();
		MenuParts_MainUI mainUI = objMenuManager.GetComponent<MenuManager>().getMainUI().GetComponent<MenuParts_MainUI>();
		Vector3 iconPos = mainUI.GetBellAndCoreStoneIconTransform().position;
		// The icon's world position is divided by the root scale to bring it into the effect's
		// space. z is fixed at -10, the same as the start point.
		iconPos.x /= nguiScale_.x;
		iconPos.y /= nguiScale_.y;
		iconPos.z = -10.0f;

		Vector3 inPos = new Vector3( 0.0f , 0.0f , 0.0f);
		inPos.z = -10.0f;
		// The effect runs as a coroutine on mainUI, so this routine waits until the effect travels
		// from the centre to the icon over 0.6s.
		yield return mainUI.StartCoroutine(effectConv.Play(inPos, iconPos, 0.6f));

		Param.UserData userData = GetServer_UserDataMng.GetUserData();
		// A copy with seven fields is built so the shown totals can change without the code
		// writing to the fetched user data. Fields that are not listed keep their default values.
		Param.UserData newUserData = new Param.UserData();
		newUserData.rank_now = userData.rank_now;
		newUserData.name = userData.name;
		newUserData.free_corestone_now = userData.free_corestone_now;
		newUserData.pay_corestone_now = userData.pay_corestone_now;
		newUserData.bell_now = userData.bell_now;
		newUserData.exp_now = userData.exp_now;
		newUserData.exp_next = userData.exp_next;

		// When the cap would be exceeded, free stones are raised so paid plus free equals the
		// limit. For example, limit 999 with paid 100 and free 850 adds 49, giving free 899. A
		// negative setting falls back to 999.
		if(!GetServer_UserDataMng.checkCoreStoneMaxOver(coreStoneNum))
		{
			newUserData.free_corestone_now += coreStoneNum;
		}
		else
		{
			// 上限オーバーの場合は上限値に合わせる
			int limit = SettingData.getInt("limit_corestone");
			if (limit < 0) {
				limit = 999;
			}
			
			newUserData.free_corestone_now += (limit - (newUserData.pay_corestone_now + newUserData.free_corestone_now));
		}

		if(!GetServer_UserDataMng.checkBellMaxOver(bellNum))
		{
			newUserData.bell_now += bellNum;
		}
		else
		{
			// 上限オーバーの場合は上限値に合わせる
			int limit = SettingData.getInt("limit_bell");
			if (limit < 0) {
				limit = 999999999;
			}
			
			// Unlike core stones, bells are set straight to the limit when the check reports an
			// overflow.
			newUserData.bell_now = limit;
		}

		// Only the status display receives the new totals, and the copy is not stored back through
		// GetServer_UserDataMng here.
		mainUI.GetComponent<MenuParts_MainUITopStatus>().SetUserParameter(newUserData);
		yield break;
	}

	/// <summary>
	/// ガチャリストのステップ文言を作成します
	/// </summary>
	/// <param name="messageID">使用するメッセージID</param>
	/// <param name="stepSetting">Step setting.</param>
	/// <param name="gacha_type">Gacha type.</param>
	public static string MakeStepUpGachaDetailText(int messageID, Param.StepGachaSetting stepSetting, Gacha_Type gacha_type)
	{
		TextMessage tm = TextMessage.Instance;
		// The message is fetched before the null check, so a null stepSetting still costs one
		// lookup and then returns empty.
		string tempWord = tm.getMessage(messageID);
		if(stepSetting == null)
			return string.Empty;
		
		// Control codes 1 to 5 are replaced in order, and only when present: 1 for step, 2 for
		// core stone cost, 3 for draw count, 4 for rate and 5 for promise count.
		if(tm.isCtrlCode(tempWord, 1))
		{
			tempWord = tm.castCtrlCode(tempWord, 1, stepSetting.step.ToString());
		}
		if(tm.isCtrlCode(tempWord, 2))
		{
			tempWord = tm.castCtrlCode(tempWord, 2, stepSetting.use_corestone_num.ToString());
		}
		if(tm.isCtrlCode(tempWord, 3))
		{
			tempWord = tm.castCtrlCode(tempWord, 3, stepSetting.draw_num.ToString());
		}
		if(tm.isCtrlCode(tempWord, 4))
		{
			// The rate stays "1" when rate or ids is empty, or when no listed entry has rarity 5.
			string show_rate = "1";
			if(!string.IsNullOrEmpty(stepSetting.rate) && !string.IsNullOrEmpty(stepSetting.ids))
			{
				List<string> showRateList = new List<string>();
				
				if(gacha_type == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Unit)
				{
					// ids and rate are parallel comma lists, and an id's rate sits at the same
					// index. Entries that fail to parse or are unknown are skipped, as is a
					// rarity-5 entry with no rate at its index.
					string[] unitIdString = stepSetting.ids.Split(',');
					string[] rateString = stepSetting.rate.Split(',');
					
					Param_m_unit master = null;
					for(int idx= 0; idx < unitIdString.Length; idx++)
					{
						int id = 0;
						bool IsParse = int.TryParse(unitIdString[idx], out id);
						if(!IsParse)
							continue;
						
						master = MasterData.getUnitData(id);
						if(master == null)
							continue;
						
						// ★4以上であれば
						if(master.rarity == 5 && idx < rateString.Length)
						{
							showRateList.Add(rateString[idx]);
						}
					}
				}
				else if(gacha_type == CommonDefine.Gacha_Type.Gacha_Type_Step_Up_Crane)
				{
					string[] craneIdString = stepSetting.ids.Split(',');
					string[] rateString = stepSetting.rate.Split(',');
					
					Param_m_crane master = null;
					for(int idx= 0; idx < craneIdString.Length; idx++)
					{
						int id = 0;
						bool IsParse = int.TryParse(craneIdString[idx], out id);
						if(!IsParse)
							continue;
						
						master = MasterData.getCraneData(id);
						if(master == null)
							continue;
						
						// ★4以上であれば
						if(master.crane_rarity == 5 && idx < rateString.Length)
						{
							showRateList.Add(rateString[idx]);
						}
					}
				}
				
				if(showRateList != null && showRateList.Count > 0)
				{
					// Compares descending as numbers when both parse, otherwise case-insensitively
					// as strings. The first entry after sorting is the one shown.
					showRateList.Sort( delegate(string a, string b){
						float fa, fb;
						if(float.TryParse(a, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fa) &&
						   float.TryParse(b, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fb))
							return fb.CompareTo(fa);
						return string.Compare(b, a, true);
					} );
					// After the descending sort the highest rate comes first. For example, "0.5",
					// "2.5" and "1" show "2.5".
					show_rate = showRateList[0].ToString();
				}
			}
			tempWord = tm.castCtrlCode(tempWord, 4, show_rate);
		}
		if(tm.isCtrlCode(tempWord, 5))
		{
			tempWord = tm.castCtrlCode(tempWord, 5, stepSetting.promise_num.ToString());
		}
		return tempWord;
	}

	/// <summary>
	/// Member order fixes which row of inviteNum each code type reads.
	/// </summary>
	public enum eValidInputCodeTypeDigitIdx
	{
		SerialCode,
		InheritCode,
		InheritPass,
		FriendInvite,
	}

	public static int[] GetInputValidCode(MenuPartsUtility.eValidInputCodeTypeDigitIdx codeType)
	{
		// The method returns the row itself rather than a copy, so a caller that edits it changes
		// the shared table.
		return inviteNum[(int)codeType];
	}
}
