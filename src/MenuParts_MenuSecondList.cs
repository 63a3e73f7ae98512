/*
 * Builds a list of tips, one for each message id passed in args under "message_IDs", each labelled
 * with that message's text, and reports a clicked tip's message id through the choice callback.
 * Initialize creates the tips hidden and gathers the tweens. StartList shows every tip and plays
 * the "in" tweens, and EndList plays the "out" tweens. Both turn Input.enable off until their
 * tweens stop. ResetList, also run by FinalizeParts, destroys the tips and clears isInit_ so that
 * the next Initialize can rebuild from new args.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//--
//-- 外部から使用可能な2nd List実装. ゲームで使用する場合はこちらを使用すること.
//--
public class MenuParts_MenuSecondList : MenuPartsBase {

	//スライドする時の、リストひとつあたりのインターバル
	private const float LIST_SLIDE_IN_INTERVAL_TIME = 0.0375f;

	private const float ONPRESS_ENABLE_TIME_ = 0.5f;

	//リストのひとつひとつのデータ
	public class TipData{
		public GameObject objFriendTipRoot_;
		public int messageId_;
		public UILabel labelText_;
	};
    
    //コールバック
	public delegate void ButtonCB_ChoiceList(int selectTipMessageId);

    /*----------------------------------------------------------------------------------------------*/
	private Transform transform_;
	private UIScrollView listScrollView_;
	private UIGrid gridScrollDraggable_;
    private ButtonCB_ChoiceList buttonCB_ChoiceList;
	private UITweener[] tweens_;		//Animationさせるパーツのリスト

	private TipData[] listTipData_;
	
	/// <summary>
	/// The label comes from the child "pos/Label". The tip is created inactive and stays hidden
	/// until StartListSlideInAnimation turns it on.
	/// </summary>
	private TipData CreateTipData(GameObject objTipRoot ,int messageId){
		TipData tipData = new TipData ();
		
		Transform tagTrans;
		tagTrans = objTipRoot.transform;
		
		tipData.objFriendTipRoot_ = objTipRoot;
		
		tipData.labelText_ = tagTrans.FindChild("pos/Label").GetComponent<UILabel> ();
		tipData.labelText_.text = TextMessage.Instance.getMessage (messageId);
        tipData.messageId_ = messageId;
		
		tipData.objFriendTipRoot_.SetActive (false);
        
        Utility.setupButtonWithArgument(tipData.objFriendTipRoot_, true, eButtonTrigger.Click, this, null);        

		return tipData;
	}
	
    /*----------------------------------------------------------------------------------------------*/
	// 最初のフレームの開始直前に１回呼ばれる
	public void Initialize(Hashtable args)
	{
		if (isInit_) return;
        	
	    GameObject tipPrefab_;
	    transform_ = this.transform;
	    tipPrefab_ = Resources.Load("Prefabs/GUI/Menu/Menu_2nd_Category_Tip") as GameObject;
	    
		
		gridScrollDraggable_ = transform_.FindChild ("ScrollView/Draggable").GetComponent<UIGrid> ();
		listScrollView_ = transform_.FindChild ("ScrollView").GetComponent<UIScrollView> ();
		// The tweens are collected once here. Later, Play and IsPlaying pick them out by the group
		// names "in" and "out".
		tweens_ = NGUITweenUtility.GetTweeners (transform_, "");


        //--
		NGUITweenUtility.Stop( tweens_, "" );
		
        //--
        if (args.ContainsKey("message_IDs"))
        {
            int[] messageIDs;
            // The value must be an int[], because any other type makes this cast throw. Without
            // the key, no tips are created and listTipData_ keeps its previous value.
            messageIDs = (int[])args["message_IDs"];

            // 値が収まっている振りをして、内部の配列を作っている悪い感じ
            listTipData_ = new TipData[messageIDs.Length];

            GameObject tip_bj;
            for (int i = 0; i < messageIDs.Length; i++)
            {
                tip_bj = GameObject.Instantiate(tipPrefab_) as GameObject;
                listTipData_[i] = CreateTipData(tip_bj, messageIDs[i]);
                Utility.setParent(tip_bj, gridScrollDraggable_.transform , true);
            }
        }

		//グリッドの位置の初期化
		gridScrollDraggable_.Reposition ();
		listScrollView_.ResetPosition();

        isInit_ = true;

	}

    public override IEnumerator InitializeParts(Hashtable args)
    {
        Initialize(args);

        while (Input.enable == false)
        {
            yield return 0;
        }

    }
	
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	//-- Desc: リストのすべてを表示するアニメーション.
	//-- Description:
	//-- 	すべてのリストを一気に表示するアニメーション.
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	private IEnumerator StartListSlideInAnimation(){
        // Input stays off until the "in" tweens stop, checked once per frame. The null check lets
        // this run when no tips were built.
        Input.enable = false;
        

        //リストすべてを一気に表示する.
		if (listTipData_ != null)
		for (int i = 0; i < listTipData_.Length; ++i){
			listTipData_[i].objFriendTipRoot_.SetActive (true);
		}
		
		// Layout and scroll position are set again because the tips have only just become active.
		gridScrollDraggable_.Reposition ();
		listScrollView_.ResetPosition();
		
		//Animation再生.
		NGUITweenUtility.Play (tweens_, "in");
		
		//Animationが終了するまで待つ.
		while (NGUITweenUtility.IsPlaying(tweens_, "in")) {
			yield return null;
		}

        Input.enable = true;
    }

	
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	//-- Desc: リストを消去する前実行されるアニメーション.
	//-- Description:
	//-- 	リストを消去する前実行されるアニメーション.
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	private IEnumerator EndListSlideOutAnimation(){

		// An empty or missing list returns without changing Input.enable and without playing the
		// "out" tweens.
		if( listTipData_ == null || 
		    listTipData_.Length == 0 )
		{
			yield break;
		}

		Input.enable = false;

		NGUITweenUtility.Play (tweens_, "out");
		
		while (NGUITweenUtility.IsPlaying(tweens_, "out")) {
			yield return null;
		}

        Input.enable = true;
    }
	
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	//-- Desc: リストを消去する.
	//-- Description:
	//-- 	リストを消去する.
	//----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀----܀
	public void ResetList(){
		
		// An empty or missing list returns before isInit_ is cleared, so a later Initialize is
		// still skipped.
		if( listTipData_ == null || 
		    listTipData_.Length == 0 ){
			return;
		}
		
		for (int i = 0; i < listTipData_.Length; ++i){
			// Each tip object is destroyed immediately, and its slot is cleared before the array
			// itself is dropped.
			DestroyImmediate( listTipData_[i].objFriendTipRoot_ );
			listTipData_[i] = null;
		}
		listTipData_ = null;


        // 後々の Initialize が行われるようにフラグを戻しておく
        isInit_ = false;

	}
	
	private void MyOnClick(GameObject arg)
	{
		// どの Tip が押されたか、謎
		int selected_idx = -1;
		// Searches for the active tip whose root is the clicked object, and passes that tip's
		// message id to the callback.
		for (int i = 0; i < listTipData_.Length; ++i)
		{
			if (listTipData_[i].objFriendTipRoot_.activeSelf && listTipData_[i].objFriendTipRoot_ == arg)
			{
				selected_idx = i;
				break;
			}
		}

		// 選ばれた Tip に関連付けられたイベント処理
		if (buttonCB_ChoiceList != null && selected_idx > -1)
		{
			buttonCB_ChoiceList(listTipData_[selected_idx].messageId_);
		}
	}

	public void SetButtonCB_ChoiceList(ButtonCB_ChoiceList method)
	{
		buttonCB_ChoiceList = method;
	}

	public IEnumerator StartList()
	{
		// Running the private coroutine through StartCoroutine lets a caller yield on StartList
		// until the slide-in has finished.
		yield return StartCoroutine(StartListSlideInAnimation());
	}

    public IEnumerator EndList()
    {
		yield return StartCoroutine(EndListSlideOutAnimation());
    }

    public override void FinalizeParts()
    {
        ResetList();
    }    
}
