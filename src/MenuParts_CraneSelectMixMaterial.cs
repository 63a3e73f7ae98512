/*
 * Shows a preview of merging up to five material cranes into a chosen base crane: the expected
 * cost and, for five stats, whether each will rise or reach its cap. setBaseCrane stores the base
 * crane with its master data and level-derived stats. Each click on a crane icon goes through
 * MyOnClick to the inherited selection list. Every change ends in updateLabel, which rebuilds
 * plusParam_, needBell_ and the flicker dictionary from scratch; switchLabel, started on every
 * enable, reads that dictionary. The OK button only forwards to the callback given by
 * SetButtonCB_MaterialCraneSelect.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//=============================================
// 合成選択
//=============================================
public class MenuParts_CraneSelectMixMaterial : MenuParts_CraneSelect
{
	// 素材選択画面へ
	private Action						buttonCB_MaterialCraneSelect_;

	private Param.UserCrane		plusParam_ = new Param.UserCrane();			//	(基)クレーンのステータスに、(素)クレーンのステータスを演算した値

	// 予定費用のラベル
	private UILabel						Label_Money_Value_;
	// 予定パラメーターのラベル
	private UILabel						Label_HP_Value_;
	private UILabel						Label_def_Value_;
	private UILabel						Label_atk_Value_;
	private UILabel						Label_hea_Value_;
	private UILabel						Label_wgt_Value_;

	private Dictionary<UILabel, string> switchLabelDic_	= new Dictionary<UILabel, string>();	// ラベルをチカチカさせるための辞書

	private Param.UserCrane				baseCrane_;			// 選択した基本クレーン
	private Param_m_crane				m_crane_;			// 基本クレーンのマスターパラメーター
	private CalcedUserCraneParam		calcedParam_;		//	計算した後のパラメーター
	/// <summary>
	/// Keeps its last value until ResetSelectedCrane zeroes it or updateLabel recomputes it with a
	/// base crane set.
	/// </summary>
	private int							needBell_;			// 合成に必要なベル

	//---------------------------------------------
	// 初期化
	//---------------------------------------------
	public override void Initialize()
	{
		// The isInit_ guard lets repeated calls, such as the one from every InitializeParts, do
		// the lookups and button setup only once.
		if (isInit_) {
			return;
		}

		base.Initialize();

		// All six value labels and both buttons are children of this node; if the path is missing,
		// Find returns null and the lookups below throw.
		Transform trans = transform_.Find("UI/Under/Change");
		Label_Money_Value_	= trans.Find("Label_Money_Value").GetComponent<UILabel>();
		Label_HP_Value_		= trans.Find("Label_HP_Value").GetComponent<UILabel>();
		Label_def_Value_	= trans.Find("Label_def_Value").GetComponent<UILabel>();
		Label_atk_Value_	= trans.Find("Label_atk_Value").GetComponent<UILabel>();
		Label_hea_Value_	= trans.Find("Label_hea_Value").GetComponent<UILabel>();
		Label_wgt_Value_	= trans.Find("Label_wgt_Value").GetComponent<UILabel>();

		// OKボタン
		Utility.setupButton(trans.Find("OKButton").gameObject, true, eButtonTrigger.Click, this);
		Utility.setupButton(trans.Find("ResetButton").gameObject, true, eButtonTrigger.Click, this);

		// 素材にできるクレーン
		selectCraneMaxNum_ = 5;

		isInit_ = true;
	}
	public override IEnumerator InitializeParts(Hashtable args)
	{
		// The object is activated first so Initialize and the base coroutine run on an active
		// GameObject; activation also fires OnEnable and starts switchLabel, and the
		// SetActive(false) at the end stops that coroutine again, as Unity stops coroutines on
		// deactivated objects.
		gameObject.SetActive(true);
		Initialize();

		yield return StartCoroutine(base.InitializeParts(args));

		// Until setBaseCrane has been called, calcedParam_ is null, so this fills the stat labels
		// with message 4457 and the money label with the current needBell_.
		updateLabel();

		gameObject.SetActive(false);
	}
	//---------------------------------------------
	// 破棄
	//---------------------------------------------
	public override void FinalizeParts()
	{
		// 選択したアイテムを解除する
		ResetSelectedCrane();

		// Selection is cleared before the base teardown so needBell_ and the labels return to
		// their empty state.
		base.FinalizeParts();
	}

	//---------------------------------------------
	// 基本クレーンを設定
	//---------------------------------------------
	public void setBaseCrane(Param.UserCrane crane)
	{
		// クレーンを設定する
		baseCrane_ = crane;

		// クレーンのマスターを取得する
		m_crane_ = MasterData.getCraneData(crane.m_crane_id);

		// 計算する
		calcedParam_ = GetServer_UserCraneMng.CalcUserCraneParam(crane.lv, m_crane_);

		// Refreshes at once so the preview weighs the new base against any materials already
		// selected.
		updateLabel();
	}

	//---------------------------------------------
	// 選択したクレーンのデータを解除する
	//---------------------------------------------
	public override void ResetSelectedCrane()
	{
		base.ResetSelectedCrane();

		// Zeroed here because updateLabel only recomputes the cost when a base crane is set; with
		// none set, the old cost would otherwise stay on the money label.
		needBell_ = 0;

		updateLabel();
	}

	//---------------------------------------------
	// リセットボタン
	//---------------------------------------------
	private void OnClick_ResetButton()
	{
		Sound.Instance.playSe(eSe.c_se2);
		ResetSelectedCrane();
	}

	//---------------------------------------------
	// OKボタン
	//---------------------------------------------
	private void	OnClick_OKButton()
	{
		// Nothing happens if no callback was registered.
		if (buttonCB_MaterialCraneSelect_ != null) {
			buttonCB_MaterialCraneSelect_();
		}
	}

	//---------------------------------------------
	// 素材選択
	//---------------------------------------------
	public void SetButtonCB_MaterialCraneSelect(Action method)
	{
		buttonCB_MaterialCraneSelect_ = method;
	}

	//=========================================================================
	//	クレーンをクリック
	//=========================================================================
	protected override void MyOnClick(GameObject arg)
	{
		// 選択した場合
		for (int i = 0; i < craneIcons_.Count; i++) {
			// Only the icon whose button was clicked is checked; if none matches, the click goes
			// straight to the base handling.
			if (craneIcons_[i].GetButtonObject() != arg) {
				continue;
			}

			// デッキに編成されている場合
			if (craneIcons_[i].IsStateTarget() || craneIcons_[i].IsStateUsing() || (craneIcons_[i].getUserCrane().is_lock == 1)) {
				// Cranes in the target or using state, or with is_lock equal to 1, are refused
				// with a sound and never reach the base selection, so the preview is not updated.
				Sound.Instance.playSe(eSe.c_se3);
				return;
			}
		}

		base.MyOnClick(arg);

		// Recomputes the preview after the base class has changed the selection.
		updateLabel();
	}

	//=========================================================================
	//	ラベルの更新
	//	webの計算式を参照してあります
	//=========================================================================
	private void updateLabel()
	{
		// Clearing first stops labels from an earlier pass from flickering once they fall below
		// their cap, and keeps afterParamMsg's Add from meeting a duplicate key.
		switchLabelDic_.Clear();
		plusParam_ = new Param.UserCrane();

		if (baseCrane_ != null) {
			// plusParam_ starts from the base crane's current extend values and each material adds
			// to them, so it holds post-merge totals, not only the increments.
			plusParam_.extend_hp		= baseCrane_.extend_hp;
			plusParam_.extend_def		= baseCrane_.extend_def;
			plusParam_.extend_recovery	= baseCrane_.extend_recovery;
			plusParam_.extend_catch		= baseCrane_.extend_catch;
			plusParam_.extend_lift_power= baseCrane_.extend_lift_power;
			plusParam_.extend_weight	= baseCrane_.extend_weight;

			// m_crane_ is set together with baseCrane_ in setBaseCrane, so it is the base crane's
			// master here.
			Param_m_crane_rarity baseRarity = MasterData.getCraneRarityData(m_crane_.crane_rarity);

			// 選択したクレーン一体に対する計算
			for (int i = 0; i < craneData_SelectedCranes_.Count; i++) {
				MenuParts_IconCrane icon		= craneData_SelectedCranes_[i].iconCrane_;			// 素材クレーン
				CalcedUserCraneParam materialParam	= icon.getCalcedParam();							// 素材クレーンの計算後パラメーター
				Param_m_crane materialCrane	= icon.getMCrane();										// 素材クレーンのマスターデータ
				Param_m_crane_rarity materialRarity	= MasterData.getCraneRarityData(materialCrane.crane_rarity);	// 素材クレーンのレアリティ

				// 倍率を計算する
				long baseRate		= baseRarity.base_mix_add_rate;										// 基本クレーンのレアリティ倍率
				long materialRate	= materialRarity.material_mix_add_rate;							// 素材クレーンのレアリティ倍率
				// タイプが同じかどうかで加算される値が変わる
				if (m_crane_.crane_type == materialCrane.crane_type) {
					// Rates are percentages; the material rate is scaled by either the same-type
					// setting or 100, so the product of three percentages is divided by
					// 100*100*100 below.
					materialRate *= SettingData.getInt("crane_mix_same_type_rate");
				} else {
					materialRate *= 100;
				}

				//	素の最大値に適用する
				int plusHP					= (int)(materialParam.calced_hp *  baseRate * materialRate / (100*100*100));
				int plusDef					= (int)(materialParam.calced_def *  baseRate * materialRate / (100*100*100));
				int plusRecovery			= (int)(materialParam.calced_recovery * baseRate * materialRate / (100*100*100));
				int plusCatch				= (int)(materialParam.calced_catch * baseRate * materialRate / (100*100*100));
				int plusLift_power			= (int)(materialParam.calced_lift_power * baseRate * materialRate / (100*100*100));
				int plusWeight				= (int)(materialParam.calced_weight	* baseRate	* materialRate / (100*100*100));

				// 加算する値が0以下の場合、加算値を1に補正する
				plusHP				= (plusHP <= 0)				? 1 : plusHP;
				plusDef				= (plusDef <= 0)			? 1 : plusDef;
				plusRecovery		= (plusRecovery <= 0)		? 1 : plusRecovery;
				plusCatch			= (plusCatch <= 0)			? 1 : plusCatch;
				plusLift_power		= (plusLift_power <= 0)		? 1 : plusLift_power;
				plusWeight			= (plusWeight <= 0)			? 1 : plusWeight;

				// 演算した値を代入する
				plusParam_.extend_hp			+= plusHP;
				plusParam_.extend_def			+= plusDef;
				plusParam_.extend_recovery		+= plusRecovery;
				plusParam_.extend_catch			+= plusCatch;
				plusParam_.extend_lift_power	+= plusLift_power;
				plusParam_.extend_weight		+= plusWeight;
			}

			// 必要な資金計算
			needBell_ = GetServer_UserCraneMng.mix_base_cost * baseCrane_.lv * craneData_SelectedCranes_.Count;
		}


		// 計算結果を出力
		Label_Money_Value_.text = needBell_.ToString();


		// 基本クレーンが渡されていない場合
		if (calcedParam_ == null) {
			// calcedParam_ is null until setBaseCrane runs, so all five stat labels show message
			// 4457 in that case.
			Label_wgt_Value_.text = Label_hea_Value_.text = Label_atk_Value_.text = Label_def_Value_.text = Label_HP_Value_.text = textMsg_.getMessage(4457);
			return;
		}

		afterParamMsg(Label_HP_Value_,	baseCrane_.extend_hp,			plusParam_.extend_hp,			calcedParam_.extend_hp_max);
		afterParamMsg(Label_def_Value_,	baseCrane_.extend_def,			plusParam_.extend_def,			calcedParam_.extend_def_max);
		// The atk label compares extend_catch against extend_power_max.
		afterParamMsg(Label_atk_Value_,	baseCrane_.extend_catch,		plusParam_.extend_catch,		calcedParam_.extend_power_max);
		afterParamMsg(Label_hea_Value_, baseCrane_.extend_recovery,		plusParam_.extend_recovery,		calcedParam_.extend_recovery_max);
		afterParamMsg(Label_wgt_Value_, baseCrane_.extend_weight,		plusParam_.extend_weight,		calcedParam_.extend_weight_max);
	}

	//=========================================================================
	//	合成後のステータス(表示用)文字を出力する
	//	current	:	クレーン元のパラメーター
	//	after	:	計算結果パラメーター
	//	max		:	計算して得られるパラメーターの最大値
	//=========================================================================
	private void afterParamMsg(UILabel label, int current, int after, int max)
	{
		// 初期状態で最大値に達している場合
		if (current == max) {
			// This is tested before clamping, so a stat that starts at its maximum shows 4459
			// whatever the materials add.
			label.text = textMsg_.getMessage(4459);
			return;
		}

		// 最大値を超えないようにする
		if (after > max) {
			// After clamping, an overshoot is shown the same as exactly reaching the cap.
			after = max;
		}

		// 合成後に最大値に達した場合
		if (after == max) {
			label.text = textMsg_.getMessage(4458);
			// Only this case is registered for flickering, keyed by label with its current text;
			// switchLabel alternates that text with message 4459.
			switchLabelDic_.Add(label, label.text);
			return;
		}

		// 現在のクレーンより合成後のクレーンが上回っている場合
		if (current < after) {
			// Same message as the cap case but without flicker.
			label.text = textMsg_.getMessage(4458);
			return;
		}

		// Reached when after does not exceed current, for example with no materials selected.
		label.text = textMsg_.getMessage(4457);
	}

	//=========================================================================
	//	必要経費を返す
	//=========================================================================
	public int getNeedBell()
	{
		// Last value from updateLabel, or 0 after ResetSelectedCrane.
		return needBell_;
	}

	//=========================================================================
	//	演算後のパラメーターを返す
	//=========================================================================
	public Param.UserCrane getPlusParam()
	{
		// Returns the current instance; the next updateLabel replaces it with a new object rather
		// than changing this one.
		return plusParam_;
	}

	//=========================================================================
	//	OnEnable
	//=========================================================================
	protected override void OnEnable()
	{
		base.OnEnable();	// Startに該当する処理を共通親クラスに記載しているため、touch系の問題回避のためここでStartに該当する処理を呼びました。

		//チカチカを開始
		StartCoroutine(switchLabel());
	}

	//=========================================================================
	//	計算結果のラベルをチカチカさせる
	//=========================================================================
	private IEnumerator switchLabel()
	{
		// textMsg_ may not be assigned yet when the object is enabled, so the loop waits a frame
		// at a time before reading message 4459.
		while (textMsg_ == null) {
			yield return null;
		}
		string max = textMsg_.getMessage(4459);
		// The loop never ends on its own; it stops when the object is deactivated or destroyed.
		while (true) {
			// Each 4-second cycle shows the stored texts for 2 seconds, then 4459 for 2 seconds;
			// the dictionary is read afresh each half cycle, so labels added or cleared by
			// updateLabel take effect at the next switch.
			foreach (KeyValuePair<UILabel, string> pair in switchLabelDic_) {
				pair.Key.text = pair.Value;
			}

			yield return new WaitForSeconds(2.0f);

			foreach (KeyValuePair<UILabel, string> pair in switchLabelDic_) {
				pair.Key.text = max;
			}

			yield return new WaitForSeconds(2.0f);
		}
	}
}
