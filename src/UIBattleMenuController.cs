/*
 * Runs the battle pause menu. Initialize looks up the menu, the fade overlay and the labels once,
 * and hides both panels. Appear fills in the labels and plays the "in" tweens. Each button handler
 * plays a click sound and starts a coroutine that first waits for the parent's DisappearMenu
 * before moving to the next screen. The menu panel and the fade overlay hide on their own
 * schedules, and whichever is hidden last also deactivates this root object. FadeAppear and
 * FadeDisappear ramp the overlay alpha over a quarter wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleMenuController : MonoBehaviour {
	#region CONST
	/// <summary>
	/// Message ids for the return button text: 5 is used during normal stages, 15 once the stage
	/// number passes the maximum.
	/// </summary>
	private const int _NORMAL_RETURN_ID   = 5;
	private const int _GIMMICK_RETURN_ID  = 15;
	/// <summary>
	/// The overlay fades over 0.2 seconds and peaks at 0.5 alpha.
	/// </summary>
	private const float _FADE_TIME = 0.2f;
	private const float _FADE_ALPHA = 0.5f;
	#endregion

	#region PRIVATE_VARIABLE
	private Part_Battle	_battle		= null;	// 親

	private GameObject _menuObj				= null;
	private UITweener[]	_tweens				= null;
	private UILabel		_phaseLabel		= null;
	private UILabel		_returnLabel		= null;

	private GameObject	_fadeObj		= null;		// フェード用
	private UISprite	_fadeSprite		= null;
	#endregion

	#region PUBLIC_METHOD
	public void Initialize( Part_Battle battle ){

		_battle = battle;

		_menuObj = transform.FindChild( "Battle_Menu" ).gameObject;
		_tweens = NGUITweenUtility.GetTweeners(
			gameObject,
			string.Empty
		);

		// ボタンのセットアップ
		Utility.setupButton( gameObject , false , eButtonTrigger.Click , this );

		// 最初は非表示にしておく
		_menuObj.SetActive( false );

		// フェードの設定
		_fadeObj = transform.FindChild( "Screen_Fade" ).gameObject;
		_fadeSprite = _fadeObj.GetComponent<UISprite>();
		_fadeObj.SetActive( false );


		// ラベルの取得
		if( _battle._saveData.state != Part_Battle.eState.Mine ){
			// The labels are fetched only outside Mine state, and Appear writes them only under
			// the same condition, so they stay null in Mine.
			_phaseLabel = transform.FindChild( "Battle_Menu/phase_label" ).GetComponent<UILabel>();
		
			_returnLabel = transform.FindChild( "Battle_Menu/Button_Continue/continue_text" ).GetComponent<UILabel>();
		}
			
		// チュートリアル中だったら「あきらめる」のボタンを無効化する
		if( _battle._is_on_tutorial) {
			// Setting the Disabled state only changes how the button looks; turning off the
			// collider below is what stops it from receiving clicks.
			Transform continueObj = transform.FindChild("Battle_Menu/Button_Continue");
			if( continueObj != null )
			{
				// ボタンを取得して無効にする
				UIButton[] buttons = continueObj.GetComponentsInChildren<UIButton>();
				foreach(UIButton btn in buttons) {
					btn.SetState(UIButtonColor.State.Disabled, true);
				}
			
				// コリジョンを無効にする
				continueObj.collider.enabled = false;
			}
		}	
	}

	public void Appear( int stage , int max , bool inGimick ){
		Sound.Instance.playSe( eSe.s_se5 );
		_menuObj.SetActive( true );

		// テキスト変更
		if( _battle._saveData.state == Part_Battle.eState.Quest && stage > max ){
			// エイン関係
			_returnLabel.text = TextMessage.Instance.getMessage( _GIMMICK_RETURN_ID );
			_phaseLabel.text = "～" + _battle._m_quest.name + " ボーナス～";
		}else if ( _battle._saveData.state != Part_Battle.eState.Mine ){
			_phaseLabel.text = "～" + _battle._m_quest.name + "　" + stage + "/" + max + "～";
			_returnLabel.text = TextMessage.Instance.getMessage( _NORMAL_RETURN_ID );
		}

		// Tweenの反映
		NGUITweenUtility.Play( _tweens , "in" );
	}
	#endregion
	
	#region PRIVATE_METHOD
	private  void OnClick_Button_GetItem(){
		Sound.Instance.playSe( eSe.c_se1 );
		StartCoroutine( ButtonGetItem() );
	}

	/// <summary>
	/// Opens the item window only after the menu has finished hiding, so the two windows never
	/// animate at the same time.
	/// </summary>
	private  IEnumerator ButtonGetItem(){

		bool fadeFinish = false;

		yield return StartCoroutine( _battle.DisappearMenu( fadeFinish ) );

		// ウィンドウ出現
		StartCoroutine( _battle.AppearGetItemWindow() );
	}

	private  void OnClick_Button_Continue(){
		Sound.Instance.playSe( eSe.c_se1 );
		StartCoroutine( ButtonContinue() );
	}

	/// <summary>
	/// Waits for the menu to hide, then waits for the parent's give-up handling to finish before
	/// this coroutine ends.
	/// </summary>
	private IEnumerator ButtonContinue(){
		bool fadeFinish = false;

		yield return StartCoroutine( _battle.DisappearMenu( fadeFinish ) );

		// クリアを判定する
		yield return StartCoroutine( _battle.AtQuestGiveup() );
		yield break;
	}

	private  void OnClick_Button_Option(){
		Sound.Instance.playSe( eSe.c_se1 );
		StartCoroutine( OptionContinue() );
	}

	private  IEnumerator OptionContinue(){
		
		bool fadeFinish = false;

		yield return StartCoroutine( _battle.DisappearMenu( fadeFinish ) );
		_battle.AppearOption();
		yield break;
	}

	private void OnClick_Button_Back(){
		Sound.Instance.playSe( eSe.c_se2 );
		StartCoroutine( BackButton() );
	}
	/// <summary>
	/// Hides the menu panel. The root is deactivated here only if the fade overlay is already off;
	/// otherwise FadeDisappear does it.
	/// </summary>
	private IEnumerator BackButton(){

		yield return StartCoroutine( _battle.DisappearMenu( true ) );

		_menuObj.SetActive( false );

		if( ! _fadeObj.activeSelf ){
			gameObject.SetActive( false );
		}
		yield break;
	}

	public IEnumerator FadeAppear(){
		if( ! _fadeObj.activeSelf ){
			_fadeObj.SetActive( true );

			// Fade
			float fadeTime = _FADE_TIME;
			while( fadeTime > 0.0f ){
				fadeTime -= Time.deltaTime;
				if( fadeTime < 0.0f )fadeTime = 0.0f;
				// fadeTime runs from 0.2 down to 0, so alpha rises from 0.5·cos(1.57) ≈ 0 to
				// 0.5·cos(0) = 0.5. At the midpoint (0.1 s left) it is 0.5·cos(0.785) ≈ 0.35.
				_fadeSprite.alpha = _FADE_ALPHA * Mathf.Cos( fadeTime / _FADE_TIME * 1.57f );
				yield return 0;
			}
		}
		yield break;
	}

	public IEnumerator FadeDisappear(){
		if( _fadeObj.activeSelf ){

			// Fade
			float fadeTime = _FADE_TIME;
			while( fadeTime > 0.0f ){
				fadeTime -= Time.deltaTime;
				if( fadeTime < 0.0f )fadeTime = 0.0f;
				// This is the mirror of FadeAppear: sin falls from about 1 to 0, so alpha drops
				// from 0.5 to 0 and passes ≈0.35 at the midpoint.
				_fadeSprite.alpha = _FADE_ALPHA * Mathf.Sin( fadeTime / _FADE_TIME * 1.57f );
				yield return 0;
			}
			_fadeObj.SetActive( false );
		}



		// The root is deactivated only once the menu panel is also inactive, matching the check in
		// BackButton.
		if( ! _menuObj.activeSelf ){
			gameObject.SetActive( false );
		}
		yield break;
	}

	public IEnumerator Disappear(){
		// Lets any tween already running, such as the "in" group, finish first so that "out" does
		// not start on top of it.
		while (NGUITweenUtility.IsPlaying(_tweens, string.Empty))
		{
			yield return 0;
		}

		// Tweenを反映させる
		NGUITweenUtility.Play( _tweens , "out" );

		while (NGUITweenUtility.IsPlaying(_tweens, string.Empty))
		{
			yield return 0;
		}

	}
	#endregion
}
