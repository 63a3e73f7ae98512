/*
 * Coroutine that shows an enemy action name in a label and sprite near the top of the screen: it
 * plays the "in" tweens, holds 1.5 seconds, plays "out" and hides again. Start must have run
 * first, as it caches the parts and the UI Root width.
 */
using UnityEngine;
using System.Collections;

public class EnemyActionNameWindow : MonoBehaviour
{
	private const float _WINDOW_TIME = 1.5f;
	
	private UILabel _label;
	private UISprite _sprite;
	private UITweener[] _tweens;
	private Transform _transform;
	
	int _ui_root_width;

	private void Start()
	{
		_ui_root_width = GameObject.Find("UI Root").GetComponent<UIRoot>().manualWidth;
		_label = GetComponentInChildren<UILabel>();
		_sprite = GetComponentInChildren<UISprite>();
		_tweens = NGUITweenUtility.GetTweeners(gameObject);
        NGUITweenUtility.Pause(_tweens);
		_label.enabled = false;
        _sprite.enabled = false;
		_transform = transform;
	}
	
	public IEnumerator Play(float nguiPosX, string skillName)
	{
		// An enabled label marks a window already showing, so overlapping calls return at once.
		if (_label.enabled)
		{
			yield break;
		}
		Sound.Instance.playSe(eSe.s_se5);
		_label.enabled = true;
		_label.text = skillName;
        _sprite.enabled = true;
		
		if (_sprite.width < _ui_root_width)
		{
			// Keeps the sprite inside the root width: a 640 root with a 200 sprite clamps x to
			// -220..220.
			nguiPosX = Mathf.Clamp(nguiPosX, -_ui_root_width / 2 + _sprite.width / 2, _ui_root_width / 2 - _sprite.width / 2);
		}
		_transform.localPosition = new Vector3(nguiPosX, 205, 0);
		NGUITweenUtility.Play(_tweens, "in");
        while (NGUITweenUtility.IsPlaying(_tweens))
        {
            yield return 0;
        }
		yield return new WaitForSeconds(_WINDOW_TIME);
        NGUITweenUtility.Play(_tweens, "out");
        while (NGUITweenUtility.IsPlaying(_tweens))
        {
            yield return 0;
        }
		_label.enabled = false;
        _sprite.enabled = false;
	}
}
