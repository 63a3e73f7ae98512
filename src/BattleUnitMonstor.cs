/*
 * Monster-type battle unit built on BattleUnitBase. After the base initialization, it gives its
 * colliders the monster physics material. When thrown, it plays an element sound and the attack
 * effects, unless the throw was a counter. Each frame, _Update may arm a random idle timer
 * whenever a 9-second boundary passes. When that timer runs out and the unit is settled,
 * moveRoutine shakes the body and then kicks it with an impulse. While the unit is on the crane,
 * touching a crane layer reparents it under a new animation object, once only.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommonDefine;

public class BattleUnitMonstor : BattleUnitBase
{
    float _idling_time = -1.0f;
    const float _CATCHED_MOVE_TIME = 1.0f;
    const float _CATCHED_MOVE_BASE = 0.2f;
    const float _CATCHED_MOVE_SWING = -0.05f;

	public float _attackup_rate = 0.0f;
    float _old_time = 0.0f;

    public override IEnumerator Initialize(UnitData unitData, int index, int same_index,
                                           bool isFever, bool from_self = false)
    {
        // Waits for the base coroutine to finish before touching _colliders.
        yield return StartCoroutine (
            base.Initialize(unitData, index, same_index, isFever, from_self)
        );

        foreach (Collider2D col in _colliders) {
            col.sharedMaterial = BattleUnitBase._normalManager._monster_phys_mat;
        }
    }

    protected override IEnumerator FigureThrow(bool skillOn)
    {
        yield return StartCoroutine(base.FigureThrow(skillOn));

		if (_normalManager._part_battle._effectController != null) {
            // A nonzero _counter_pos marks a counter. The routine exits early in that case, so the
            // reset at the end is skipped and _counter_pos keeps its value.
            if (_counter_pos != Vector3.zero) {
				// 相殺だと何もやらない
				yield break;
			}

			Sound sound_mgr = Sound.Instance;
			if(_attack._element != CommonDefine.Element.Element_None)
			{
                if(!skillOn)
                {
                    // The sound is picked by offset: element value n selects the SE n-1 steps
                    // after b_se11, and skill throws count from b_se16 instead. A copy that is
                    // already playing is stopped first, so the sound restarts.
                    eSe play_se = eSe.b_se11 + (int)_attack._element - 1;
                    if(sound_mgr.isPlayingSe(play_se))
                        sound_mgr.stopSe(play_se);
                    sound_mgr.playSe(play_se, false, 1.0f);
                }
                else
                {
                    eSe play_se = eSe.b_se16 + (int)_attack._element - 1;
                    if(sound_mgr.isPlayingSe(play_se))
                        sound_mgr.stopSe(play_se);
                    sound_mgr.playSe(play_se, false, 1.0f);
                }
			}
			else
			{
                if (sound_mgr.isPlayingSe(eSe.b_se17))
					sound_mgr.stopSe(eSe.b_se17);
				sound_mgr.playSe(eSe.b_se17, false, 1.0f);
			}

			foreach (CommonDefine.Effect effect in _attack._effect)
			{
				// Negative effect entries are skipped.
				if (effect >= 0)
				{
					_normalManager._part_battle._effectController.play(effect, _attackPos, true);
				}
			}
		}
		_counter_pos = Vector3.zero;
    }

    protected override void _Update()
    {
        if (_old_time > 0)
        {
            // The integer division changes when Time.time crosses a multiple of 9. For example,
            // 17.9 and 18.1 give 1 and 2. At that moment there is a 51-in-100 chance (ints 0..99,
            // accepted if <= 50) of a new idle delay between 0 and 5 seconds. The _old_time > 0
            // test skips the very first frame.
            if ((int)Time.time / 9 != (int)_old_time / 9)
            {
                if (Random.Range(0, 100) <= 50)
                {
                    _idling_time = Random.Range(0.0f, 5.0f);
                }
            }
        }

        _old_time = Time.time;

        if (_idling_time > 0.0f)
        {
            _idling_time -= Time.deltaTime;

            // If the unit is flying, paused, on the crane, or not yet fully appeared, the timer
            // lapses without any move and waits for the next roll.
            if (_idling_time <= 0.0f)
            {
                if (!_isFlying   &&
                    !_isPause    &&
                    _isInitialAppeared &&
                    !_isOnCrane  )
                {
                    StartCoroutine(moveRoutine());
                }
            }
        }
    }

    IEnumerator moveRoutine()
    {
        //  オーバーに動かす
        float shake_angle = Random.Range(0.0f, 359.0f);
        Vector3 shake_dir = new Vector3(
            Mathf.Sin(shake_angle),
            Mathf.Cos(shake_angle)
            );

        float shake_one_time = 0.03f;
        float shake_time = 0.6f;
        {
            Vector2 base_force = _rigidbody2d.mass * 2400.0f * shake_dir;
            // For 0.6 seconds, force along base_force is scaled by sin(2π·shake_time/0.03), so it
            // flips direction with a 0.03 s period. The frame time is capped at 0.03, which bounds
            // each push. A pause adds one extra frame of waiting but does not stop the loop.
            while (shake_time > 0.0f)
            {
                yield return 0;
                if (_isPause)
                {
                    yield return 0;
                }
                shake_time -= Time.deltaTime;

                float force_pow = Mathf.Min(Time.deltaTime, shake_one_time)
                                * Mathf.Sin(6.2831855f * shake_time / shake_one_time);
               _rigidbody2d.AddForce(force_pow* base_force);
            }
        }

        //  ガクッてなー!  
        {
            // Lerp clamps its t to [0,1], so the upward force lies between 0 and
            // mass·10·COLOSSEUM_THROW_TIME_LENGTH. It grows as the unit sits lower, with t =
            // -(COLOSSEUM_THROW_TIME_LENGTH + y). The horizontal push is a random ±1.
            float up_pow = _rigidbody2d.mass * 10.0f * Mathf.Lerp(0.0f, COLOSSEUM_THROW_TIME_LENGTH, - (COLOSSEUM_THROW_TIME_LENGTH + _transform.position.y) / 1.0f);
            _rigidbody2d.AddForce(
                new Vector2(Random.Range(0, 2) == 1 ? 1.0f : -1.0f, up_pow),
                ForceMode2D.Impulse
            );
        }
    }

    /// <summary>
    /// Set when the unit has been placed under the crane animation object, so the reparenting
    /// happens only once.
    /// </summary>
    public bool isCollideWithCrane { get; set; }

    protected override void _OnCollisionStay2D(Collision2D col)
    {
        int layer = col.gameObject.layer;

        if (_isOnCrane && !isCollideWithCrane)
        {
            if (  layer == LayerMask.NameToLayer("Crane"     ) || 
                  layer == LayerMask.NameToLayer("CraneFever"))
            {
                // Acts only while the crane controller's isCatchingDown_ flag is set. The prefab
                // is placed at the unit's old parent origin and the unit moves under it, so the
                // animation carries the unit.
                if(_manager.craneController_.isCatchingDown_)
                {
                    isCollideWithCrane = true;
                    // attach unit
                    GameObject uvAnime = Instantiate(Resources.Load<GameObject>("Prefabs/Battle/unit_anime")) as GameObject;
                    uvAnime.transform.parent = _transform.parent;
                    uvAnime.transform.localPosition = Vector3.zero;
                    _transform.parent = uvAnime.transform;
                }

            }
        }
    }
}
