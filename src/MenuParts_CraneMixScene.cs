/*
 * Plays the crane-mix cutscene. createCrane loads the base crane's prefab and places two display
 * copies under the before and after roots. It also shows up to five material sprites and sets the
 * skip label. executeScene plays the Animation until it ends or is skipped by the button or a tap.
 * If it was not skipped, it then waits for a mouse-button release before stopping the jingle.
 * FinalizeParts destroys both crane copies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuParts_CraneMixScene : MenuPartsBase
{
	Transform transform_ = null;
	private TextMessage textMsg_;

	private Transform rootCraneBefore_ = null;
	private Transform rootCraneAfter_ = null;
	private Transform rootCraneSprite_ = null;
	private GameObject beforeObj_ = null;
	private GameObject afterObj_ = null;
	/// <summary>
	/// Set by the skip button or by screenSkipRoutine's tap, and read by both waits in
	/// executeScene.
	/// </summary>
	private bool bSkip_ = false;

	private UILabel lable_ = null;
	private GameObject objButton_ = null;

	//=========================================================================
	public override void Initialize()
	{
		if ( isInit_ ) return;

		transform_ = transform;

		textMsg_ = TextMessage.Instance;
		
		rootCraneBefore_ = transform_.Find ("All_transform/AllCrane_transform/Root_Crane_Before");
		rootCraneAfter_ = transform_.Find ("All_transform/AllCrane_transform/Root_Crane_After");
		rootCraneSprite_ = transform_.Find ("All_transform/Item/Transform_All/Rotation_g1/Zrotation_g1");

		lable_ = transform_.Find ("Front/Skip_Button/BackGround/Label").GetComponent<UILabel>();

		objButton_ = transform_.Find ("Front/Skip_Button").gameObject;
		Utility.setupButton (objButton_, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	public override IEnumerator InitializeParts( Hashtable args )
	{
		Initialize();
		gameObject.SetActive( false );
		yield break;
	}

	public override void FinalizeParts()
	{
		Destroy (beforeObj_);
		Destroy (afterObj_);
	}

	public IEnumerator createCrane(int base_id ,List<int> material_ids)
	{
		GameObject cranePrefab = null;
		// For example, base_id 7 loads "crane007". If nothing loads, crane001 is used instead.
		yield return Loader.Instance.load<GameObject> ("_Outside/AssetBundle/Crane/crane" + base_id.ToString("D3"),
			(GameObject obj) => {cranePrefab = obj;});
		if (cranePrefab == null) {
			yield return Loader.Instance.load<GameObject> ("_Outside/AssetBundle/Crane/crane001",
			(GameObject obj) => {cranePrefab = obj;});
		}

		beforeObj_ = Instantiate(cranePrefab) as GameObject;
		beforeObj_.GetComponent<Crane> ().SetSceneEffect ();
		afterObj_ = Instantiate(cranePrefab) as GameObject;
		afterObj_.GetComponent<Crane> ().SetSceneEffect ();

		Utility.setParent(beforeObj_ , rootCraneBefore_ , true );
		// Both copies are moved to the NGUIFrontUI layer so that they render with the front UI.
		Utility.setLayerChildAll( beforeObj_ , "NGUIFrontUI" );
		Utility.setParent(afterObj_ , rootCraneAfter_ , true );
		Utility.setLayerChildAll( afterObj_ , "NGUIFrontUI" );

		// Joints, rigidbodies and colliders are removed from both copies so that the 2D physics
		// engine does not simulate them while they are on display.
		foreach (var joint in beforeObj_.GetComponentsInChildren<Joint2D>(true)){
			Destroy(joint);
		}
		foreach (var rigbody2d in beforeObj_.GetComponentsInChildren<Rigidbody2D>(true)){
			Destroy(rigbody2d);
		}
		foreach (var collider2d in beforeObj_.GetComponentsInChildren<Collider2D>(true)){
			Destroy(collider2d);
		}
		foreach (var joint in afterObj_.GetComponentsInChildren<Joint2D>(true)){
			Destroy(joint);
		}
		foreach (var rigbody2d in afterObj_.GetComponentsInChildren<Rigidbody2D>(true)){
			Destroy(rigbody2d);
		}
		foreach (var collider2d in afterObj_.GetComponentsInChildren<Collider2D>(true)){
			Destroy(collider2d);
		}

		// There are five sprite slots named "01" to "05". For example, ids 12 and 40 show
		// "CraneIcon012" and "CraneIcon040" in slots 01 and 02 and hide slots 03 to 05. Ids past
		// the fifth are not shown.
		for (int i = 0; i < 5; i++ ) {
			Transform icon = rootCraneSprite_.Find ( (i+1).ToString("D2") );
			UISprite sprite = icon.GetComponent<UISprite>();
			if (i < material_ids.Count) {
				sprite.enabled = true;
				// 見た目用の画像なので、マスタを引かない
				sprite.spriteName = "CraneIcon"+ material_ids[i].ToString("D3");
			} else {
				sprite.enabled = false;
			}
		}

		// lock解除した場合后Animationが始まらない
		// UpdateClipが必要から、強制更新の為コード原因かわらない
		gameObject.SampleAnimation( GetComponent< Animation >().clip, 0f );

		lable_.text = textMsg_.getMessage ((int)TextMessage.eID.CRANE_MIX_02);
	}

	public IEnumerator executeScene()
	{
		Sound.Instance.playSe (eSe.k_jg3);
		objButton_.SetActive (true);
		// The flag is cleared before Play so that a skip from an earlier run does not end this one
		// at once.
		bSkip_ = false;
		GetComponent< Animation >().Play();
		StartCoroutine ("screenSkipRoutine");
		while (!bSkip_ && GetComponent< Animation >().isPlaying) {
			yield return null;
		}
		// On a skip, the sounds are reset and the routine returns without the second wait.
		if (bSkip_) {
			Sound.Instance.stopSe (eSe.k_jg3);
			Sound.Instance.playSe (eSe.c_se1);
			Sound.Instance.pauseBgm (false);
			yield break;
		}
		objButton_.SetActive (false);
		lable_.text = textMsg_.getMessage((int)TextMessage.eID.CRANE_MIX_01);
		// After the animation ends, this waits for a release of mouse button 0 or a skip.
		while( !bSkip_ ) {
			if( Input.GetMouseButtonUp(0) ) {
				break;
			}
			yield return null;
		}
		Sound.Instance.stopSe (eSe.k_jg3);
		Sound.Instance.playSe (eSe.c_se1);
		Sound.Instance.pauseBgm (false);
	}

	private void OnClick_Skip_Button()
	{
		bSkip_ = true;
	}



	private IEnumerator screenSkipRoutine()
	{
		// タップ確認.
		yield return StartCoroutine( Utility.clickCoroutine() );
		// Runs once Utility.clickCoroutine finishes, which ends executeScene's waits in the same
		// way as the skip button.
		bSkip_ = true;
	}

}
