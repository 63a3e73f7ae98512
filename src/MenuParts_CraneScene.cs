/*
 * Plays a before/after crane presentation. createCrane loads two crane prefabs by id and puts
 * display-only copies under two root transforms. executeScene then plays the animation and waits
 * for the player. bSkip_ is shared by the skip button handler, screenSkipRoutine and executeScene,
 * and any of them can end a wait. The expected order is InitializeParts, which hides the object,
 * then createCrane, then executeScene, and finally FinalizeParts, which destroys both crane
 * instances.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_CraneScene : MenuPartsBase
{
	//==========================================
	// プライベート

	private Transform transform_;
	private TextMessage textMsg_;

	private Transform rootCraneBefore_;
	private Transform rootCraneAfter_;
	private GameObject beforeObj_;
	private GameObject afterObj_;

	private bool bSkip_;

	private UILabel lable_;
	private GameObject objButton_;

	public MenuParts_CraneScene()
	{
	}

	public override void Initialize()
	{
		if (isInit_) return;

		transform_ = base.transform;

		textMsg_ = TextMessage.Instance;

		rootCraneBefore_ = transform_.Find("All_transform/AllCrane_transform/Root_Crane_Before");
		rootCraneAfter_ = transform_.Find("All_transform/AllCrane_transform/Root_Crane_After");

		lable_ = transform_.Find("Front/Skip_Button/BackGround/Label").GetComponent<UILabel>();
		objButton_ = transform_.Find("Front/Skip_Button").gameObject;
		Utility.setupButton(objButton_, true, eButtonTrigger.Click, this);

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		Initialize();
		// The part starts hidden, and nothing in this class shows it again.
		gameObject.SetActive(false);
		yield break;
	}

	public override void FinalizeParts()
	{
		Destroy(beforeObj_);
		Destroy(afterObj_);
	}

	//================================================================
	//-----------------------------
	//クレーン生成
	//-----------------------------
	public IEnumerator createCrane(int before_id,int after_id)
	{
		GameObject cranePrefab = null;
		// "D3" pads the id to three digits, so 7 loads crane007 and 42 loads crane042.
		yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/crane" + before_id.ToString("D3"),
			(GameObject obj) => { cranePrefab = obj; });
		// A missing crane bundle falls back to crane001.
		if (cranePrefab == null)
		{
			yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/crane001",
				(GameObject obj) => { cranePrefab = obj; });
		}

		beforeObj_ = GameObject.Instantiate(cranePrefab) as GameObject;
		beforeObj_.GetComponent<Crane>().SetSceneEffect();

		yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/crane" + after_id.ToString("D3"),
			(GameObject obj) => { cranePrefab = obj; });
		if (cranePrefab == null)
		{
			yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Crane/crane001",
				(GameObject obj) => { cranePrefab = obj; });
		}
		afterObj_ = GameObject.Instantiate(cranePrefab) as GameObject;
		afterObj_.GetComponent<Crane>().SetSceneEffect();

		// The cranes are parented under the before and after roots and moved to the NGUIFrontUI
		// layer so they draw with the front UI.
		Utility.setParent(beforeObj_, rootCraneBefore_, true);
		Utility.setLayerChildAll(beforeObj_, "NGUIFrontUI");

		Utility.setParent(afterObj_, rootCraneAfter_, true);
		Utility.setLayerChildAll(afterObj_, "NGUIFrontUI");

		// 不要なコンポーネントを削除
		foreach (Joint2D j in beforeObj_.GetComponentsInChildren<Joint2D>(true))
		{
			GameObject.Destroy(j);
		}
		foreach (Rigidbody2D r in beforeObj_.GetComponentsInChildren<Rigidbody2D>(true))
		{
			GameObject.Destroy(r);
		}
		foreach (Collider2D c in beforeObj_.GetComponentsInChildren<Collider2D>(true))
		{
			GameObject.Destroy(c);
		}
		foreach (Joint2D j in afterObj_.GetComponentsInChildren<Joint2D>(true))
		{
			GameObject.Destroy(j);
		}
		foreach (Rigidbody2D r in afterObj_.GetComponentsInChildren<Rigidbody2D>(true))
		{
			GameObject.Destroy(r);
		}
		foreach (Collider2D c in afterObj_.GetComponentsInChildren<Collider2D>(true))
		{
			GameObject.Destroy(c);
		}

		//手動アニメーション
		gameObject.SampleAnimation(GetComponent<Animation>().clip, 0);

		lable_.text = textMsg_.getMessage(3350);
	}

	public IEnumerator executeScene()
	{
		Sound.Instance.playSe(eSe.k_jg3);
		objButton_.SetActive(true);
		bSkip_ = false;

		//アニメーション実行
		GetComponent<Animation>().Play();

		// Runs alongside the loop below. When Utility.clickCoroutine completes it sets bSkip_, the
		// same flag the skip button sets.
		StartCoroutine("screenSkipRoutine");

		// Waits until the scene is skipped or the animation stops playing.
		while (!bSkip_ && GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}

		// A skip ends the scene at once and bypasses the second wait.
		if (bSkip_)
		{
			// SE停止
			Sound.Instance.stopSe(eSe.k_jg3);

			// 決定SE
			Sound.Instance.playSe(eSe.c_se1);
			Sound.Instance.pauseBgm(false);
			yield break;
		}

		// After a natural finish the skip button is hidden and the label changes. The scene then
		// waits for a skip or a left mouse release.
		objButton_.SetActive(false);
		lable_.text = textMsg_.getMessage(3320);

		while (!bSkip_)
		{
			// GetMouseButtonUp(0) is true only on the frame the primary button is released.
			if (Input.GetMouseButtonUp(0)) break;

			yield return null;
		}

		// SE停止
		Sound.Instance.stopSe(eSe.k_jg3);

		// 決定SE
		Sound.Instance.playSe(eSe.c_se1);
		Sound.Instance.pauseBgm(false);
	}

	private void OnClick_Skip_Button()
	{
		bSkip_ = true;
	}

	//---------------------------------------
	//入力待ち
	//---------------------------------------
	private IEnumerator screenSkipRoutine()
	{
		yield return StartCoroutine(Utility.clickCoroutine());
		bSkip_ = true;
	}
}
