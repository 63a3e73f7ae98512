/*
 * Strips a unit object down to a display-only copy, then animates it as a thrown attack and
 * applies the hit when it lands. Initialize removes every BattleUnitBase component, the
 * Rigidbody2D, every Collider2D and all child objects, then hides and greys the root's renderers.
 * throwUnit starts a coroutine that flies the copy along an arc to the target and then either
 * heals the first current enemy or shows a damage popup, damages enemies and plays an effect and
 * sound. Initialize must finish before throwUnit, which relies on _transform and _renderers.
 */
using UnityEngine;
using System.Collections;

using System.Linq;

public class GroupBattleFriendUnit : MonoBehaviour
{
	private const float _SCALE_FROM = 2f;
	private const float _SCALE_TO = 1f;
	/// <summary>
	/// Peak height of the arc in world units, reached halfway through the flight.
	/// </summary>
	private const float _HEIGHT_THREW = 3f;

	/// <summary>
	/// False while a throw is in flight and true after Initialize and after each throw, so a caller
	/// can tell whether this copy is free to throw again.
	/// </summary>
	public bool available { get; private set; }

	private Transform _transform;

	private PopUpCountController	_popup_numbers;
	private BattleEffectController	_effects;
	private Renderer[]	_renderers;
	private EnemyMonstorManager	_enemy_manager;
	private GroupBattleFriendManager	_manager;

    /// <summary>
    /// Holds no yield before its final yield break, so the whole setup runs in the first step of
    /// the coroutine.
    /// </summary>
    public IEnumerator Initialize(int m_unit_id, Transform parent, PopUpCountController popup_numbers, BattleEffectController effects, EnemyMonstorManager enemy_manager, GroupBattleFriendManager manager)
	{
		_popup_numbers = popup_numbers;
		_effects = effects;
		_enemy_manager = enemy_manager;
		_manager = manager;

		_transform = transform;

        Utility.setParent(gameObject, parent, true);

		// Removes the battle-unit behaviour so the copy does not act as a regular unit.
		var bubs = _transform.GetComponents<BattleUnitBase> ();
		if (bubs != null && bubs.Length > 0) {
			foreach (var bub in bubs) {
				Destroy(bub);
			}
		}

        // Physics and collision parts are removed too, so the copy only moves through the position
        // changes the throw coroutine makes.
        var rb = _transform.GetComponent<Rigidbody2D>();
        if (rb != null)
            Destroy(rb);

        var cols = _transform.GetComponents<Collider2D>();
        if (cols != null) {
            foreach (var col in cols)
                Destroy(col);
        }

        var childs = _transform.GetComponentsInChildren<Transform>();
        if (childs != null) {
            foreach (var child in childs)
                if (child != _transform)
                    Destroy(child.gameObject);
        }

        // Renderers are gathered after the child destroy call; Destroy is deferred to the end of
        // the frame, so only the root's own renderers are taken.
        _renderers = _transform.GetComponents<Renderer>();
        // Stays hidden until a throw begins. Sprite renderers are also tinted gray.
        foreach (var r in _renderers)
        {
            r.enabled = false;
            if (r is SpriteRenderer)
                ((SpriteRenderer)r).color = Color.gray;
        }

        available = true;
        yield break;
	}

	public void throwUnit(GroupBattleTraffic_Attack unit_attack, Vector3 from, Vector3 to)
	{
		StartCoroutine(throwUnitRoutine(unit_attack, from, to));
	}

	private IEnumerator throwUnitRoutine(GroupBattleTraffic_Attack unit_attack, Vector3 from, Vector3 to)
	{
		available = false;

		// The start point is jittered sideways by up to 2 units, so repeated throws from the same
		// origin do not overlap exactly.
		Vector3 start_pos = from + Random.Range(-2f, 2f) * Vector3.right;
		Vector3 end_pos = to;
		_transform.position = start_pos;

		foreach (var r in _renderers)
			r.enabled = true;

		// The flight lasts 0.7 s of unpaused time. The loop yields before each step, and paused
		// frames skip the step without using up rest_time.
		float rest_time = 0.7f;
		while(rest_time > 0f)
		{
			yield return 0;
			if(_manager._is_pause)
				continue;

			// t falls from 1 at launch to near 0 at landing, so the Lerp runs from start_pos
			// toward end_pos. The height sin(t·π) is 0 at both ends, and the scale shrinks from 2
			// to 1. Example: at rest_time 0.35, t = 0.5, so the unit is midway, 3 units up, at
			// scale 1.5.
			float t = rest_time / 0.7f;

			_transform.position = Vector3.Lerp(end_pos, start_pos, t);
			float height = _HEIGHT_THREW * Mathf.Sin(t * Mathf.PI);
			_transform.position += height * Vector3.up;
			_transform.localScale = Mathf.Lerp(_SCALE_TO, _SCALE_FROM, t) * Vector3.one;

			rest_time -= Time.deltaTime;
		}

		foreach (var r in _renderers)
			r.enabled = false;

		// A negative attack value is a heal of the first current enemy by its magnitude. It shows
		// no popup, and the unit only becomes available again after the Heal coroutine ends.
		if(unit_attack.attack < 0)
		{
			yield return StartCoroutine(_enemy_manager._currentEnemies[0].Heal(-unit_attack.attack));
			available = true;
			yield break;
		}

		var e_color = PopUpCountColor.eColor.PopUpColor_DamageCrane;
		// Element 0 uses the crane damage colour. Any other element picks the colour at enum index
		// element − 1.
		if(unit_attack.element != 0)
		{
			e_color = (PopUpCountColor.eColor)(unit_attack.element - 1);
		}
		Vector3 disp_pos = PopUpCountController.GetUnity3DPosToNGUIPos(to);

		Vector2 random_pos = new Vector3(50f, 20f);

		_popup_numbers.PlayEnemy(e_color, disp_pos, random_pos, unit_attack.attack, unit_attack.attack, false, 0.0f);

		// The enemy damage, effect and sound happen only for unit ids below 100001 or for positive
		// attacks. A zero attack from an id of 100001 or higher therefore shows only the popup.
		if(unit_attack.m_unit_id < 100001 || unit_attack.attack > 0)
		{
			_enemy_manager.Damage_GroupBattleFriend(unit_attack.attack, unit_attack.element, to);

			// エフェクトの再生
			CommonDefine.Effect effect = CommonDefine.Effect.Ef_Counter;
			eSe play_se = eSe.b_se17;
			if(unit_attack.element != 0)
			{
				// Both enums are indexed from the element. Example: element 2 gives the effect
				// with value 1 and the sound with value 12.
				effect = (CommonDefine.Effect)(-1 + unit_attack.element);
				play_se = (eSe)(10 + unit_attack.element);
			}
			_effects.play(effect,to,true);
			
			// The sound is stopped before it is replayed, so a throw that lands during the same
			// sound restarts it.
			if(Sound.Instance.isPlayingSe(play_se))
				Sound.Instance.stopSe(play_se);
			Sound.Instance.playSe(play_se, false, 1f);
		}

        available = true;

        yield break;
	}
}
