/*
 * Repeats the resource-update check until WWWManager reports no error, then builds the download
 * screen and starts two independent coroutines. execute runs the full download, loads parameters
 * and settings, and requests the move to the Menu part, while tapCheck lets the player drop a
 * crane during the wait. Update drives the gauge, percent and remaining-time labels from
 * ResourceManager's static progress values until bDownloadEnd_ is set. catchDown steps
 * enumCraneState_ through DOWN, CATCH and UP and back to NORMAL, the only state in which a tap
 * starts a drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リソースダウンロード.
/// </summary>
public class Part_ResourceDL : PartBase
{
	public enum eCraneState
	{
		CraneState_NULL,			// 選択されていない

		CraneState_INITIAL,			// 準備前
		CraneState_NORMAL,			// 移動
		CraneState_DOWN,			// 下降
		CraneState_CATCH,			// キャッチ
		CraneState_UP,				// 上昇
		CraneState_THROW,			// 手放し
		CraneState_FINISH,			// 終了
	}

	#region field
	/// <summary>1秒間で何バイト遅てもゲージを減らさないためのダウンロード基準レート</summary>
	private const int BASE_Bps = 1024 * 256;

	private UILabel		labelPrecent_	= null;
	private UILabel		labelTime_		= null;
	private TextMessage textMsg_		= null;
	private ResourceManager resMng_		= null;
	private UISlider	gauge_			= null;
	private bool		bDownloadEnd_	= false;

	private GameObject logo_ = null;

	private Crane crane_ = null;
	private DL_Crett crett_ = null;
	/// <summary>
	/// Starting at NORMAL means taps are accepted as soon as tapCheck's loop runs; only catchDown
	/// changes this value.
	/// </summary>
	private eCraneState enumCraneState_ = eCraneState.CraneState_NORMAL;

	private int getCount_ = 0;

	#region IFParameter
	private System.Collections.Hashtable args_;
	#endregion

	#endregion


	#region factory method
	public override IEnumerator setup(Hashtable args)
	{
		resMng_ = ResourceManager.Instance;
		WWWManager WWWmng = WWWManager.Instance;

		// リソース更新の確認が完了するまで、通信エラー時はリトライし続ける
		do{
			this.partManager.showLoadingIcon(true, true);
			yield return resMng_.StartCoroutine(resMng_.checkUpdateFiles());
			this.partManager.showLoadingIcon(false, true);
		}while(WWWmng.getError() < 0);

		GameObject bg = Instantiate(Resources.Load("Prefabs/GUI/Menu/Panel_MenuBg")) as GameObject;
		Utility.setParent (bg, this.uiRoot.transform, true);

		GameObject ui = Instantiate(Resources.Load("Prefabs/GUI/Title/Panel_ResourcesDL")) as GameObject;
		Utility.setParent( ui, this.uiRoot.transform, true );
		Transform uiTrans = ui.transform;

		labelPrecent_	= uiTrans.Find ("DL_Status/02_Percent").GetComponent<UILabel>();
		labelTime_		= uiTrans.Find ("DL_Status/03_Time"  ).GetComponent<UILabel>();
		gauge_			= uiTrans.Find ("DL_Status/Gauge"    ).GetComponent<UISlider>();

		// クレーン生成
		var objCrane = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Title/ResourcesDL_crane001")) as GameObject;
		Utility.setLayerChildAll(objCrane, "NGUIFrontUI");
		crane_ = objCrane.GetComponent<Crane>();
		// 算出パラメータ作成
		CalcedUserCraneParam calcedParam = new CalcedUserCraneParam();
		calcedParam.calced_hp          = 800;
		calcedParam.calced_def         = 0;
		calcedParam.calced_recovery    = 100;
		calcedParam.calced_catch       = 260;
		calcedParam.calced_lift_power  = 120;
		calcedParam.calced_weight      = 1000;
		calcedParam.calced_power       = 260;
		crane_.Initialize( 1, calcedParam, uiTrans.Find("MiniGame/Root_crane001"), null, null );


		logo_ = Instantiate(Resources.Load("Prefabs/GUI/Title/GetNum_Logo")) as GameObject;
		Utility.setParent( logo_, uiTrans.Find("MiniGame/Root_GetNum_Logo"), false );
		// The logo stays hidden until addGetCount first runs.
		logo_.SetActive(false);

		GameObject crett = Instantiate(Resources.Load("Prefabs/GUI/Title/ResourcesDL_Crett_01")) as GameObject;
		Utility.setParent( crett, uiTrans.Find("MiniGame/Root_ResourcesDL_Crett"), false );
		crett_ = crett.AddComponent<DL_Crett>();

		textMsg_		= TextMessage.Instance;
		bDownloadEnd_	= false;

		getCount_ = 0;
		args_ = args;
		// The download does not wait for the mini-game, and the crane loop never ends on its own.
		StartCoroutine(execute());
		StartCoroutine( tapCheck() );


		yield break;
	}

	IEnumerator execute()
	{
		//リソースのダウンロード待ち
		Coroutine c = StartCoroutine( resMng_.downloadAll() );

		// The download is started before this wait, so waiting for Input.enable only delays the
		// completion steps.
		while( ! Input.enable ){
			yield return 0;
		}

		yield return c;


		bDownloadEnd_ = true;

		// Update returns early once bDownloadEnd_ is true, so the final 100 percent and zero time
		// must be written here.
		gauge_.value = 1;
		int intPercent = (int) (gauge_.value * 100);
		labelPrecent_.text = textMsg_.castCtrlCode( textMsg_.getMessage( 201001 ), 1, intPercent.ToString() );

		int intSecond = 0;
		labelTime_.text = textMsg_.castCtrlCode( textMsg_.castCtrlCode( textMsg_.getMessage( 201002 ),
				1, ( intSecond / 60 ).ToString() ), 2, ( intSecond % 60 ).ToString() );

		//パラメータ設定
		yield return StartCoroutine( this.resMng_.loadParameter() );
		// 設定情報読み込み
		yield return StartCoroutine (SettingData.load());

		partManager.requestTransition( PartManager.ePart.Menu, args_ );
	}


	void Update()
	{
		// textMsg_ is assigned near the end of setup, so this guards against running before the
		// labels exist.
		if( textMsg_ == null ) {
			return;
		}

		if( bDownloadEnd_ ) {
			return;
		}

		gauge_.value = Mathf.Clamp01( ResourceManager.progress_rate );

		int intPercent = (int) (gauge_.value * 100);
		labelPrecent_.text = textMsg_.castCtrlCode( textMsg_.getMessage( 201001 ), 1, intPercent.ToString() );

		//秒数を表示するために、bps基準のダウンロードレートを求める
		int intSecond = (int)( (ResourceManager.updating_file_total_size - ResourceManager.updating_file_size_fin) / (float)BASE_Bps + 0.9f );//切り上げ＆小数点省くために+0.9
		labelTime_.text = textMsg_.castCtrlCode( textMsg_.castCtrlCode( textMsg_.getMessage( 201002 ),
				1, ( intSecond / 60 ).ToString() ), 2, ( intSecond % 60 ).ToString() );
	}

	private void addGetCount()
	{
		// The count stops at 99 because only two digit sprites exist.
		if( getCount_ < 99 ) {
			getCount_ ++;
		}
		logo_.SetActive(false);

		UISprite upperNum	= logo_.transform.Find("Scale/01").GetComponent<UISprite>();
		UISprite lowerNum	= logo_.transform.Find("Scale/10").GetComponent<UISprite>();

		// Example: a count of 23 gives ResourcesDL_03 on "Scale/01" and ResourcesDL_02 on
		// "Scale/10".
		upperNum.spriteName = "ResourcesDL_" + (getCount_/1%10).ToString("D2");
		lowerNum.spriteName = "ResourcesDL_" + (getCount_/10%10).ToString("D2");

		upperNum.MakePixelPerfect();
		lowerNum.MakePixelPerfect();

		// The tens digit is hidden for counts below 10.
		lowerNum.gameObject.SetActive( getCount_>=10 );

		logo_.SetActive( true );
	}

	bool b_crane_init_;
	/// <summary>
	/// 動かすためのパラメータ初期化
	/// </summary>
	private void initialize_Crane()
	{
		// If the flag is set, the style change is skipped.
		if( b_crane_init_ ) return;
		//初期ならクレーン移動再開
		CraneActionParameter.SetState( CraneActionParameter.eCraneStyle.Menu );
	}

	/// <summary>
	/// タップのチェック処理
	/// </summary>
	/// <returns></returns>
	IEnumerator tapCheck()
	{
		initialize_Crane();

		while( ! Input.enable ){
			yield return 0;
		}

		// LateUpdate does nothing until this assignment, which happens only after Input.enable
		// turns true.
		joint2_ = crane_.transform.Find( "joint1/joint2" );

		crane_.SetupStart();
		while( true ){
			if( enumCraneState_ == eCraneState.CraneState_NORMAL
			 && Input.GetMouseButtonUp(0) ){
				StartCoroutine( catchDown() );
			}
			yield return null;
		}
	}
	Transform joint2_;
	void LateUpdate()
	{
		if( joint2_ == null ) return;
		//クレーンが動かないように戻してから-Yのちょっとしたところまでアームを下げる
		crane_.transform.localPosition = Vector3.zero;
		Vector3 pos = joint2_.localPosition;
		pos.x = 0.0f;
		if( pos.y > -0.1f ){
			pos.y = -0.1f;
		}
		joint2_.localPosition = pos;
	}

	/// <summary>
	/// 降下
	/// </summary>
	IEnumerator catchDown()
	{
		Sound.Instance.playSe( eSe.b_se4 );
		// The state set before each wait tells tapCheck that a drop is in progress.
		enumCraneState_ = eCraneState.CraneState_DOWN;

		//降下開始(SetupStart)の状態から始める
		crane_.SetupStart();
		//降下完了まで待機する
		yield return StartCoroutine( crane_.Falldown() );

		//クレーンが下がり終わった瞬間から判定なしで掴みモーション開始
		enumCraneState_ = eCraneState.CraneState_CATCH;
		yield return StartCoroutine( crane_.CatchWait() );

		Sound.Instance.playSe( eSe.b_se5 );
		//上昇中にキャッチの当たり判定を実行する
		enumCraneState_ = eCraneState.CraneState_UP;
		yield return StartCoroutine( crane_.Rise() );

		yield return new WaitForSeconds(0.2f);

		//取ってたら取得数を加算して表示します
		if( crett_.bCatch_ ) {
			addGetCount();
		}
		yield return new WaitForSeconds(0.1f);

		// Returning to NORMAL lets the next tap start a new drop.
		enumCraneState_ = eCraneState.CraneState_NORMAL;
		crane_.TurnEnd();
	}
	#endregion
}
