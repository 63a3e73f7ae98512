/*
 * Shows the grade-up result panel for a base unit and its material units. Initialize caches child
 * objects found by fixed path names, and InitializeParts hides the panel and waits until global
 * input is enabled. StartPowerUpScene fills the icons and loads the large image while input is
 * off, then shows the panel and starts two coroutines: one hides the skip button after the current
 * animation state's length, the other calls the registered skip callback on a click.
 * EndPowerUpScene stops both coroutines and hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//
// メニューパーツ グレードアップ画面
public class MenuParts_MonsterPowerUpScene : MenuPartsBase
{
	public delegate void ButtonCB() ;
	
	private GameObject		objPowerUpNormal_ = null ;
	private GameObject		objPowerUpSuccess_ = null ;
	
	// 親Transform
	private Transform					transform_ = null ;

	private UITexture					texBaseMonsterImage_ = null ;
	private UISprite[]					spriteMatUnitIcon_ = null ;
	private UISprite					spriteBaseUnitIcon_ = null ;
	
	// ボタン構成のコールバック
	private ButtonCB		buttonCB_SkipButton = null ;

	private UILabel							labelButton_ = null ;
	
	private GameObject							objButton_ = null ;
	
	//
	// 初期化
	//
	public override void Initialize()
	{
		// Repeat calls are no-ops, because the flag is set only after every lookup has run.
		if( isInit_ == true )
			return ;
		
		transform_ = transform ;
		
		objPowerUpNormal_ = transform_.FindChild( "nomal" ).gameObject ;
		objPowerUpSuccess_ = transform_.FindChild( "success" ).gameObject ;

		spriteMatUnitIcon_ = new UISprite[ 5 ] ;
		
		spriteBaseUnitIcon_ = transform_.FindChild( "bg/origin/img" ).GetComponent< UISprite >() ;
		for( int i = 0; i < spriteMatUnitIcon_.Length; ++i )
			spriteMatUnitIcon_[ i ] = transform_.FindChild( ( i + 1 ).ToString( "00" ) + "/img" ).GetComponent< UISprite >() ;
		
		texBaseMonsterImage_ = transform_.FindChild( "bg/origin/img_l" ).GetComponent< UITexture >() ;

		labelButton_ = transform_.FindChild("Skip_Button/Label").GetComponent<UILabel>();
		
		objButton_ = transform_.FindChild( "Skip_Button" ).gameObject ;
		Utility.setupButton( objButton_, true, eButtonTrigger.Click, this ) ;
		
		isInit_ = true ;
	}
	
	//
	//「パーツの初期化」
	//
	public override IEnumerator
	InitializeParts( Hashtable args )
	{
		Initialize() ;
		
		gameObject.SetActive( false ) ;
		
		while( Input.enable == false )
		{
			yield return 0 ;
		}
	}
	
	// Scene開始
	public IEnumerator
	StartPowerUpScene( Param.UserUnit baseUnit, Param.UserUnit[] matUnits, bool isSuccess )
	{
		Input.enable = false ;
		
		if( isSuccess == true )
		{
			objPowerUpSuccess_.SetActive( true ) ;
			objPowerUpNormal_.SetActive( false ) ;
		}
		else
		{
			objPowerUpSuccess_.SetActive( false ) ;
			objPowerUpNormal_.SetActive( true ) ;
		}
		
		objButton_.SetActive( true ) ;

		// Slots past the number of material units have their parent hidden; with two materials,
		// slots 01 and 02 show and 03 to 05 hide, and a sixth material would never be shown.
		for( int i = 0; i < spriteMatUnitIcon_.Length; ++i )
		{
			if( i < matUnits.Length )
			{
				MenuManager.unitAtlasManager_.SettingUnitSprite( matUnits[ i ].m_unit_id, spriteMatUnitIcon_[ i ] ) ;
				spriteMatUnitIcon_[ i ].MakePixelPerfect() ;
				spriteMatUnitIcon_[ i ].transform.parent.gameObject.SetActive( true ) ;
			}
			else
				spriteMatUnitIcon_[ i ].transform.parent.gameObject.SetActive( false ) ;
		}

		MenuManager.unitAtlasManager_.SettingUnitSprite( baseUnit.m_unit_id, spriteBaseUnitIcon_ ) ;
		spriteBaseUnitIcon_.MakePixelPerfect() ;

		// モンスター画像 読み込み
		yield return Loader.Instance.load(
						"_Outside/Texture/MonsterImage/m" + baseUnit.m_unit_id.ToString("D5"),
						delegate(Texture2D t) { texBaseMonsterImage_.mainTexture = t ; } ) ;
		
		texBaseMonsterImage_.MakePixelPerfect() ;
		
		// The panel becomes active only after the texture has loaded; it must be active before
		// StartCoroutine below, since Unity cannot start coroutines on an inactive object.
		gameObject.SetActive(true);

		labelButton_.text = TextMessage.Instance.getMessage(3350);
		
		Input.enable = true;
		
		// Both coroutines are started by string name so that EndPowerUpScene can stop them by the
		// same names.
		StartCoroutine( "WaitAnimationEndRoutine" ) ;
		StartCoroutine( "SkipRoutine" ) ;
	}

	IEnumerator SkipRoutine()
	{
		yield return StartCoroutine( Utility.clickCoroutine() ) ;
		OnClick_Skip_Button() ;
	}
	
	IEnumerator WaitAnimationEndRoutine()
	{
		// Waiting one frame lets the Animator enter the state started by activation before its
		// length is read.
		yield return null ;
		
		Animator animator = gameObject.GetComponent<Animator>();
		yield return new WaitForSeconds( animator.GetCurrentAnimatorStateInfo(0).length );
		
		objButton_.SetActive( false ) ;
	}
	
	// Scene終了
	public IEnumerator
	EndPowerUpScene()
	{
		Input.enable = false ;
		
		StopCoroutine( "WaitAnimationEndRoutine" ) ;
		StopCoroutine( "SkipRoutine" ) ;
		
		gameObject.SetActive( false ) ;
		
		Input.enable = true ;
		
		yield break ;
	}
	
	//
	// スキップボタン押下時、設定されたコールバックを呼び出す
	private void OnClick_Skip_Button()
	{
		// If no callback was set, a skip click does nothing.
		if( buttonCB_SkipButton != null )
			buttonCB_SkipButton() ;
	}
	
	public void SetButtonCB_SkipButton( ButtonCB method )
	{
		buttonCB_SkipButton = method ;
	}
	
	//
	// 解放
	//
	public override void FinalizeParts()
	{
	}
}
