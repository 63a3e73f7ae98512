/*
 * Shows a pop-up that describes a step-up gacha, with a banner and one text label per step.
 * Initialize looks up the banner texture, the scrolling label table and the close button once.
 * InitializeParts then hides the window with its tweens disabled. AppearPopUp loads the banner,
 * fills the table from the step settings, shows the window and its fade, and plays the "in" and
 * "b_in" tweens, with Input.enable off until they finish. DisapperPopUp plays the out tweens,
 * hides everything and destroys the labels, so each appearance starts with an empty table. A close
 * click stops running coroutines, calls the stored callback, and closes the window itself only in
 * auto-close mode.
 */
using UnityEngine;
using System.Collections;

// =============================================================================
// ステップアップガチャ詳細説明ウィンドウ
// =============================================================================
public class MenuParts_StepUpGachaDetailWindow : MenuPartsBase
{
	public delegate void	ButtonCB();

	private	Transform		transform_ = null;

	// ボタンコールバック
	private	ButtonCB		buttonCB_CloseButton = null;

	// オブジェクトパーツ
	private	UITweener[]		tweens_;
	private	GameObject		buttonObject_;
	private GameObject		objFade_;

	private GameObject		detailLabelPrefab_;

	private UITexture		gachaBannerTex_;

	private UIScrollView	labelScrollView_;
	private UITable			labelTable_;

	// ボタン押下と同時に閉じる
	private bool			bAutoClose_;

	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	public override void Initialize()
	{
		if ( isInit_ )	return;

		transform_ = this.transform;
		// The label prefab is loaded once here and instantiated once per step setting in
		// AppearPopUp.
		detailLabelPrefab_ = Resources.Load( "Prefabs/GUI/Menu/Menu_Help_Label" ) as GameObject;


		buttonObject_			= transform_.FindChild( "pos/BG_L/Button_03/Button3" ).gameObject;
		objFade_				= transform_.FindChild( "pos/Screen_Fade" ).gameObject;

		// The fade object is switched on only around the tweener and scroll view lookups, and then
		// stays off until AppearPopUp shows it.
		objFade_.SetActive( true );
		tweens_ = NGUITweenUtility.GetTweeners( this.gameObject, "" );
		labelScrollView_		= transform_.FindChild( "pos/L_Help/ScrollView" ).GetComponent<UIScrollView>();
		labelTable_			= labelScrollView_.transform.FindChild( "Draggable" ).GetComponent<UITable>();
		objFade_.SetActive( false );

		gachaBannerTex_			= transform_.FindChild( "pos/Gacha_Banner_Tex" ).GetComponent<UITexture>();

		// Only this one button is wired, and this happens once because of the isInit_ guard above.
		Utility.setupButton( buttonObject_, true, eButtonTrigger.Click, this );

		isInit_ = true;
	}

	//-----------------------------
	// 初期化(クラス時)
	//-----------------------------
	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		this.gameObject.SetActive(false);
		objFade_.SetActive(false);
		for( int i = 0; i < tweens_.Length; i++ )
		{
			tweens_[i].enabled = false;
		}

