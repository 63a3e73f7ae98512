/*
 * Shows an item's level. The level setter clamps the value, hides the fill at level 1, and
 * otherwise shows that level's sprite and plays the tweens found by Initialize. Initialize must
 * therefore run before level is set. Execute attaches the level's effect once, and Unexecute
 * detaches and hides it. At level 3, Update punches the scale at each whole-second boundary while
 * no tween is playing.
 */
using UnityEngine;
using CommonDefine;

public class UIBattleItemLevel : MonoBehaviour
{
    // 子供要素
    [SerializeField]
    Transform         _transform        ;  // 3dtransform* 親
    [SerializeField]
    SpriteRenderer    _sprite_renderer  ;  // 塗りつぶし
    [SerializeField]
    GameObject        _gameobject       ;  // 回転

    private UITweener[] _tweens;

    [SerializeField]
    System.Collections.Generic.List<BattleItemLevel> _level_data;

    GameObject _executing_Effect = null;

    public int level
    {
        get { return _level; }
        set
        {
            // For example, with 3 entries, 0 becomes 1 and 5 becomes 3. The Find lookups here and
            // below rely on an entry whose level equals each value from 1 to Count.
            _level = Mathf.Clamp(value, 1, _level_data.Count);
            if (_level == 1)
            {
                // Scaling x and y to 0 hides the indicator at level 1, and no tween plays.
                _transform.localScale = new  Vector3(0.0f, 0.0f ,1.0f);
                _sprite_renderer.enabled = false;
            }
            else
            {
                _sprite_renderer.enabled = true;
                _sprite_renderer.sprite = _level_data.
                                    Find(a => a.level == _level).sprite;

                NGUITweenUtility.Play(_tweens, string.Empty);
            }
        }
    }

    public float radius
    {
        get { return _level_data.
                        Find(a => a.level == _level).radius; }
    }
    public string sprite
    {
        get { 
                Sprite spr = _level_data.Find(a => a.level == _level).sprite; 
                return spr != null ? spr.name : string.Empty;
        }
    }
    int _level = 1;
    float _oldTime;

    public UIBattleItemLevel Initialize()
    {
        _transform.localScale = Vector3.zero;
        _oldTime              = Time.time;
        _tweens = NGUITweenUtility.GetTweeners(gameObject, string.Empty);
        return this;
    }
    public void Execute()
    {
        if (_level == 1)
        {
            return;
        }

        if (_executing_Effect == null)
        {
            // The effect is created only once per Execute/Unexecute cycle; repeated calls while it
            // exists do nothing.
            _executing_Effect = Part_Battle.instance._effectController.playOnParent(
                _level_data.Find(a => a.level == _level).effect, _transform, true);
        }
    }
    public void Unexecute()
    {
        if (_executing_Effect != null)
        {
            // The effect is moved back under the effect controller before being deactivated, so it
            // no longer follows this object.
            _executing_Effect.transform.parent = Part_Battle.instance._effectController.transform;
            _executing_Effect.SetActive(false);
        }
        _executing_Effect    = null;
    }

    void Update()
    {
        // Resets the world rotation every frame, so the indicator stays upright whatever its
        // parent does.
        _transform.eulerAngles = Vector3.zero;
        float time = Time.time;

        // The integer comparison is true once per whole second, for example when time goes from
        // 4.98 to 5.01.
        if (_level      == 3            &&
            (int)_oldTime != (int)time  &&
            !NGUITweenUtility.IsPlaying(_tweens, string.Empty))
        {
            iTween.PunchScale(_gameobject,
                iTween.Hash("x", 0.25f, "y", 0.25f, "time", 0.7f)
                );
        }

        _oldTime = time;    
    }
}

[System.Serializable]
public class BattleItemLevel {

    public int level;
    public CommonDefine.Effect  effect;
    public Sprite               sprite;
    public float                radius;
}
