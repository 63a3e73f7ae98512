/*
 * Drives the battle's main HUD panel: the on-screen direction buttons, a dimming overlay, the
 * damage shake, the bonus-attack intro, the fever stop-turn display and, in mining battles, the
 * remaining-play and friend-point windows. Initialize must be called once before anything else. It
 * branches on the battle state, and the mine window fields are filled only in Mine state, while
 * the bonus label and stop-turn label are filled only outside it. Update applies the saved control
 * options and the enable flags every frame, and also runs the damage timer and the overlay fade.
 * The remaining methods are coroutines or actions started by the battle flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleMainPanelController : MonoBehaviour {
	
	/// <summary>
	/// Used both as the delay before the overlay starts fading in and as the overlay's target
	/// alpha.
	/// </summary>
	private const float CONTROLL_FADEIN_BUFFA = 0.5f;
	
	private const string DAMAGE_ANIM_TRIGGER = "Damage";
	private const string BONUS_ANIM_TRIGGER = "Bonus_in";
	private Animator _anim;
	
	public UITweener[] _tweens;
	
	/// <summary>
	/// Set by PlayDamage and counted down in Update, and reaching zero ends the damage animation.
	/// </summary>
	private float _damageTime;
	
	private UIPanel _ui_panel;
	
	private UIButton _leftButton;
	private UIButton _rightButton;
	private UIButton _downButton;
	/// <summary>
	/// Written from outside and read each frame by Update to grey out the left and right buttons.
	/// </summary>
	public bool _LR_isEnable {get; set;}
	public bool _Down_isEnable {get; set;}
	
	private UILabel _avairableRound;
	/// <summary>
	/// The label's authored text is kept and used as a numeric format string for the ticket count.
	/// </summary>
	private string _avairableRoundBase;
	
	private EffectConvertTicket _trailParticle;
	private Vector3 _nguiScale;
	
	public UIBattleSkillIconManager _skillIcons {get; private set;}
	
	public UIBattleNiceInfoController _nicer {get; private set;}
	public UIBattleCatchPointController _catchInfo {get; private set;}
	
	private UISprite _controllFade;
	private float _controllFadeTime;
	
	private GameObject _mine_playcount_obj;
	private UITweener[] _mine_playcount_tweens;
	private UILabel _mine_playcount_label;
	private GameObject _mine_friendpoint_obj;
	private UITweener[] _mine_friendpoint_tweens;
	private UILabel _mine_friendpoint_label;
	private Part_Battle _part_battle;
	/// <summary>
	/// True while a count-jump tween runs, and SlideOutCountMine waits on it.
	/// </summary>
	private bool _jumping_mine_point;
	
	private Transform _left_button_trans;
	private Transform _right_button_trans;
	
	/// <summary>
	/// The stop-turn count now shown, where 0 means the fever gauge is displayed instead.
	/// </summary>
	private int _displaying_stop_turn;
	private UILabel _displaying_stop_turn_label;
	
	public void Initialize(){
		var t = transform;
		_part_battle = Part_Battle.instance;
		_ui_panel = GetComponent<UIPanel>();
		_nguiScale = _part_battle._nguiScale;
		
		_anim = GetComponent<Animator>();
		_anim.enabled = false;
		
		_nicer = GetComponentInChildren<UIBattleNiceInfoController>();
		_catchInfo = GetComponentInChildren<UIBattleCatchPointController>();
		
		_tweens = NGUITweenUtility.GetTweeners(gameObject,string.Empty);
		NGUITweenUtility.Pause(_tweens,string.Empty);
		
		//コントローラ
		Transform controller = t.FindChild("controller");
		
		_left_button_trans = controller.FindChild("left");
		_leftButton = _left_button_trans.GetComponent<UIButton>();
		
		_right_button_trans = controller.FindChild("right");
		_rightButton = _right_button_trans.GetComponent<UIButton>();
		
		_downButton = controller.FindChild("center").GetComponent<UIButton>();
		
		// Registers the button atlas material with Part_Battle.
		_part_battle.AddSharedMaterial(_leftButton.GetComponentInChildren<UISprite>().atlas.spriteMaterial);
		
		//カウントアイコン
		GameObject skillCountObj = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/Battle/Skill_Count_Icon"));
		Utility.setParent(skillCountObj,t,true);
		
		//フェードアウト用制御画像
		_controllFade = t.FindChild("Screen_No-op").GetComponent<UISprite>();
		_controllFade.alpha = 0.0f;
		_controllFade.enabled = false;
		
		// In Mine state the normal gauge is swapped for the mining gauge, and both mine windows
		// are built, filled and then hidden. The windows are switched on while they are set up, so
		// their tweeners and labels can be read, and switched off again afterwards.
		if(_part_battle._saveData.state == Part_Battle.eState.Mine){
			t.FindChild("gauge").gameObject.SetActive(false);
			Transform mining = t.FindChild("mining_gauge");
			mining.gameObject.SetActive(true);
			
			int rest_challenge = _part_battle._codedData.rest_challenge.Value;
			int rest_friend_point = _part_battle._codedData.rest_friend_point.Value;
			//残りプレイ可能回数
			Transform playCountWindow = t.FindChild("First_MiningWindow");
			_mine_playcount_obj = playCountWindow.gameObject;
			_mine_playcount_obj.SetActive(true);
			_mine_playcount_tweens = NGUITweenUtility.GetTweeners(_mine_playcount_obj,string.Empty);
			NGUITweenUtility.Pause(_mine_playcount_tweens,string.Empty);
			_mine_playcount_label = playCountWindow.FindChild("point_count").GetComponent<UILabel>();
			_mine_playcount_label.text = rest_challenge.ToString();
			_mine_playcount_obj.SetActive(false);
			
			//残りフレンドポイント
			Transform friend_point = t.FindChild("Second_MiningWindow");
			_mine_friendpoint_obj = friend_point.gameObject;
			_mine_friendpoint_obj.SetActive(true);
			
			_mine_friendpoint_tweens = NGUITweenUtility.GetTweeners(_mine_friendpoint_obj,string.Empty);
			NGUITweenUtility.Pause(_mine_friendpoint_tweens,string.Empty);
			
			_mine_friendpoint_label = friend_point.FindChild("point_count").GetComponent<UILabel>();
			_mine_friendpoint_label.text = rest_friend_point.ToString();
			// Shows the play cost as a negative amount next to the friend-point count.
			friend_point.FindChild("MinusPoint_count").GetComponent<UILabel>().text = "-" + _part_battle._saveData.mine_data.play_cost.ToString();
			_mine_friendpoint_obj.SetActive(false);
			
			// With no plays left the friend-point window is shown at once. Because that window is
			// then active, StartMine shows nothing.
			if(rest_challenge <= 0){
				_mine_friendpoint_obj.SetActive(true);
				NGUITweenUtility.Play(_mine_friendpoint_tweens, "change");
			}
		}
		else{
			_avairableRound = t.FindChild("Bonus_attack/bonus_attack").GetComponent<UILabel>();
			_avairableRoundBase = _avairableRound.text;
			
			_displaying_stop_turn_label = t.FindChild("gauge/trans_stop/SCount_Label").GetComponent<UILabel>();
		}
		
		// The component comes from the instantiated count-icon prefab, not from this panel's own
		// children.
		_skillIcons = skillCountObj.GetComponent<UIBattleSkillIconManager>();
		
		_trailParticle = GetComponentInChildren<EffectConvertTicket>();
		
		updateButtonPlacemet();
	}
	
	void Update(){
		var cco = LocalSaveData.Instance.craneCtrlOption_;
		// The saved options decide whether the buttons exist at all, and the enable flags only
		// switch them between normal and disabled.
		if(cco.enableSideCtrlByButton_){
			_leftButton.gameObject.SetActive(true);
			_rightButton.gameObject.SetActive(true);
			
			if(_LR_isEnable){
				_leftButton.SetState(UIButtonColor.State.Normal,false);
				_rightButton.SetState(UIButtonColor.State.Normal,false);
			}else{
				_leftButton.SetState(UIButtonColor.State.Disabled,false);
				_rightButton.SetState(UIButtonColor.State.Disabled,false);
			}
		}else{
			_leftButton.gameObject.SetActive(false);
			_rightButton.gameObject.SetActive(false);
		}
		
		if(cco.enableDownCtrlByButton_){
			_downButton.gameObject.SetActive(true);
			
			if(_Down_isEnable){
				_downButton.SetState(UIButtonColor.State.Normal,false);
			}else{
				_downButton.SetState(UIButtonColor.State.Disabled,false);
			}
		}else{
			_downButton.gameObject.SetActive(false);
		}
		
		if(_damageTime > 0.0f){
			_damageTime -= Time.deltaTime;
			// When the timer passes zero the animator is turned off and the panel is put back at
			// the origin, which undoes any offset left by the shake.
			if(_damageTime < 0.0f){
				_anim.enabled = false;
				transform.localPosition = Vector3.zero;
			}
		}
		
		// The countdown runs while the background controller is playing, or while only sideways
		// control is allowed. Any other frame resets it to 0.5 s.
		if((_part_battle._bgController != null && _part_battle._bgController._isPlay) ||
			(!_Down_isEnable && _LR_isEnable)){
			_controllFadeTime -= Time.deltaTime;
		}else{
			_controllFadeTime = CONTROLL_FADEIN_BUFFA;
		}
		
		if(_controllFadeTime < 0.0f){
			_controllFade.enabled = true;
			// The alpha eases toward 0.5 by 10% of the gap each frame: 0 becomes 0.05, then 0.095,
			// and so on.
			_controllFade.alpha += 0.1f * (CONTROLL_FADEIN_BUFFA - _controllFade.alpha);
		}else{
			_controllFade.alpha += 0.1f * (0.0f - _controllFade.alpha);
			// Below 0.05 the alpha snaps to 0 and the sprite is disabled, so the slow approach to
			// zero does not leave a faint overlay drawn.
			if(_controllFade.alpha < 0.05f){
				_controllFade.alpha = 0.0f;
				_controllFade.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// ボーナスアタック演出
	/// </summary>
	/// <returns></returns>
	public IEnumerator StartBonus(int ticketNum){
		
		// Requires the non-mine setup, because _avairableRound is assigned only outside Mine
		// state.
		_avairableRound.text = ticketNum.ToString(_avairableRoundBase);
		
		_anim.enabled = true;
		_anim.SetTrigger(BONUS_ANIM_TRIGGER);
		
		yield return 0;//1frame待機.この時点でAnimatorのStateInfoが正常に取れないバグ対策.
		yield return new WaitForSeconds(_anim.GetCurrentAnimatorStateInfo(0).length);
		
		// The skill icons are hidden once the bonus animation has run for its state length.
		_skillIcons.Disappear();
		
		while(Sound.Instance.isPlayingSe(eSe.b_jg4)){
			yield return 0;
		}
		
		// Battle music restarts only after the b_jg4 sound effect has finished.
		StartCoroutine(Part_Battle.instance.PlayBgm());
	}
	
	public void SetAvairableNum(int challange){
		// The null check makes this a no-op in Mine state, where the label is never assigned.
		if(_avairableRound != null)
			_avairableRound.text = challange.ToString(_avairableRoundBase);
	}
	
	public IEnumerator PlayDamage(){
		_anim.enabled = true;
		_anim.SetTrigger(DAMAGE_ANIM_TRIGGER);
		
		yield return 0;//1frame待機.この時点でAnimatorのStateInfoが正常に取れないバグ対策.
		_damageTime = _anim.GetCurrentAnimatorStateInfo(0).length;
	}
	
	/// <summary>
	/// お金とかを別のアイコンに変換する演出
	/// </summary>
	public IEnumerator ExchangeMoney(UIBattleTopController _top,QuestGetItemData item){
		// The top counter is updated before the trail effect starts, not when the trail arrives.
		_top.AddDispNum(item);	//timerとか動かすのでこれも。
		
		Vector3 from = _avairableRound.transform.parent.position;
		// The world position is divided component-wise by the cached NGUI scale before being
		// passed as the trail's start point.
		from = new Vector3(from.x / _nguiScale.x,from.y / _nguiScale.y,from.z / _nguiScale.z);
		
		//これが次のイベントの為にウエイトをかましているので,このまま処理を継続する
		yield return StartCoroutine(_trailParticle.Play(from,_top.GetIconPosition(UIBattleTopController.eTopLabel.coin),0.6f));
	}
	
	
	public void StartMine(){
		// Acts only while both windows are hidden, so it takes effect once, at the start of a
		// mining battle with plays remaining.
		if(_mine_playcount_obj != null && _mine_playcount_obj.activeSelf == false &&
			_mine_friendpoint_obj != null && _mine_friendpoint_obj.activeSelf == false){
			_mine_playcount_obj.SetActive(true);
			NGUITweenUtility.Pause(_mine_playcount_tweens,string.Empty);
			NGUITweenUtility.Play(_mine_playcount_tweens, "in");
		}
	}
	
	public void CountMinePlay(int play_count,int friend_point){
		// Whichever window is visible gets the update, and the play-count window takes priority.
		if(_mine_playcount_obj != null && _mine_playcount_obj.activeSelf == true){
			_mine_playcount_label.text = play_count.ToString();
			StartCoroutine(MineCountJump());
		}
		else
		if(_mine_friendpoint_obj != null && _mine_friendpoint_obj.activeSelf == true){
			_mine_friendpoint_label.text = friend_point.ToString();
			StartCoroutine(MineFriendJump());
		}
	}
	
	private IEnumerator MineCountJump(){
		_jumping_mine_point = true;
		NGUITweenUtility.Play(_mine_playcount_tweens, "count");
		while(NGUITweenUtility.IsPlaying(_mine_playcount_tweens, string.Empty)){
			yield return 0;
		}
		_jumping_mine_point = false;
	}
	
	private IEnumerator MineFriendJump(){
		_jumping_mine_point = true;
		// The pivot is moved to Bottom for the jump and restored to BottomRight afterwards.
		_mine_friendpoint_label.pivot = UIWidget.Pivot.Bottom;
		NGUITweenUtility.Play(_mine_friendpoint_tweens, "count");
		while(NGUITweenUtility.IsPlaying(_mine_friendpoint_tweens, "count")){
			yield return 0;
		}
		_mine_friendpoint_label.pivot = UIWidget.Pivot.BottomRight;
		_jumping_mine_point = false;
	}
	
	public IEnumerator SlideOutCountMine(){
		// Waits for any count jump to finish, so the slide-out does not cut a jump short.
		while(_jumping_mine_point){
			yield return 0;
		}
		if(_mine_playcount_obj != null){
			NGUITweenUtility.Play(_mine_playcount_tweens, "change");
			while(NGUITweenUtility.IsPlaying(_mine_playcount_tweens, "change")){
				yield return 0;
			}
			_mine_playcount_obj.SetActive(false);
		}
	}
	
	public IEnumerator SlideInFriendMine(){
		if(_mine_friendpoint_obj != null){
			_mine_friendpoint_obj.SetActive(true);
			NGUITweenUtility.Play(_mine_friendpoint_tweens, "change");
			while(NGUITweenUtility.IsPlaying(_mine_friendpoint_tweens, "change")){
				yield return 0;
			}
		}
	}
	
	public void RebootPanel(){
		// Turning the panel off and on in the same frame makes NGUI run its enable handling again.
		_ui_panel.enabled = false;
		_ui_panel.enabled = true;
	}
	
	public void updateButtonPlacemet(int placement_type = -1){
		if(placement_type < 0){
			placement_type = LocalSaveData.Instance.craneCtrlOption_.getButtonPlacement();
		}
		
		// Lerp maps the option 0, 1 and 2 to a spacing of 135, 116.5 and 98. Lerp clamps its
		// factor, so values above 2 stay at 98. The default of -1 reads the saved option instead.
		float dist = Mathf.Lerp(135f,98f,(float)placement_type / 2f);	//ボタン配置の間隔
		
		_left_button_trans.localPosition = dist * Vector3.left;
		_right_button_trans.localPosition = dist * Vector3.right;
	}
	
	public IEnumerator ChangeFeverDisplay(int disp_stop_turn){
		// A repeated value does nothing. A change between two positive counts only updates the
		// label.
		if(_displaying_stop_turn == disp_stop_turn){
			yield break;
		}
		
		if(disp_stop_turn > 0){
			if(_displaying_stop_turn_label != null){
				_displaying_stop_turn_label.text = disp_stop_turn.ToString();
			}
			
			// The swap animations play only on the change from 0 to a positive count.
			if(_displaying_stop_turn == 0){
				//非表示>表示 アニメ
				NGUITweenUtility.Play(_tweens,"f_out");
				NGUITweenUtility.Play(_tweens,"s_in");
				NGUITweenUtility.Play(_tweens,"s_action");
			}
			
			_displaying_stop_turn = disp_stop_turn;
		}else if(_displaying_stop_turn > 0){
			// The count is set to 0 before the wait, so a call made during the 0.2 s pause sees
			// the gauge as already hidden.
			_displaying_stop_turn = 0;
			if(_displaying_stop_turn_label != null){
				_displaying_stop_turn_label.text = _displaying_stop_turn.ToString();
				yield return new WaitForSeconds(0.2f);
			}
			
			//表示>非表示 アニメ
			NGUITweenUtility.Play(_tweens,"s_out");
			NGUITweenUtility.Play(_tweens,"f_in");
			// The looping stop-turn action is paused rather than reversed.
			NGUITweenUtility.Pause(_tweens,"s_action");
		}
	}
}
