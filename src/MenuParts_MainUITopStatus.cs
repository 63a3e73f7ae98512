/*
 * Shows the main menu's top bar: rank, name, stone and coin totals, the experience text and gauge,
 * and a stamina readout that is refreshed every frame. Initialize must run first to find the
 * labels and sliders. SetUserParameter or SetUserParameterWithoutStamina then fill the fixed
 * fields from a Param.UserData and restart CoroutineUpdate, which polls StaminaManager.
 * CounterBellRoutine refreshes only the coin label, reading from GetServer_UserDataMng.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MainUITopStatus : MenuPartsBase{
	UnityEngine.Transform	transform_;
	Param.UserData			paramUserData_;
	private readonly string UI_COMPONENT_PATH = "panel_MainMenu/Top/";
	//UI部分をここに記載
	UILabel					label_UserRank_;		//ユーザランク
	UILabel					label_UserName_;		//ユーザー名
	UILabel					label_StoneNum_;		//ストーン数
	UILabel					label_CoinNum_;			//コイン数
	UILabel					label_Exp_;				//今EXP/次EXP
	UILabel					label_Stamina_;			//今スタミナ/MAXスタミナ
	UILabel					label_StaminaTime_;		//スタミナ回復タイマー
	UISlider				slider_ExpGauge_;		//経験値ゲージ
	UISlider				slider_StaminaGauge_;	//スタミナゲージ

	//スタミナ回復関連
	float					staminaHealIntervalCurrentTime_;
	float					staminaHealIntervalTime_;
	
	/// <summary>
	/// Finds every label and slider under UI_COMPONENT_PATH, relative to this object. The other
	/// methods use these fields without checks, so this must finish before they run. It ends
	/// without waiting a frame.
	/// </summary>
	public IEnumerator Initialize(MenuManager mManager){
		transform_			= this.transform;
		label_UserRank_		= transform_.FindChild(UI_COMPONENT_PATH+"Rank_Label"	).GetComponent<UILabel>();
		label_UserName_		= transform_.FindChild(UI_COMPONENT_PATH+"Name_Label"	).GetComponent<UILabel>();
		label_StoneNum_		= transform_.FindChild(UI_COMPONENT_PATH+"Stone_Label"	).GetComponent<UILabel>();
		label_CoinNum_		= transform_.FindChild(UI_COMPONENT_PATH+"Coin_Label"	).GetComponent<UILabel>();
		label_Exp_			= transform_.FindChild(UI_COMPONENT_PATH+"Exp_Label"	).GetComponent<UILabel>();
		label_Stamina_		= transform_.FindChild(UI_COMPONENT_PATH+"Stamina_Label").GetComponent<UILabel>();
		label_StaminaTime_	= transform_.FindChild(UI_COMPONENT_PATH+"Time_Label"	).GetComponent<UILabel>();
		slider_ExpGauge_	= transform_.FindChild(UI_COMPONENT_PATH+"Exp_Slider"	).GetComponent<UISlider>();
		slider_StaminaGauge_= transform_.FindChild(UI_COMPONENT_PATH+"Stamina_Slider").GetComponent<UISlider>();

		SetTransitionThrough(true);

		// The current interval starts equal to the full interval of 180 and is read back through
		// GetStaminaHealIntervalCurremtTime.
		staminaHealIntervalTime_ = 180;
		staminaHealIntervalCurrentTime_ = staminaHealIntervalTime_;

		yield break;
	}

	/// <summary>
	/// A null user_param is still stored, but every label stays as it was and the stamina refresh
	/// is not started.
	/// </summary>
	public void SetUserParameter( Param.UserData user_param ){
		paramUserData_ = user_param;

		if( paramUserData_ != null ){
			//ユーザ情報更新
			label_UserRank_.text	= paramUserData_.rank_now.ToString();
			label_UserName_.text	= paramUserData_.name;
			// The stone count shown is the sum of free and paid stones: 30 free plus 12 paid shows
			// 42.
			label_StoneNum_.text	= (paramUserData_.free_corestone_now + paramUserData_.pay_corestone_now).ToString();
			label_CoinNum_.text		= paramUserData_.bell_now.ToString();
			label_Exp_.text			= paramUserData_.exp_now.ToString()+"/"+paramUserData_.exp_next.ToString();
			// Float division, so 450 of 600 gives 0.75. An exp_next of 0 gives infinity or NaN
			// instead of throwing.
			slider_ExpGauge_.value	= (float)paramUserData_.exp_now/(float)paramUserData_.exp_next;
			// StopCoroutine with a name stops only coroutines that were started by that name, so
			// both calls use the string form. Stopping first keeps a single refresh loop running
			// when this is called repeatedly.
			StopCoroutine("CoroutineUpdate");
			StartCoroutine("CoroutineUpdate");
		}
	}
	public void SetUserParameter(){
		SetUserParameter(GetServer_UserDataMng.GetUserData());
	}

	/// <summary>
	/// Its body makes the same updates as SetUserParameter, including the restart of the stamina
	/// loop.
	/// </summary>
	public void SetUserParameterWithoutStamina( Param.UserData user_param ){
		paramUserData_ = user_param;
		
		if( paramUserData_ != null ){
			//ユーザ情報更新
			label_UserRank_.text	= paramUserData_.rank_now.ToString();
			label_UserName_.text	= paramUserData_.name;
			label_StoneNum_.text	= (paramUserData_.free_corestone_now + paramUserData_.pay_corestone_now).ToString();
			label_CoinNum_.text		= paramUserData_.bell_now.ToString();
			label_Exp_.text			= paramUserData_.exp_now.ToString()+"/"+paramUserData_.exp_next.ToString();
			slider_ExpGauge_.value	= (float)paramUserData_.exp_now/(float)paramUserData_.exp_next;
			StopCoroutine("CoroutineUpdate");
			StartCoroutine("CoroutineUpdate");
		}
	}

	/// <summary>
	/// Loops for as long as its coroutine runs. Once per frame it rewrites the stamina timer, count
	/// and gauge from StaminaManager, not from paramUserData_.
	/// </summary>
	IEnumerator CoroutineUpdate(){
		while(true){
			//StaminaManager現在の状態を使ってスタミナ表記を更新する
			int inter	= StaminaManager.Instance.GetCurrentStaminaIntervalSec();
			int m		= inter / 60;
			// The interval in seconds is split into minutes and seconds: 125 gives 2 and 5, shown
			// as "02:05".
			int s		= inter % 60;
			int now		= StaminaManager.Instance.GetCurrentStamina();
			int max		= StaminaManager.Instance.GetCurrentStaminaMax();
			// Negative stamina is shown as 0, so the gauge never drops below empty; there is no
			// upper clamp.
			now			= Mathf.Max(0, now);

			label_StaminaTime_.text	= m.ToString("00")+":"+s.ToString("00");
			label_Stamina_.text		= now.ToString()+"/"+max.ToString();
			slider_StaminaGauge_.value = (float)now/(float)max;
			yield return null;
		}
	}

	//時間を戻す
	public int GetStaminaHealIntervalCurremtTime(){
		// The float is truncated toward zero before it is returned.
		return (int)staminaHealIntervalCurrentTime_;
	}

	//ベルのカウンターを更新する
	public IEnumerator CounterBellRoutine(){
		// Reads fresh data from the server manager, not from paramUserData_. The coin label can
		// therefore differ from the other fields until SetUserParameter runs again.
		Param.UserData user = GetServer_UserDataMng.GetUserData();

		label_CoinNum_.text = user.bell_now.ToString();

		yield break;
	}
}
