/*
 * Turns single-pointer battle input into crane control, long-press unit info and, in touch-move
 * mode, dragging and throwing units. Update returns at once while the tutorial, pause or
 * first-down lock is set, and hands over to UpdateUnitMove in touch-move mode. Otherwise it runs
 * UpdateInput, which sorts a press into an upper or lower screen band and times it, then
 * UpdateUnitDetail, and then UpdateCrane if _manager._LR_isControllable is set. Reset leaves any
 * touch state, and the pause, touch-move and tutorial setters all go through it.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
  /// <summary>
  /// The bands are fractions of screen height. The upper band runs from 0.4 to 0.58 and the lower
  /// band from _DOWNER_BOTTOM to 0.4, so a pointer exactly at 0.4 starts neither.
  /// </summary>
  private const float _UPPER_TOP       = 0.58f;
  /// <summary>
  /// This value is not const because Initialize replaces it with one derived from the aspect ratio.
  /// </summary>
  private       float _DOWNER_BOTTOM   = 0.12f;
  private const float _UPPER_BOTTOM    = 0.4f;
  private const float _DOWNER_TOP      = 0.4f;
  private const float _LONG_SELECT_TIME = 0.5f;

  private enum eTouchStart
  {
    None = 0,
    Upper,
    Downer
  }
  /// <summary>
  /// This buffer serves OverlapPointNonAlloc, so at most five colliders under the pointer are
  /// examined.
  /// </summary>
  private Collider2D[]      _colUnits = new Collider2D[5];
  private Vector2          _old_touch_pos;
  private float            _pressTime;
  private eTouchStart      _touch_start;
  private float            _touch_pos_x_min;
  private float            _touch_pos_x_max;
  private Part_Battle      _part_battle;
  private Camera           _battleCamera;
  private CraneSelecter    _manager;
  private UIBattleMonsterInfo _info;
  private UIRoot _ui_root;
  private Camera _ui_camera;
  private BattleUnitBase   _selectbub;
  private Vector3          _unit_move;
  private Vector3          _old_touch_point;
  public bool _is_first_down_locked { get; set; }

  private bool             _isPause = false;
  private bool             _is_touchmove;
  private bool             _is_tutorial;
  private bool             _is_tutorial_first;

  public void Initialize(CraneSelecter manager, UIBattleMonsterInfo info)
  {
    float aspect = (float)Screen.height / (float)Screen.width;
    // A taller screen raises the lower band's bottom. A 1080x1920 portrait screen gives 0.15 *
    // 1.78 - 0.096, about 0.17, while 640x960 gives about 0.13.
    _DOWNER_BOTTOM = 0.15f * aspect - 0.096f;
    _part_battle = Part_Battle.instance;
    Input.multiTouchEnabled = false;
    _manager = manager;
    _info = info;
    _battleCamera = GameObject.Find("Battle_Camera").camera;
    // The screen x of world points x = -2 and x = 2 at depth 8.5 bound the touch range, which
    // UpdateCrane maps back onto crane positions.
    _touch_pos_x_min = _battleCamera.WorldToScreenPoint(new Vector3(-2.0f, 0.0f, 8.5f)).x;
    _touch_pos_x_max = _battleCamera.WorldToScreenPoint(new Vector3(2.0f, 0.0f, 8.5f)).x;
    _ui_root = GameObject.Find("UI Root").GetComponent<UIRoot>();
    _ui_camera = GameObject.Find("UI Root/Camera").camera;
    _is_first_down_locked = _part_battle._saveData.is_downed;
  }

  private void Update()
  {

    if(_is_tutorial == true || _isPause == true || _is_first_down_locked == true)
    {
      return;
    }

    if (_is_touchmove)
    {
      UpdateUnitMove();
      return;
    }

    // When _is_tutorial_first is set, a pointer more than 80 UI-root units from the tutorial's
    // last referenced point cancels the touch. Comparing squared lengths avoids a square root.
    if(_is_tutorial_first)
    {
      Vector3 pos = (_ui_camera.ScreenToWorldPoint(Input.mousePosition));
      pos = new Vector3(pos.x / _ui_root.transform.localScale.x, pos.y / _ui_root.transform.localScale.y);
      if((Tutorial.Instance.lastReferedPos_ - pos).sqrMagnitude > 80 * 80)
      {
        this.Reset();
        return;
      }
    }


    UpdateInput();

    UpdateUnitDetail();

    if (!_manager._LR_isControllable)
    {
      return;
    }

    // While the upper band is held, the pointer is copied every frame, so the crane follows the
    // finger. In the lower band the position is only captured at press and at a short release.
    if (_touch_start == eTouchStart.Upper)
    {
      _old_touch_pos = Input.mousePosition;
    }


    UpdateCrane();

  }


	/// <summary>
	/// インプット処理
	/// </summary>
	private void UpdateInput()
  {
    if (_manager._controllCrane == null)
    {
      Reset();
      return;
    }

    // Once a press has started, _pressTime grows every frame until release sets it back to 0. This
    // lets the branch below start a press only once.
    if(_pressTime > 0)
    {
      _pressTime += Time.deltaTime;
    }

    // A press only starts while the crane accepts control. Otherwise _pressTime stays 0, and the
    // release does not close the info panel.
    if (Input.GetMouseButton(0) && _manager._controllCrane._crane.isControllEnabled_ && _pressTime <= 0.0f)
    {
      _pressTime += Time.deltaTime;
      if (_touch_start == eTouchStart.None)
      {
        if (Input.mousePosition.y / Screen.height > _DOWNER_TOP)
        {
          if (Input.mousePosition.y / Screen.height < _UPPER_TOP)
          {
            _touch_start = eTouchStart.Upper;
            _manager._controllCrane._crane.isSelectedDown = false;
            _manager._controllCrane._crane.isTouchMove = true;
          }
        }
        if (Input.mousePosition.y / Screen.height > _DOWNER_BOTTOM)
        {
          if (Input.mousePosition.y / Screen.height < _UPPER_BOTTOM)
          {
            _touch_start = eTouchStart.Downer;
            _manager._controllCrane._crane.isTouchMove = false;
            _manager._controllCrane._crane.isSelectedDown = false;
            _old_touch_pos = Input.mousePosition;
          }
        }
      }
    }

    if (!Input.GetMouseButton(0))
    {
      if (_touch_start == eTouchStart.Upper)
      {
        _touch_start = eTouchStart.None;
      }
      else if (_touch_start == eTouchStart.Downer)
      {
        _touch_start = eTouchStart.None;

        // A lower-band tap shorter than _LONG_SELECT_TIME requests a drop at the release position.
        // A longer hold counts as a long press for unit info.
        if (_pressTime < _LONG_SELECT_TIME)
        {
          _manager._controllCrane._crane.isSelectedDown = true;
          _old_touch_pos = Input.mousePosition;
        }
      }

      if(_selectbub != null)
      {
        _selectbub.ResetOtherDark(0.2f);
        _selectbub = null;
      }
      if(_pressTime > 0)
      {
        StartCoroutine(_info.EndInfo());
      }

      _pressTime = 0.0f;
    }
  }

  private void UpdateCrane()
  {
    CraneCtrlOption option = LocalSaveData.Instance.craneCtrlOption_;

    if (_manager._controllCrane._crane.isTouchMove)
    {
      if (option.enableSideCtrlByTouch_)
      {
        _old_touch_pos.x = Mathf.Clamp(_old_touch_pos.x, _touch_pos_x_min, _touch_pos_x_max);
        // The clamped screen x maps linearly onto -2..2. With min 100, max 500 and x 400, the
        // target is -2 + 4 * 0.75 = 1.
        float touch_pos_x = -2.0f + 4.0f * (_old_touch_pos.x - _touch_pos_x_min) / (_touch_pos_x_max - _touch_pos_x_min);
        if (touch_pos_x > _manager._controllCrane._crane.craneTransform.position.x)
        {
          if (!Sound.Instance.isPlayingSe(eSe.b_se4))
            Sound.Instance.playSe(eSe.b_se4, false); 
          _manager._controllCrane._crane.SetCraneMoveRight(touch_pos_x, true);
        }
        else if (touch_pos_x < _manager._controllCrane._crane.craneTransform.position.x)
        {
          if (!Sound.Instance.isPlayingSe(eSe.b_se4))
            Sound.Instance.playSe(eSe.b_se4, false); 
          _manager._controllCrane._crane.SetCraneMoveLeft(touch_pos_x, true);
        }
        else
        {
          Sound.Instance.stopSe(eSe.b_se4);
        }
      }
    }
    else if (_manager._controllCrane._crane.isSelectedDown)
    {
      // The drop proceeds only if no side move was needed or the move call returned false. With
      // side control off, it proceeds at once.
      bool down_enabled = true;
      // 左右移動
      if (option.enableSideCtrlByTouch_)
      {
        _old_touch_pos.x = Mathf.Clamp(_old_touch_pos.x, _touch_pos_x_min, _touch_pos_x_max);
        float touch_pos_x = -2.0f + 4.0f * (_old_touch_pos.x - _touch_pos_x_min) / (_touch_pos_x_max - _touch_pos_x_min);
        if (touch_pos_x > _manager._controllCrane._crane.craneTransform.position.x)
        {
          if (!Sound.Instance.isPlayingSe(eSe.b_se4))
            Sound.Instance.playSe(eSe.b_se4, false); 
          down_enabled = false;
          down_enabled = !_manager._controllCrane._crane.SetCraneMoveRight(touch_pos_x, true);
        }
        else if (touch_pos_x < _manager._controllCrane._crane.craneTransform.position.x)
        {
          if (!Sound.Instance.isPlayingSe(eSe.b_se4))
            Sound.Instance.playSe(eSe.b_se4, false); 
          down_enabled = false;
          down_enabled = !_manager._controllCrane._crane.SetCraneMoveLeft(touch_pos_x, true);
        }
      }
      // 下移動
      if (option.enableDownCtrlByTouch_ && down_enabled)
      {
        Sound.Instance.stopSe(eSe.b_se4);
        if (!_manager._pressDownCenter)
        {
          _manager._pressDownCenter = true;
        }
        // Clearing the flag makes each tap request the drop only once.
        _manager._controllCrane._crane.isSelectedDown = false;
      }
    }
  }

  private void UpdateUnitDetail()
  {
    // Info opens on a lower-band hold past _LONG_SELECT_TIME, with no unit selected, outside
    // fever, and while no info is already shown.
    if(Input.GetMouseButton(0) && _touch_start == eTouchStart.Downer && 
      _pressTime > _LONG_SELECT_TIME && _selectbub == null&& !_part_battle._codedData.is_fever && _info._is_on_display == false)
    {
      Ray ray = _battleCamera.ScreenPointToRay(Input.mousePosition);
      // The ray direction is scaled so its z is 8.5, the depth used for the touch range. The ray
      // origin is not added.
      Vector3 hit_pos = ray.direction * 8.5f / ray.direction.z;
      int cnt = Physics2D.OverlapPointNonAlloc(hit_pos, _colUnits);

      for (int i = 0; i < cnt && i < _colUnits.Length; ++i)
      {
        if (_colUnits[i].gameObject.tag != "Units")
        {
          continue;
        }
        Debug.Log(_colUnits[i].gameObject.name);

        // The as-cast yields null for components that are not BattleUnitMonstor, and those are
        // skipped.
        _selectbub = _colUnits[i].GetComponent<BattleUnitBase>() as BattleUnitMonstor;

        if(_selectbub == null)
        {
          continue;
        }
        UnitData data = _selectbub._unitData;
        if (data.unitId_ >= 100001)
        {
          continue;
        }
        _selectbub.SetOtherDark(0.2f);
        _info.gameObject.SetActive(true);
        StartCoroutine(_info.DisplayInfo(data, _selectbub._skillAttack._restTurn, _selectbub._slot_id == 0, _selectbub._slot_id == 5));
        break;
      }

    }

  }


    private void UpdateUnitMove()
    {
        // On a held frame with nothing selected, this takes the first collider tagged Units or
        // ChainUnit that has a rigidbody and is not being thrown. It makes that unit kinematic so
        // physics leaves it to the drag.
        if (Input.GetMouseButton(0) && _selectbub == null)
        {
            Ray ray      = _battleCamera.ScreenPointToRay(Input.mousePosition);
            Vector3 hitPos = ray.direction * 8.5f / ray.direction.z;
            int cnt      = Physics2D.OverlapPointNonAlloc(hitPos, _colUnits);

            for (int i = 0; i < cnt && i < _colUnits.Length; ++i)
            {
                string tag = _colUnits[i].gameObject.tag;
                if (tag != "Units" && tag != "ChainUnit")
                {
                    continue;
                }
                Debug.Log(_colUnits[i].gameObject.name);

                _selectbub = _colUnits[i].GetComponent<BattleUnitBase>();

                if (_selectbub == null)
                {
                    continue;
                }
                if (_selectbub._rigidbody2d == null)
                {
                    _selectbub = null;
                    continue;
                }

                if (_selectbub._isInThrowRoutin)
                {
                    _selectbub = null;
                    continue;
                }
                // Because the reference starts at the unit's own position, the first drag frame
                // pulls the unit toward the finger, within the speed limit below.
                _old_touch_point = _selectbub._transform.position;
                _selectbub._rigidbody2d.isKinematic = true;
                Sound.Instance.playSe(eSe.b_se42);

                break;
            }

        }
        else if (_selectbub != null)
        {
            if (Input.GetMouseButton(0))
            {
                Ray ray = _battleCamera.ScreenPointToRay(Input.mousePosition);
                Vector3 tPos = ray.direction * 8.5f / ray.direction.z;
                Vector3 diff = tPos - _old_touch_point;

                Vector3 nextPos = _selectbub._transform.position;
                nextPos += diff;

                nextPos.x = Mathf.Clamp(nextPos.x, BattleUnitController._IN_BOX_MIN_POS.x, BattleUnitController._IN_BOX_MAX_POS.x);
                nextPos.y = Mathf.Clamp(nextPos.y, BattleUnitController._IN_BOX_MIN_POS.y, BattleUnitController._IN_BOX_MAX_POS.y);



                _unit_move = nextPos - _selectbub._transform.position;
                // Each step is capped at 10 units per second. At a deltaTime of about 0.0167 that
                // is about 0.17 per frame.
                _unit_move = Mathf.Min(_unit_move.magnitude, 10.0f * Time.deltaTime) * _unit_move.normalized;
                _selectbub._transform.position += _unit_move;
                _old_touch_point = tPos;
            }
            else
            {
                // On release, the last step divided by the frame time becomes the velocity, so the
                // unit is thrown at its drag speed.
                _selectbub._rigidbody2d.velocity = _unit_move / Time.deltaTime;
                _selectbub._rigidbody2d.isKinematic = false;
                _selectbub = null;
            }
        }
    }


    public void Reset()
  {
    _touch_start = eTouchStart.None;
    if (_manager._controllCrane != null)
    {
      _manager._controllCrane._crane.isSelectedDown = false;
      _manager._controllCrane._crane.isTouchMove = false;
    }
    if (_selectbub != null)
    {
      // In touch-move mode a held unit is thrown with its drag velocity. Otherwise it was an info
      // selection, so the darkening is undone.
      if(_is_touchmove == true)
      {
        _selectbub._rigidbody2d.velocity = _unit_move / Time.deltaTime;
        _selectbub._rigidbody2d.isKinematic = false;
      } else
      {
        _selectbub.ResetOtherDark(0.2f);
      }

      _selectbub = null;
    }

    if(_pressTime > 0)
    {
      StartCoroutine(_info.EndInfo());
    }

    _pressTime = 0.0f;
  }

  public void SetPause(bool isPause)
  {
    _isPause = isPause;
    if(_isPause)
    {
      Reset();
    }
  }

  public void setTouchMove(bool is_touch)
  {
    // Reset runs before the mode changes, so a unit held under the old mode is released the way
    // that mode handles it.
    Reset();
    _is_touchmove = is_touch;
  }

  public void SetTutorial(bool isTutorial, bool isFirst = false)
  {
    _is_tutorial = isTutorial;
    _is_tutorial_first = isFirst;
    Reset();
  }
}
