/*
 * Adds a crane-contact explosion to an item unit. After the base throw it shows a damage pop-up
 * and a sound. While the unit rests on the crane, touching a Crane or CraneFever layer collider
 * during a catch-down moves it under an animation object. A 3.5-second countdown, reset to zero by
 * each throw, blocks repeat triggers.
 */
using UnityEngine;
using System.Collections;

public class BattleUnitItem12 : BattleUnitItemBase
{
	/// <summary>
	/// Seconds until another crane contact can trigger. It counts down by Time.deltaTime in
	/// _Update, and a value of zero or less means ready.
	/// </summary>
	private float _colliding_crane_time;

	private void Awake()
	{
		_unitDataId = 100012;
	}

	protected override IEnumerator FigureThrow(bool skillOn)
	{
		yield return StartCoroutine(base.FigureThrow(skillOn));

		Vector3 throw_pos = _transform.position;
		throw_pos.z = 17f;
		throw_pos = NGUIPositionConverter.WorldfromNGUI(throw_pos);
		_manager._part_battle._popupNumbers.popUpPlay(PopUpCountColor.eColor.PopUpColor_DamageCrane, throw_pos, 20f * Vector2.one, 0, false, 0);

		if (!Sound.Instance.isPlayingSe(eSe.b_se42))
			Sound.Instance.playSe(eSe.b_se42);

		_colliding_crane_time = 0;
	}

	private void OnCollisionStay2D(Collision2D col)
	{
		int col_layer = col.gameObject.layer;
		if (_isOnCrane && _colliding_crane_time <= 0)
		{
			// クレーンに当たった（爆発）
			if (col_layer == LayerMask.NameToLayer("Crane") || col_layer == LayerMask.NameToLayer("CraneFever"))
			{
				if (_manager.craneController_.isCatchingDown_)
				{
					_colliding_crane_time = 3.5f;

					// 爆発に合わせてアニメーションさせるためにアニメーション専用のオブジェクトの子にする
					GameObject anime_obj = Instantiate(Resources.Load<GameObject>("Prefabs/Battle/unit_anime")) as GameObject;
					// The animation object takes the unit's old parent first and then becomes the
					// unit's parent, so moving that object moves the unit with it.
					anime_obj.transform.parent = _transform.parent;
					anime_obj.transform.localPosition = Vector3.zero;
					_transform.parent = anime_obj.transform;

					if (!Sound.Instance.isPlayingSe(eSe.b_se33))
						Sound.Instance.playSe(eSe.b_se33);
				}
			}
		}
	}

	protected override void _Update()
	{
		_colliding_crane_time -= Time.deltaTime;
	}
}