		yield break;
	}


	public IEnumerator AppearPopUp( string banner_image_name,  Param.UserStepGachaData stepUpInfo, bool bAutoClose = false )
	{
		Sound.Instance.playSe( eSe.s_se5 );

		bAutoClose_ = bAutoClose;
		// In auto-close mode any callback set earlier is dropped, so a click only plays the close
		// sound and hides the window.
		if( bAutoClose_ ) buttonCB_CloseButton = null;

		Input.enable = false;

		if( gachaBannerTex_ != null )
		{
			string path = "_Outside/Texture/Gacha_Banner/";
			// Waiting for the load keeps the window hidden until the banner arrives. A null
			// texture leaves the previously shown banner in place.
			yield return Loader.Instance.load<Texture2D>( path+banner_image_name, 
				(tex) =>
				{ 
					if( tex != null ) gachaBannerTex_.mainTexture = tex;
				} );
		}

		if( stepUpInfo != null && stepUpInfo.step_gacha_setting != null )
		{
			Transform uiTableTrans = labelTable_.transform;

			for( int i = 0; i < stepUpInfo.step_gacha_setting.Length; i++ )
			{
				// A label is added for each step setting. Nothing is removed here, so it relies on
				// DisapperPopUp having cleared the previous labels.
				GameObject labelObj = GameObject.Instantiate( detailLabelPrefab_ ) as GameObject;
				Utility.setParent( labelObj, uiTableTrans );

				UILabel label = labelObj.GetComponent<UILabel>();
				SimpleMessageDraw smd = label.GetComponent<SimpleMessageDraw>();
				if (smd!=null)
				{
					// The SimpleMessageDraw component is removed when present, before the text is
					// assigned below.
					GameObject.Destroy(smd);
				}
				// Zero-padded names keep name order equal to step order. For example, step 2
				// becomes "0000002" and step 12 becomes "0000012", so step 12 still sorts after
				// step 2.
				label.name = i.ToString("D7");
				label.alignment = NGUIText.Alignment.Center;

				label.text = MenuPartsUtility.MakeStepUpGachaDetailText( stepUpInfo.step_gacha_setting[i].info_message_id, stepUpInfo.step_gacha_setting[i], (CommonDefine.Gacha_Type)stepUpInfo.gacha_type );
			}
			labelTable_.repositionNow = true;
			// One frame passes so that the table can lay out the new labels before the scroll view
			// is reset and the colliders are resized below.
			yield return null;
		}
		// アクティブにする
		this.gameObject.SetActive(true);
		objFade_.SetActive(true);

		if( stepUpInfo != null )
		{
			labelScrollView_.ResetPosition();
			UIWidget[] widgets = labelTable_.GetComponentsInChildren<UIWidget>();
			if( widgets != null )
			{
				foreach( UIWidget w in widgets )
				{
					// ResizeCollider fits each collider to its widget, and then its height grows
					// by 50 units. For example, a height of 30 becomes 80.
					w.ResizeCollider();
					BoxCollider collider = w.GetComponent<BoxCollider>();
					Vector3 collsize = collider.size;
					collsize.y += 50.0f;
					collider.size = collsize;
				}
			}
		}

		NGUITweenUtility.Play( tweens_, "in" );
		NGUITweenUtility.Play( tweens_, "b_in" );

		// Input is re-enabled only after both tween groups have stopped.
		while (NGUITweenUtility.IsPlaying(tweens_, "in") || NGUITweenUtility.IsPlaying(tweens_, "b_in"))
		{
			yield return null;
		}

		Input.enable = true;
	}

	public IEnumerator DisapperPopUp()
	{
		Input.enable = false;

		NGUITweenUtility.Play( tweens_, "out" );
		NGUITweenUtility.Play( tweens_, "b_out" );

		while (NGUITweenUtility.IsPlaying(tweens_, "out") || NGUITweenUtility.IsPlaying(tweens_, "b_out"))
		{
			yield return null;
		}
		objFade_.SetActive(false);
		this.gameObject.SetActive(false);

		Transform uiTableTrans = labelTable_.transform;
		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop visits every label.
		for( int i = 0; i < uiTableTrans.childCount; i++ )
		{
			Transform child = uiTableTrans.GetChild(i);
			GameObject.Destroy( child.gameObject );
		}

		Input.enable = true;
	}

	// ステップアップガチャ詳細説明・閉じるボタン
	private void OnClick_Button3()
	{
		// Stops any AppearPopUp or DisapperPopUp still running on this component before the click
		// is handled.
		StopAllCoroutines();

		if( buttonCB_CloseButton != null )
			buttonCB_CloseButton();

		if( bAutoClose_ )
		{
			Sound.Instance.playSe( eSe.c_se1 );
			StartCoroutine( DisapperPopUp() );
		}
	}

	//-----------------------------
	// ボタンコールバック
	//-----------------------------
	public void SetButtonCB_CloseButton( ButtonCB method )		{ buttonCB_CloseButton = method; }

	//-----------------------------
	// 終了(クラス時)
	//-----------------------------
	public override void FinalizeParts()
	{
		// アニメーションは初期位置
		for( int a=0; a<tweens_.Length; a++ )
		{
			// Tweens are rewound and disabled so the next appearance starts from their first
			// frame.
			tweens_[a].ResetToBeginning();
			tweens_[a].enabled = false;
		}

		this.gameObject.SetActive(false);
	}
}
