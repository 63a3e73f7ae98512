/*
 * Shows a scrollable help popup whose body is a table of label entries or label-plus-icon entries.
 * Initialize must run first: it caches the large-layout widgets, creates the entry list and loads
 * the two entry prefabs into static fields shared by every instance. Callers then set the title
 * and add entries. AppearPopUp shows the window, lays out the table again and plays the "in"
 * tweens, and DisapperPopUp plays "out", destroys every entry and hides the window. Both block
 * input while they animate, and the OK button only forwards to the callback set by SetButtonCB_Ok.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class MenuParts_HelpWindow : MenuPartsBase
{
	/*
	============================================================================
	共通処理系
	============================================================================
	*/
	public delegate void ButtonCB();

	/*
	============================================================================
	内部構造系
	============================================================================
	*/
	private class helpData
	{
		/// <summary>
		/// For text-only entries labelName_ and texture_ stay null, and SetHelpData relies on that
		/// to skip the name label.
		/// </summary>
		public GameObject	objRoot_ = null;
		public UILabel		label_ = null;
		public UILabel		labelName_ = null;
		public UITexture	texture_ = null;
	}

	/*
	============================================================================
	内部変数系
	============================================================================
	*/
	private Transform							transform_;

	// ボタン用コールバック
	private ButtonCB							buttonCB_Ok = null;

	// 自分で持ってるアニメーション制御用コンポーネント
	private UITweener[]							tweens_;
	private UITweener[]							tweenFade_;

	// ボタンのゲームオブジェクト
	private GameObject							buttonObject_ = null;
	private UILabel								labelButtonText_;

	// タイトル用ラベル
	private UILabel								labelTitle_;

	// 大きいヘルプで使うテキスト
	private UILabel								labelText_;
	private UIScrollView						scrollMainText_;
	private UITable								tableMainText_;

	// ヘルプデータのリスト
	private List<helpData>						helpDataList_;

	// ヘルプデータから生成するゲームオブジェクト
	private static GameObject				objPrefabsLabelObject_;
	private static GameObject				objPrefabsLabelAndTexObject_;

	/*
	============================================================================
	ヘルプデータ系
	============================================================================
	*/
	// ヘルプデータを生成するルーチン
	private helpData CreateHelpData( string text, string texturePathName = "", string textTitle = "" )
	{
		// Before the entry is added, the root is named from the list's current count, so the name
		// equals the entry's index padded to three digits, e.g. index 2 gives "002", and the entry
		// is parented under the table.
		helpData ret = new helpData();
		GameObject objRoot;	
		// An empty texture path selects the plain label prefab, and any other path selects the
		// prefab with icon and name label.
		if( texturePathName == string.Empty )
		{
			// テキスト単品の場合
			objRoot = Instantiate( objPrefabsLabelObject_ ) as GameObject;

			ret.objRoot_ = objRoot;
			ret.label_ = ret.objRoot_.GetComponent<UILabel>();
			ret.texture_= null;
			ret.labelName_ = null;
		}
		else
		{
			// テキスト＋テクスチャの場合
			objRoot = Instantiate( objPrefabsLabelAndTexObject_ ) as GameObject;
			Transform trn = objRoot.transform;

	 		ret.objRoot_ = objRoot;
			ret.label_ = trn.FindChild("Menu_Help_Label").GetComponent<UILabel>();
			ret.texture_ = trn.FindChild("Icon").GetComponent<UITexture>();
			ret.labelName_ = trn.FindChild("Menu_Help_ItemName").GetComponent<UILabel>();
		}

		// ネームは関係なし
		objRoot.name = helpDataList_.Count.ToString( "000" );

		//  内容に記入
		SetHelpData( ret, text, texturePathName, textTitle );

		// 親を設定
		Utility.setParent( ret.objRoot_, tableMainText_.transform, true );

		return ret;
	}

	private void SetHelpData( helpData helpData, string text, string texturePathName = "", string textTitle = "" )
	{
		if( texturePathName == string.Empty )
		{
			// テキスト単品の場合
			helpData.label_.text = text;
		}
		else
		{
			// テキスト＋テクスチャの場合
			helpData.label_.text = text;
			// The path is resolved by Resources.Load, relative to a Resources folder.
			helpData.texture_.mainTexture = Resources.Load<Texture>( texturePathName );
			helpData.labelName_.text = textTitle;
			helpData.labelName_.ResizeCollider();
		}

		// コライダーの更新
		helpData.label_.ResizeCollider();

		// コライダーのサイズ修正
		BoxCollider collider;
		Vector3 size;
		collider = helpData.label_.GetComponent<BoxCollider>();
		size = collider.size;
		// The padding is added after ResizeCollider fits the collider to the text, so a 300×40
		// collider becomes 365×90.
		size.x += 65;
		size.y += 50;
		collider.size = size;

		if( helpData.labelName_ != null )
		{
			collider = helpData.labelName_.GetComponent<BoxCollider>();
			size = collider.size;
			size.x += 65;
			size.y += 50;
			collider.size = size;
		}
	}

	
	/*
	============================================================================
	Parts系固定処理
	============================================================================
	*/
	// 最初に必ず呼ぶ初期化処理
    public override void Initialize()
    {
        // 初期化済みチェック
        if (isInit_ == true) { return; }

		// transform設定
		transform_ = transform;
		
		// 小レイアウトを無効化
	
	
		transform_.FindChild("pos/BG_S").gameObject.SetActive(false);
	
		// 大レイアウトを有効化して、パーツを取得しておく
	
	
		transform_.FindChild("pos/BG_L").gameObject.SetActive(true);
		
		// OKボタン
		buttonObject_ = transform_.FindChild("pos/BG_L/Button_03/Button3").gameObject;
		labelButtonText_ = transform_.FindChild("pos/BG_L/Button_03/Button3/back_text").GetComponent<UILabel>();
		labelButtonText_.text = TextMessage.Instance.getMessage(1330);
		
		// ポップアッパーアニメーション
		tweens_ = NGUITweenUtility.GetTweeners( base.gameObject, string.Empty );
	
	
	
		transform_.FindChild("pos/L_Help").gameObject.SetActive(true);

		labelTitle_ = transform_.FindChild("pos/L_Help/Title_label").GetComponent<UILabel>();

		scrollMainText_ = transform_.FindChild("pos/L_Help/ScrollView").GetComponent<UIScrollView>();
		tableMainText_ = scrollMainText_.transform.FindChild("Draggable").GetComponent<UITable>();
		

		// プレハブ化してるので、センスレベルで含まれるメッセージは解除しておく
		UnityEngine.Object.DestroyImmediate( labelTitle_.GetComponent<SimpleMessageDraw>() );
		// With the SimpleMessageDraw components removed, the button text set right after (message
		// 1328) is the one that stays, replacing message 1330.
		UnityEngine.Object.DestroyImmediate( labelButtonText_.GetComponent<SimpleMessageDraw>() );
		
		// ボタンの名称を上書きする
		labelButtonText_.text = TextMessage.Instance.getMessage(1328);
		
		// ヘルプデータリストを生成する
		helpDataList_ = new List<helpData>();
		// The prefabs are loaded by the first instance that initializes, and later instances reuse
		// them.
		if( objPrefabsLabelObject_ == null )
		{
			objPrefabsLabelObject_ = Resources.Load<GameObject>( "Prefabs/GUI/Menu/Menu_Help_Label" );
		}
		if( objPrefabsLabelAndTexObject_ == null)
		{
			objPrefabsLabelAndTexObject_ = Resources.Load<GameObject>( "Prefabs/GUI/Menu/Menu_Help_ItemLabel" );
		}

        // 初期化済みにする
        isInit_ = true;
    }
	
	// パーツ共通初期化処理
	public override IEnumerator InitializeParts(System.Collections.Hashtable args)
	{
		// 初期化済みチェック(初期化の保険)
		Initialize();
		
		// 自オブジェクトを無効にして
		base.gameObject.SetActive(false);
		
		// ポップアッパー演出はテイクするまで再生しない
		for (int  i = 0; i < tweens_.Length; i++ ){ tweens_[i].enabled = false; }
		
		// ボタンのタップ検知有効に
		Utility.setupButton(buttonObject_, true, eButtonTrigger.Click, this);
		// InitializeParts does not finish until input is enabled again, checking once per frame.
		while (!Input.enable) { yield return 0; }
	}

	// 開く演出用ルーチン処理
	public IEnumerator AppearPopUp()
	{
		// SE再生
		Sound.Instance.playSe( eSe.s_se5 );

		// ユーザー入力を無視
		Input.enable = false;
		// The window is activated before the scroll view and table are reset, so the layout covers
		// entries added while it was hidden.
		base.gameObject.SetActive(true);
                
		// スクロールポジションを再設定
		scrollMainText_.ResetPosition();
		tableMainText_.Reposition();
		
		NGUITweenUtility.Play(tweens_, "in");
		// Input stays disabled until every "in" tween has finished.
		while (NGUITweenUtility.IsPlaying(tweens_, "in")) { yield return null; }
		
		// ユーザー入力を許可
		Input.enable = true;
	}

	// 閉じる演出ルーチン処理
	public IEnumerator DisapperPopUp()
	{
		// ユーザー入力を無視
		Input.enable = false;
		
		// ポップアッパー演出の終了待ち        
		NGUITweenUtility.Play(tweens_, "out");
		while (NGUITweenUtility.IsPlaying(tweens_, "out")) { yield return null; }

		// ゲームオブジェクトを削除する
		if( helpDataList_ != null && helpDataList_.Count > 0 )
		{
			// Destroying the roots and clearing the list lets the next SetWindowMainText call add
			// a main text again.
			foreach( helpData help in helpDataList_ )
			{
				Destroy( help.objRoot_ );
			}
			helpDataList_.Clear();
		}

		// 自オブジェクトを無効化
		base.gameObject.SetActive(false);

		// ユーザー入力を許可
		Input.enable = true;
	}

	// 表示用テキストを送る
	// タイトル用ラベルのテキストを設定
	public void SetWindowTitleText ( string text )
	{
		labelTitle_.text = text;
	}

	// 大ヘルプのテキスト部分を記入
	public void SetWindowMainText( string text )
	{
		// Only the first main text is kept, and later calls do nothing until DisapperPopUp clears
		// the list. Initialize must have run, or the list and table are missing.
		if( helpDataList_.Count == 0 )
		{
			helpDataList_.Add( CreateHelpData( text ) );
		}
	}

	public void SetWindowMainTextAttachTexture( string text, string texPath, string textTitle )
	{
		// Always appends, so entries appear in call order after any main text.
		helpDataList_.Add( CreateHelpData( text, texPath, textTitle ) );
	}

	/*
	============================================================================
	NGUI用Callback関数
	============================================================================
	*/
	// 決定ボタン
	private void OnClick_Button3()
	{
		// With no callback set, clicking OK does nothing.
		if( buttonCB_Ok != null )
		{
			buttonCB_Ok();
		}
	}

	// ドラッグ終了
	private void OnDragFinish()
	{
		Sound.Instance.playSe( eSe.c_se1 );
	}

	/*
	============================================================================
	コールバック用Set関数系
	============================================================================
	*/
	public void SetButtonCB_Ok( ButtonCB method )
	{
		buttonCB_Ok = method;
	}

	/*
	============================================================================
	Parts系終了処理
	============================================================================
	*/
	public override void FinalizeParts()
	{
		// アニメーションしてたら止める
		for( int i=0;i<tweens_.Length;i++)
		{
			// Each tween is reset before it is disabled, so the next "in" plays from its start.
			tweens_[i].ResetToBeginning();
			tweens_[i].enabled = false;
		}
	
		// 自オブジェクトを無効化
		base.gameObject.SetActive( false );
    }
}
