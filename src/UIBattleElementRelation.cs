/*
 * Slides the element-relation panel in or out to match the saved display setting, and hides it
 * while the battle is in a gimmick. Start applies the saved setting once; Update then compares the
 * wanted state with the last one applied and plays the matching tween.
 */
using UnityEngine;

public class UIBattleElementRelation : MonoBehaviour 
{
	private LocalSaveData _save_datas;
	private UITweener[] _tweens;
	private bool _disp_element_relation_falg;

	private void Start()
	{
		_tweens = NGUITweenUtility.GetTweeners( gameObject , "");

		NGUITweenUtility.Pause (_tweens, "");

		_save_datas = LocalSaveData.Instance;

		_disp_element_relation_falg = true;

		if(!_save_datas.disp_element_relations_flag) {
			StartCoroutine(NGUITweenUtility.PlayRoutine(_tweens, "out"));
			_disp_element_relation_falg = false;
		}

	}

	private void Update()
	{
		if(_tweens == null || _save_datas == null)
		{
			return;
		}

		// No change is started while a tween is running, so in and out never overlap.
		if(NGUITweenUtility.IsPlaying( _tweens, "" ))
		{
			return;
		}

		if(_save_datas == null || _save_datas.battle_ == null) {
			return;
		}

		// The panel is shown only when the setting is on and no gimmick is active.
		bool update_disp_element_relation_falg = 
			( _save_datas.disp_element_relations_flag && 
				!_save_datas.battle_.is_in_gimmick );
		if(_disp_element_relation_falg == 
			update_disp_element_relation_falg) {
			return;
		}

		//トゥイーンが切り替わると思われる処理
		if( update_disp_element_relation_falg ) {
			StartCoroutine(NGUITweenUtility.PlayRoutine(_tweens, "in"));
		} else {
			StartCoroutine(NGUITweenUtility.PlayRoutine(_tweens, "out"));
		}
		//切り替った後の状態をフラグに設定
		_disp_element_relation_falg = update_disp_element_relation_falg;


		return;

	}

}
