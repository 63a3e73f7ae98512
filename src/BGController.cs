/*
 * Loads a battle background prefab under a model root and runs its floor Animator and the main
 * camera's Animator together. Initialize must run first: it picks the prefab path from the battle
 * state, retries with Area_01 if loading fails, caches both Animators and registers every
 * background renderer with the battle. StartBGAnimationPlay then plays them for one stage
 * transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BGController : MonoBehaviour
{
	/// <summary>
	/// Mirrors the last flag passed to SetBGAnimationPlay; it never changes while no floor Animator
	/// was found.
	/// </summary>
	public bool _isPlay { get; private set; }
	[SerializeField]
	private float BGAnimationTime_ = 0.5f;

	const string BGFloorAnimationGameObjectName_ = "anime";

	private Animator _bgAnim = null;
	private Animator _cameraAnim = null;

	private UIBattleDispStageNum _phaseNum;
	private UIBattleBossAppearingController _bossAppear;
	public IEnumerator Initialize(GameObject modelRoot, UIBattleDispStageNum phaseNum, Part_Battle part_battle, UIBattleBossAppearingController bossAppear){
        Utility.setParent(this.gameObject, modelRoot.transform, true);
		this._phaseNum = phaseNum;
		this._bossAppear = bossAppear;

		string bgModelPath = "_Outside/AssetBundle/Battle_BG/";
		string bgName = string.Empty;

		if(part_battle._saveData.state == Part_Battle.eState.Quest) {
			Param_m_quest quest = MasterData.getQuestData((int)part_battle._codedData.quest_id);
			
			if (quest != null) {
				bgName = quest.bg_model;
			}
		}

		if(part_battle._saveData.state == Part_Battle.eState.Mine) {
			bgModelPath = "Prefabs/BG/BG_min";
		}
		else {
			// Only an empty name takes the default; a null bg_model appends nothing and leaves the
			// bare folder path.
			if (bgName == string.Empty) {
				bgName = "Area_01";
			}
			
			bgModelPath += bgName;
		}

		GameObject prefab = null;
		yield return Loader.Instance.load<GameObject>(bgModelPath, (GameObject obj) => {
			prefab = obj;
		});

		if (prefab == null) {
			yield return Loader.Instance.load<GameObject>("_Outside/AssetBundle/Battle_BG/Area_01", (GameObject obj) => {
				prefab = obj;
			});
		}

		GameObject objBG_ = Instantiate(prefab) as GameObject;
		Utility.setParent(objBG_, this.transform, true);

		// The first Animator whose GameObject has the constant's name becomes the floor animator;
		// if none matches, _bgAnim stays null and every play call does nothing.
		Animator[] bgAnimators = objBG_.GetComponentsInChildren<Animator>();
		foreach (Animator anim in bgAnimators) {
			if (anim.name == BGFloorAnimationGameObjectName_) {
				_bgAnim = anim;
				break;
			}
		}

		_cameraAnim = Camera.main.GetComponentInChildren<Animator>();
		
		Renderer[] rend_list = objBG_.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in rend_list) {
			part_battle.AddSharedMaterial(rend);
		}

		// Started, not awaited: both animators run for a single frame and are then disabled, while
		// Initialize returns.
		StartCoroutine(SetOneFramePlay());
	}

	private IEnumerator SetOneFramePlay(){
		this.SetBGAnimationPlay(true);
		yield return null;
		this.SetBGAnimationPlay(false);

		yield break;
	}

	public void SetBGAnimationPlay(bool playFlag) {
		if (_bgAnim == null) {
			return;
		}

		_cameraAnim.enabled = playFlag;
		
		_bgAnim.enabled = playFlag;

		_isPlay = playFlag;
	}

	public IEnumerator StartBGAnimationPlay(int stage, int max) {
		if (_bgAnim == null) {
			yield break;
		}
		
		this.SetBGAnimationPlay(true);

		// Example with max 5: stages 1 to 4 play the sound and the phase display and wait
		// BGAnimationTime_ seconds; stage 5 shows the boss appearance and waits for its animation
		// to end.
		if (stage != max) {
			Sound.Instance.playSe (eSe.b_se28, false, 1f);
			StartCoroutine(_phaseNum.PlayIn(stage, max));

			yield return new WaitForSeconds (BGAnimationTime_);
		} else {
			_bossAppear.gameObject.SetActive (true);
			yield return StartCoroutine (_bossAppear.PlayAnimation ());
		}

		this.SetBGAnimationPlay(false);
	}
}
