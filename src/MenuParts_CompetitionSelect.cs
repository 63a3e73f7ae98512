/*
 * A panel that slides in and out with NGUI tween groups named "in" and "out" and reports its own
 * object name when tapped. InitializeParts moves the panel far off-screen and stops its tweens
 * until slideIn plays the "in" group. slideOut turns Input off while the "out" group plays, then
 * hides the panel and turns Input back on.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_CompetitionSelect : MenuPartsBase
{
	private Transform   transform_;
	private UITweener[] uiTweens_;

	private System.Action<string> selectedCB_ = null;

	/// 初期化.
	public override void Initialize(){

		if(isInit_ == true){
			return;
		}

		transform_ = base.transform;

		uiTweens_ = NGUITweenUtility.GetTweeners(transform_);
		foreach (UITweener tween in uiTweens_) {
			tween.enabled = false;
		}

		Utility.setupButtonWithArgument( gameObject, true, eButtonTrigger.Click, this );

		isInit_ = true;
	}

	public override IEnumerator InitializeParts( Hashtable args ){

		Initialize();

		// An x of 9999 keeps the panel out of view until slideIn moves it.
		transform_.localPosition = new Vector3(9999f, 0f, 0f);

		NGUITweenUtility.Stop(uiTweens_);

		yield break;
	}

	public IEnumerator slideIn()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		NGUITweenUtility.Resume(uiTweens_, "in");
		NGUITweenUtility.Play(uiTweens_, "in");

		while(NGUITweenUtility.IsPlaying(uiTweens_, "in"))
			yield return null;
	}

	public IEnumerator slideOut()
	{
		// Input stays off for the whole slide and is turned back on only after the panel is
		// hidden.
		Input.enable = false;

		NGUITweenUtility.Play(uiTweens_, "out");

		while(NGUITweenUtility.IsPlaying(uiTweens_, "out"))
			yield return null;

		gameObject.SetActive(false);
		Input.enable = true;
	}

	/// 終了時（シーン破棄前に）呼ばれる.
	public override void FinalizeParts(){

		foreach (UITweener tween in uiTweens_) {
			tween.ResetToBeginning ();
		}
	}

	public void setSelectedCB(System.Action<string> cb)
	{
		selectedCB_ = cb;
	}

	// タップしたら選択対象の名前を返す
	private void MyOnClick(GameObject obj)
	{
		if (selectedCB_ == null)
			return;

		// Removes "(Clone)" so an instantiated prefab reports its prefab name; for example,
		// "Item(Clone)" becomes "Item".
		selectedCB_(obj.name.Replace("(Clone)", string.Empty));
	}
}
