/*
 * Shows the battle's status icons in two rows of slots, an enemy row and a crane row, chosen by
 * where the icon's enum value falls. LoadData and AddState place icons, reusing an entry that
 * already shows the same sprite or has been freed (turn below zero), otherwise cloning the
 * template icon found in Start. CountTurn and the colosseum coroutine UpdateOpposite both wait for
 * icons whose turn hit zero to settle, pack the active icons forward, then wait until none is
 * moving. In colosseum battles Update publishes this side's active icons each frame until
 * UpdateOpposite switches to mirroring the opponent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIBattleSkillIconManager : MonoBehaviour {

    #region public使用コード
    /// <summary>
    /// Order carries meaning: LoadData offsets from icon_element_l_fire and icon_tribe01 by element
    /// and race numbers, and every value from Skill_CraneIcon01 on, including the icon_element_d
    /// entries and icon_debuff, is routed to the crane row.
    /// </summary>
    public enum eSkillIcon
    {
        icon_element_l_fire,
        icon_element_l_wood,
        icon_element_l_water,
        icon_element_l_light,
        icon_element_l_dark,
        icon_tribe01,
        icon_tribe02,
        icon_tribe03,
        icon_tribe04,
        icon_tribe05,
        icon_tribe06,
        icon_tribe07,
        icon_tribe08,
        icon_tribe09,
        icon_tribe10,
        Skill_CraneIcon01,
        Skill_CraneIcon02,
        Skill_CraneIcon03,
        Skill_CraneIcon04,
        Skill_CraneIcon05,
        Skill_CraneIcon06,
        icon_element_d_fire,
        icon_element_d_wood,
        icon_element_d_water,
        icon_element_d_light,
        icon_element_d_dark,
        icon_debuff,
        Max,
    }

    public GameObject _iconObj { get; private set; }
    #endregion



    #region private使用型
    #endregion



    #region private使用定数
    /// <summary>
    /// Slot counts; AddState indexes the position arrays by list index, so a seventh enemy icon
    /// would fall outside them; a fourth or later crane icon takes the last crane slot.
    /// </summary>
    private const int _ENEMY_ICON_MAX = 6;
    private const int _CRANE_ICON_MAX = 3;
    #endregion



    #region private使用変数
    private Transform _transform;
    /// <summary>
    /// Slots whose skill_posNN child is missing stay at Vector3.zero.
    /// </summary>
    private Vector3[] _enemyIconPos = new Vector3[_ENEMY_ICON_MAX];
    private Vector3[] _craneIconPos = new Vector3[_CRANE_ICON_MAX];

    private List<UIBattleSkillIconController> _enemyIconList = new List<UIBattleSkillIconController>();
    private List<UIBattleSkillIconController> _craneIconList = new List<UIBattleSkillIconController>();

    /// <summary>
    /// Set in Start from the battle save state; Update publishes icons only while this is true.
    /// </summary>
    private bool _is_colosseum;
    /// <summary>
    /// Set by UpdateOpposite; once true, Update stops writing this side's icons to the colosseum
    /// traffic.
    /// </summary>
    public bool _is_opposite;
    private ColosseumDataManager _colosseumData;
    #endregion



    #region public使用メソッド
    private void Start()
    {
        var instance = Part_Battle.instance;
        _is_colosseum = instance._saveData.state == Part_Battle.eState.Colosseum;
        _transform = transform;

        for( int i = 0; i < _ENEMY_ICON_MAX; i ++ ) 
        {
            // Looks for skill_pos01 through skill_pos06, the number zero-padded to two digits.
            var pos = _transform.FindChild("skill_pos" + (i + 1).ToString("00"));
            if( pos != null ) {
                _enemyIconPos[i] = pos.localPosition;
            }
        }
        for (int i = 0; i < _CRANE_ICON_MAX; i++)
        {
            // Unlike the enemy slots, every crane_posNN child must exist, since a missing one
            // makes the chained localPosition access throw.
            _craneIconPos[i] = _transform.FindChild("crane_pos" + (i + 1).ToString("00")).localPosition;
        }

        // This child is both the first enemy list entry and the template AddState clones, so it
        // must be found before any AddState call.
        _iconObj = _transform.FindChild("skill_icon01").gameObject;
        var icon = _iconObj.GetComponent<UIBattleSkillIconController>();
        icon.Initialize();
        _enemyIconList.Add(icon);

        // Saved skill states are not restored while the battle is inside a gimmick.
        if (!instance._codedData.is_in_gimmick) LoadData(instance._saveData.skill_state);
    }

    //---------------------------------------------------------------
    // スキル状態をロードする
    //   []   save : セーブデータ
    //   
    public void LoadData(List<SkillSaveData> save)
    {
        foreach( var skill in save ) {
            // Only skills with a non-negative remaining turn are shown.
            if (skill.rest_execute_turn < 0) continue;

            var m_skill = MasterData.getUnitSkillData(skill.m_skill_id);

            // Skill types 7, 6 and 29 map to the first three crane icons; type 4 may add an
            // element icon and a race icon, each only when its value is nonzero; any other type
            // adds nothing.
            switch( m_skill.skill_type ) {
            case 7: AddState(eSkillIcon.Skill_CraneIcon01, skill.rest_execute_turn); break;
            case 6: AddState(eSkillIcon.Skill_CraneIcon02, skill.rest_execute_turn); break;
            case 29: AddState(eSkillIcon.Skill_CraneIcon03, skill.rest_execute_turn); break;
            case 4:
                // Element numbers count from 1: element_1 = 3 gives icon_element_l_fire + 2, which
                // is icon_element_l_water; race_1 works the same way from icon_tribe01.
                if (m_skill.element_1 != 0) AddState((eSkillIcon)((int)eSkillIcon.icon_element_l_fire + m_skill.element_1 - 1), skill.rest_execute_turn);
                if (m_skill.race_1 != 0) AddState((eSkillIcon)((int)eSkillIcon.icon_tribe01 + m_skill.race_1 - 1), skill.rest_execute_turn);
                break;
            }
        }

        // The crane power-down and weight-down counters come from the battle save data rather than
        // the skill list, and their icons are shown without a number (see AddState).
        BattleSaveData instance = Part_Battle.instance._saveData;
        if( instance.crane_power_down_turn > 0 ) 
        {
            AddState(eSkillIcon.Skill_CraneIcon04, instance.crane_power_down_turn );
        }
        if( instance.crane_weight_down_turn > 0 ) 
        {
            AddState(eSkillIcon.Skill_CraneIcon05, instance.crane_weight_down_turn );
        }
    }

    //---------------------------------------------------------------
    // コロ制用
    //
    public IEnumerator UpdateOpposite()
    {
        // Marks this manager as showing the opponent, which stops Update from overwriting the
        // published icons of this side.
        _is_opposite = true;

        // Runs once per frame until ColosseumDataManager.instance becomes null, then ends.
        while (true)
        {
            if (ColosseumDataManager.instance != null)
            {
                var traffic = ColosseumDataManager.instance._oppositeTraffic;
                var icons = traffic.icons;
                // Each listed icon not already active in either row is added with a turn count of
                // 999; already-active ones are skipped so they are not re-added every frame.
                foreach (int icon in icons)
                {
                    if (_enemyIconList.Find(
                        item => (int)item._icon == icon && item._turn > 0) != null) continue;
                    if (_craneIconList.Find(
                        item => (int)item._icon == icon && item._turn > 0) != null) continue;

                    AddState((eSkillIcon)icon, 999);
                }

                // Any active icon the opponent no longer lists is driven to turn 0 to end it.
                bool is_removed = false;
                foreach (var icon in _enemyIconList)
                {
                    if (icon._turn > 0 && icons.Contains((int)icon._icon) == false)
                    {
                        icon.CountToTurn(0, false);
                        is_removed = true;
                    }
                }
                foreach (var icon in _craneIconList)
                {
                    if (icon._turn > 0 && icons.Contains((int)icon._icon) == false)
                    {
                        icon.CountToTurn(0, false);
                        is_removed = true;
                    }
                }

                if (is_removed)
                {
                    // Same settle, pack and wait sequence as CountTurn, run only when something
                    // was removed.
                    while (true)
                    {
                        yield return 0;
                        bool isToContinue = false;
                        foreach (UIBattleSkillIconController icon in _enemyIconList)
                        {
                            if (icon._turn == 0) isToContinue = true;
                        }
                        foreach (UIBattleSkillIconController icon in _craneIconList)
                        {
                            if (icon._turn == 0) isToContinue = true;
                        }
                        if (!isToContinue) break;
                    }

                    int posIndex = 0;
                    for (int i = 0; i < _enemyIconList.Count; i++)
                    {
                        if (_enemyIconList[i]._turn == -1) continue;
                        UIBattleSkillIconController tmp = _enemyIconList[i];
                        _enemyIconList[i] = _enemyIconList[posIndex];
                        _enemyIconList[posIndex] = tmp;
                        StartCoroutine(_enemyIconList[posIndex].RiseUp(_enemyIconPos[posIndex]));
                        posIndex++;
                    }
                    posIndex = 0;
                    for (int i = 0; i < _craneIconList.Count; i++)
                    {
                        if (_craneIconList[i]._turn == -1) continue;
                        UIBattleSkillIconController tmp = _craneIconList[i];
                        _craneIconList[i] = _craneIconList[posIndex];
                        _craneIconList[posIndex] = tmp;
                        StartCoroutine(_craneIconList[posIndex].RiseUp(_craneIconPos[Mathf.Min(posIndex, _CRANE_ICON_MAX - 1)]));
                        posIndex++;
                    }

                    while (true)
                    {
                        yield return 0;
                        bool isToContinue = false;
                        foreach (UIBattleSkillIconController icon in _enemyIconList)
                        {
                            if (icon._isMoving) isToContinue = true;
                        }
                        foreach (UIBattleSkillIconController icon in _craneIconList)
                        {
                            if (icon._isMoving) isToContinue = true;
                        }
                        if (!isToContinue) break;
                    }
                }
            }
            else
            {
                break;
            }

            yield return 0;
        }
    }

    void Update()
    {
        // Only in a colosseum battle and only while showing this side; the list is rebuilt from
        // scratch each frame, so it matches the icons whose turn is above zero.
        if (_is_colosseum == false || _is_opposite) return;
        if (ColosseumDataManager.instance == null) return;

        var traffic = ColosseumDataManager.instance._thisTraffic;
        traffic.icons.Clear();
        foreach (var icon in _enemyIconList)
        {
            if( icon._turn > 0 ) traffic.icons.Add((int)icon._icon);
        }
        foreach (var icon in _craneIconList)
        {
            if (icon._turn > 0) traffic.icons.Add((int)icon._icon);
        }
    }

    //---------------------------------------------------------------
    // アイコンを削る
    //
    public IEnumerator CountTurn()
    {
        // Counting is left to each icon's controller; freed (negative) and ended (zero) icons are
        // skipped.
        foreach( var icon in _enemyIconList ) {
            if (icon._turn > 0) icon.CountTurn();
        }
        foreach (var icon in _craneIconList)
        {
            if (icon._turn > 0) icon.CountTurn();
        }

        // Waits at least one frame, and keeps waiting while any icon still reports a turn of 0, so
        // packing starts only after ended icons have left that state.
        while( true ) {
            yield return 0;
            bool isToContinue = false;
            foreach (var icon in _enemyIconList)
            {
                if (icon._turn == 0) isToContinue = true;
            }
            foreach (var icon in _craneIconList)
            {
                if (icon._turn == 0) isToContinue = true;
            }
            if (!isToContinue) break;
        }

        // Packs active icons to the front in their existing order and freed (-1) entries to the
        // back, where AddState reuses them. Example: turns [-1, 3, -1, 2] become [3, -1, -1, 2] at
        // i = 1, then [3, 2, -1, -1] at i = 3, and the two active icons rise to slots 0 and 1.
        int posIndex = 0;
        for (int i = 0; i < _enemyIconList.Count; i++)
        {
            if (_enemyIconList[i]._turn == -1) continue;
            UIBattleSkillIconController tmp = _enemyIconList[i]; 
            _enemyIconList[i] = _enemyIconList[posIndex]; 
            _enemyIconList[posIndex] = tmp;
            StartCoroutine(_enemyIconList[posIndex].RiseUp(_enemyIconPos[posIndex]));
            posIndex++;
        }
        posIndex = 0;
        for (int i = 0; i < _craneIconList.Count; i++)
        {
            if (_craneIconList[i]._turn == -1) continue;
            UIBattleSkillIconController tmp = _craneIconList[i]; 
            _craneIconList[i] = _craneIconList[posIndex]; 
            _craneIconList[posIndex] = tmp;
            // Crane icons past the third share the last crane slot.
            StartCoroutine(_craneIconList[posIndex].RiseUp(_craneIconPos[Mathf.Min(posIndex, _CRANE_ICON_MAX - 1)]));
            posIndex++;
        }

        // Returns only after every icon has stopped moving, so a caller yielding on CountTurn sees
        // both rows settled.
        while (true)
        {
            yield return 0;
            bool isToContinue = false;
            foreach( var icon in _enemyIconList ) {
                if (icon._isMoving) isToContinue = true;
            }
            foreach (var icon in _craneIconList)
            {
                if (icon._isMoving) isToContinue = true;
            }

            if (!isToContinue) break;
        }
    }

    //---------------------------------------------------------------
    // ステートのディスアペア
    //
    public void Disappear () 
    {
        // Every icon gets an end coroutine at once, freed ones included; the lists themselves are
        // left unchanged.
        foreach( var icon in _enemyIconList ) {
            StartCoroutine(icon.EndIcon(false));
        }
        foreach (var icon in _craneIconList)
        {
            StartCoroutine(icon.EndIcon(false));
        }
    }
    //---------------------------------------------------------------
    // ステートの追加
    //   [] eIcon : アイコンタイプ
    //   []  turn : ターン
    public void AddState(eSkillIcon eIcon, int turn, bool first_no_change = false)
    {
        List<UIBattleSkillIconController> list;
        // Values from Skill_CraneIcon01 on go to the crane row, the rest to the enemy row;
        // GetStateTurn uses the same split.
        if ((int)eIcon >= (int)eSkillIcon.Skill_CraneIcon01)
        {
            list = _craneIconList;
        }
        else
        {
            list = _enemyIconList;
        }

        UIBattleSkillIconController icon = null;

        int index = 0;
        // Takes the first entry that either already shows this sprite or is free; index then holds
        // that entry's position, or the list count when none matched, which is where a new clone
        // gets appended.
        for( int i = 0; i < list.Count; i ++ )
        {
            // 同じアイコンがある場合 or 場に残っているアイコンがあった場合
            if( list[i]._sprite.spriteName == eIcon.ToString() || list[i]._turn < 0 ) {
                icon = list[i];
                break;
            }

            index ++;
        }

        // 同じアイコンがなかった場合
        if( icon == null ) {
            // Clones the template icon found in Start and places it under this manager's
            // transform.
            var obj = (GameObject)GameObject.Instantiate(_iconObj);
            Utility.setParent(obj, _transform, false);
            icon = obj.transform.GetComponent<UIBattleSkillIconController>();
            list.Add(icon);
        }

        Vector3 pos;

        if ((int)eIcon >= (int)eSkillIcon.Skill_CraneIcon01)
        {
            // Crane positions are clamped to the last slot, so index 4 uses slot 2; enemy
            // positions are not clamped, so the enemy row holds at most six entries.
            pos = _craneIconPos[Mathf.Min(index, _CRANE_ICON_MAX - 1)];
        }
        else
        {
            pos = _enemyIconPos[index];
        }

        bool hasNum = true;
        // The power-down and weight-down icons are shown without a turn number.
        if (eIcon == eSkillIcon.Skill_CraneIcon04 || eIcon == eSkillIcon.Skill_CraneIcon05)
        {
            hasNum = false;
        }

        icon.SetIcon(turn, pos, eIcon, hasNum, first_no_change);
    }

    //--------------------------------------------------------
    // ステートのターンを取得
    //   [] *eIcon : アイコンタイプ
    //
    private int GetStateTurn( eSkillIcon eIcon )
    {
        List<UIBattleSkillIconController> list;
        if ((int)eIcon >= (int)eSkillIcon.Skill_CraneIcon01)
        {
            list = _craneIconList;
        }
        else
        {
            list = _enemyIconList;
        }

        // Matches by sprite name as AddState does; returns 0 when the icon is not shown, the same
        // value an ended icon reports.
        foreach (var icon in list)
        {
            // 同じアイコンがある場合
            if (icon._sprite.spriteName == eIcon.ToString())
            {
                return icon._turn;
            }
        }

        return 0;
    }
    #endregion
}
