/*
 * Draws one star of the fever gauge, taking its level from its object name, so an object named 3
 * has level 2. GetEffectAlpha stores the current fever level in a static slot (0 for the own side,
 * 1 for the colosseum opponent) and advances a shared glow phase. Each star's Update reads those
 * statics: it fills stars below the current level, shows the fraction on the star at that level
 * and hides the rest. Every star's Start resets both static levels to 0.
 */
using UnityEngine;
using System.Collections;

public class UIBattleFeverStar : MonoBehaviour
{

	public const float FEVER_STAR_MAX = 20f;
	private const float _BASE_LIGHT_POWER = 0.3f;	// フィーバー状態の基準となる明度
	private const float _SWING_LIGHT_POWER = 0.5f;	// フィーバー状態の明度の波幅
	

	public int	_level { get; set; }
	private float _oldLevel;
	private UISprite _sprite;
	private UITexture _effect;
	private UIProgressBar _gauge;
	private TweenScale _tween;
	private Transform _transform;
	private static float _s_rad;
	private static float _s_alpha;
	private System.Collections.IEnumerator _pop_scale_routine;
	public bool _is_colosseum_opposite { get; set; }
	private static float[] _s_currentLevel = new float[2];

	/// <summary>
	/// Outside fever, the phase speed grows with level: level 0 gives 0.5 turns/s and level 20
	/// gives 0.75; in fever it is 1 turn/s. The result swings as 0.3*(0.3±0.5), about -0.06 to
	/// 0.24, outside fever, and as 0.3±0.5, -0.2 to 0.8, in fever.
	/// </summary>
	public static float GetEffectAlpha(float level ,bool isFever , bool is_colosseum_opposite = false)
	{
		if(is_colosseum_opposite)
		{
			_s_currentLevel[1] = level;
		}
		else
		{
			_s_currentLevel[0] = level;
		}
		if(!isFever)
		{
			_s_rad += Time.deltaTime * Mathf.PI * ( 1.0f + 0.5f * (level) / FEVER_STAR_MAX );	// ゆるく明滅
			_s_alpha = _BASE_LIGHT_POWER * (_BASE_LIGHT_POWER + _SWING_LIGHT_POWER * Mathf.Cos( _s_rad ) );

			return _s_alpha;
		}
		else
		{
			_s_rad += Time.deltaTime * Mathf.PI * 2.0f;	// フィーバー時は1回転/sec
			_s_alpha = _BASE_LIGHT_POWER + _SWING_LIGHT_POWER * Mathf.Cos( _s_rad );
			
			return _s_alpha;

		}
	}

	// Use this for initialization
	void Start()
	{
		_level = int.Parse(name) - 1;
		_oldLevel = 0f;
		_s_currentLevel[0] = _oldLevel;
		_s_currentLevel[1] = _oldLevel;
		_sprite = GetComponent<UISprite>();
		_gauge = GetComponent<UIProgressBar>();
		_tween = GetComponent<TweenScale>();
		_sprite.enabled = false;

		_transform = transform;
		_effect = GetComponentInChildren<UITexture>();
		_effect.enabled = false;
	}

	// Update is called once per frame
	public void Update()
	{
		int flevel = 0;
		if(_is_colosseum_opposite)
		{
			flevel = Mathf.FloorToInt(_s_currentLevel[1]);
		}
		else
		{
			flevel = Mathf.FloorToInt(_s_currentLevel[0]);
		}
		// For level 2.4 (flevel 2), stars 0 and 1 are full and glow, star 2 shows gauge 0.4, and
		// stars 3 and up are hidden.
		if(_level <= flevel)
		{
			_sprite.enabled = true;

			if(_level < flevel)
			{
				int oldInt = Mathf.FloorToInt(_oldLevel);
				// The pop plays only on the star that was just filled: going from 1.9 to 2.1 pops
				// star 1.
				if(oldInt < flevel
				   && flevel - 1 == _level)
				{
					PopScale();
				}

				_gauge.value = 1f;
				_effect.alpha = _s_alpha;
				_effect.enabled = true;
			}
			else if(_level == flevel)
			{
				if(_is_colosseum_opposite)
				{
					_gauge.value = _s_currentLevel[1] - _level;
				}
				else
				{
					_gauge.value = _s_currentLevel[0] - _level;
				}
				_effect.alpha = 0f;
				_effect.enabled = false;
			}
		}
		else if(_sprite.enabled)
		{
			_sprite.enabled = false;
			_effect.alpha = 0f;
			_effect.enabled = false;
		}
		// Scale is held at one except while a pop is running.
		if( null == _pop_scale_routine)
		{
			_transform.localScale = Vector2.one;
		}

		if(_is_colosseum_opposite)
		{
			_oldLevel = _s_currentLevel[1];
		}
		else
		{
			_oldLevel = _s_currentLevel[0];
		}
	}

	private void PopScale()
	{
		if(null != _pop_scale_routine)
		{
			return;
		}

		_pop_scale_routine = PopScaleRoutine();
		StartCoroutine(_pop_scale_routine);
	}

	/// <summary>
	/// Waits until the tween has disabled itself and at least its duration has passed, then clears
	/// the routine so the next pop can start.
	/// </summary>
	private IEnumerator PopScaleRoutine()
	{
		Sound.Instance.playSe(eSe.b_se2);

		_tween.enabled = true;
		_tween.ResetToBeginning();
		_tween.PlayForward();

		var stTime = Time.time;

		while(_tween.enabled || Time.time - stTime <= _tween.duration )
		{
			yield return 0;
		}


		_transform.localScale = Vector3.one;
		_pop_scale_routine = null;
	}


}
