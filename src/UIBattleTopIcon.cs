/*
 * Shows one counter of the battle top bar; AddDispNum, DispNum and DispStageNum change the target
 * value and replay the scale tween, while Update eases the shown number toward the target each
 * frame.
 */
using UnityEngine;

/// <summary>
/// バトルのUI表示
/// </summary>
public class UIBattleTopIcon : MonoBehaviour
{
    private const float COUNTUP_SPEED = 0.2f;

    private TweenScale _tweenScale;

    private UILabel _label;
    /// <summary>
    /// The label's starting text, used as the numeric format string for the count.
    /// </summary>
    private string _baseText;
    private float _dispNum;
    /// <summary>
    /// -1 means no maximum; DispStageNum sets it, after which the label reads count/max.
    /// </summary>
    private int _max = -1;

    public int _num { get; private set; }
    public Vector3 _pos { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="nguiScale">Nguiのスケール</param>
    public void Initialize(Vector3 nguiScale)
    {
        _label = GetComponentInChildren<UILabel>();
        _baseText = _label.text;

        var trans = transform;
        // World position divided per axis by the NGUI scale.
        this._pos = new Vector3(trans.position.x / nguiScale.x, trans.position.y / nguiScale.y, trans.position.z / nguiScale.z);
        _tweenScale = GetComponentInChildren<TweenScale>();

        _num = 0;
        _dispNum = 0f;
        _label.text = _num.ToString(_baseText);
    }

    /// <summary>
    /// 表示数字を更新
    /// </summary>
    /// <param name="num"></param>
    public void AddDispNum( int num = 1 )
    {
        _num += num;
        if( _tweenScale != null ) {
            _tweenScale.ResetToBeginning();
            _tweenScale.PlayForward();
        }
    }

    public void DispNum( int num )
    {
        if( _num != num ) {
            _num = num;
            if( _tweenScale != null ) {
                _tweenScale.ResetToBeginning();
                _tweenScale.PlayForward();
            }
        }
    }

    public void DispStageNum( int stage, int max ) 
    {
        // Nothing changes, not even the maximum, when the stage number is unchanged.
        if (_num != stage) {
            _num = stage;
            _max = max;
            if (_tweenScale != null) {
                _tweenScale.ResetToBeginning();
                _tweenScale.PlayForward();
            }
        }
    }

    /// <summary>
    /// 表示数字の更新
    /// </summary>
    void Update()
    {
        if (_num != (int)_dispNum)
        {
            // Gaps of 1 or less, including any drop, snap straight to the target; larger gaps
            // close by 20% per frame, e.g. from 0 toward 10: 2, 3.6, 4.88, and so on until within
            // 1.
            if (_num - (int)_dispNum <= 1)
            {
                _dispNum = _num;
            }
            else
            {
                _dispNum += COUNTUP_SPEED * (_num - _dispNum);
            }

            if (_max > 0)
            {
                _label.text = ((int)_dispNum).ToString() + "/" + _max.ToString();
            }
            else
            {
                _label.text = ((int)_dispNum).ToString(_baseText);
            }
        }
    }
}
