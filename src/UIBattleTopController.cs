/*
 * Drives the top bar of the battle UI: counters for stage, coins, eggs, tickets, cranes, materials
 * and scrap, plus the menu and end buttons. Initialize registers each child icon whose object name
 * equals an eTopLabel name, finds the buttons and pauses the tweens, then starts
 * InitializeDisplay, which waits for the leader skills and replays the saved drops, tickets and
 * enemy bells into the counters. Afterwards AddDispNum bumps a counter when an item is picked up,
 * while AddNum separately records the item in the battle's save and coded data.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UIBattleのトップ管理
/// </summary>
public class UIBattleTopController : MonoBehaviour
{
    /// <summary>アイコンの種類</summary>
    public enum eTopLabel : int
    {
        stage,
        coin,
        egg,
        ticket,
        crane,
        material,
        scrap,
        max,
    }
    // ラベルと取得アイテムのいベント
    private static readonly Dictionary<CommonDefine.Object_Type_Data, eTopLabel> _TRANSITION = new Dictionary<CommonDefine.Object_Type_Data, eTopLabel>
    {
        { CommonDefine.Object_Type_Data.Object_Type_Bell, eTopLabel.coin },
        { CommonDefine.Object_Type_Data.Object_Type_Unit_Egg, eTopLabel.egg },
        { CommonDefine.Object_Type_Data.Object_Type_Ticket, eTopLabel.ticket },
        { CommonDefine.Object_Type_Data.Object_Type_Scrap, eTopLabel.scrap},
        { CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone, eTopLabel.material },
        { CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule, eTopLabel.crane },
    };

    private Part_Battle _part_battle;
    private bool _initialized;
    private Collider _menuButtonCollider;
    private Collider _endButtonCollider;
    private UIButton _menuButton;
    private UIButton[] _endButtons;
    private UITweener[] _tweens;
    private UIPanel _ui_panel;

    /// <summary>
    /// Filled in Initialize by object name; labels without a matching child, and the ticket label
    /// outside gimmick battles, are absent, so most lookups check ContainsKey first.
    /// </summary>
    private Dictionary<eTopLabel, UIBattleTopIcon> _icons = new Dictionary<eTopLabel, UIBattleTopIcon>();

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="nguiScale">Nguiのスケール.画面位置を簡単に利用するため割る</param>
    public void Initialize(Vector3 nguiScale)
    {
        _part_battle = Part_Battle.instance;
        // Guarantees the drop list exists before InitializeDisplay and AddNum use it.
        if ( _part_battle._saveData.get_drops == null ) _part_battle._saveData.get_drops = new List<QuestGetItemData>();

        _ui_panel = GetComponent<UIPanel>();

        var icons = GetComponentsInChildren<UIBattleTopIcon>();
        foreach( var icon in icons ) {
            // Two children with the same matching name would make Add throw; a child matching no
            // name is still initialized but never looked up.
            for( var i = eTopLabel.stage; i < eTopLabel.max; i ++ ) {
                if( icon.gameObject.name == i.ToString() ) _icons.Add(i, icon);
            }
            icon.Initialize(nguiScale);
        }

        // The menu button is required; the End_Button object is optional and leaves _endButtons
        // null when absent.
        _menuButtonCollider = transform.FindChild("transform/menu").collider;
        _menuButton = _menuButtonCollider.GetComponent<UIButton>();
        Transform endButtonParent = transform.FindChild("transform/End_Button");
        if( endButtonParent != null ) {
            _endButtonCollider = endButtonParent.collider;
            _endButtons = endButtonParent.GetComponents<UIButton>();
        }

        // Tweens are gathered and paused so none runs until StartBonus plays the bonus group.
        _tweens = NGUITweenUtility.GetTweeners(gameObject, string.Empty);
        NGUITweenUtility.Pause(_tweens, string.Empty);

        Transform correlation = transform.FindChild("transform/correlation");
        if (correlation != null)
        {
            correlation.gameObject.AddComponent<UIBattleElementRelation>();
        }

        StartCoroutine(InitializeDisplay());
    }

    /// <summary>
    /// 初期化後の表示
    /// </summary>
    private IEnumerator InitializeDisplay()
    {
        while (_part_battle._selecter == null) yield return 0;
        while (_part_battle._selecter._leaderSkills == null) yield return 0;

        // Bell counts depend on the leader skills' bell-up rate, hence the waits above; replays
        // run before _initialized is set, so replayed tickets skip the 99 cap and the sound.
        foreach( var data in _part_battle._saveData.get_drops ) {
            AddDispNum(data);
        }

        // Tickets are stored as a count and replayed one item at a time; enemy bells carry their
        // total in id.
        for( int i = 0; i < _part_battle._saveData.get_ticket; ++i ) {
            var ticket = new QuestGetItemData();
            ticket.type = CommonDefine.Object_Type_Data.Object_Type_Ticket;
            AddDispNum( ticket );
        }

        if( _part_battle._saveData.get_bell_enemy > 0 ) {
            var bells = new QuestGetItemData();
            bells.type = CommonDefine.Object_Type_Data.Object_Type_Bell;
            bells.id = _part_battle._saveData.get_bell_enemy;
            AddDispNum( bells );
        }

        // Outside gimmick battles the ticket counter is hidden and unregistered, so
        // GetIconPosition returns zero for it.
        if( _part_battle._saveData.gimmick_id <= 0 ) {
            _icons[eTopLabel.ticket].gameObject.SetActive(false);
            _icons.Remove(eTopLabel.ticket);
        }

        _initialized = true;
    }

    /// <summary>
    /// 数値を取得する
    /// </summary>
    /// <param name="item"></param>
    public void AddDispNum(QuestGetItemData item)
    {
        // GetTopLabel indexes _TRANSITION directly, so an unmapped type throws there.
        var label = GetTopLabel(item);
        var num = 1;

        if( !_TRANSITION.ContainsKey(item.type) ) {
            Debug.LogError("===" + item.type.ToString() + " is not in _TRANSITION dictionary.");
        }

        // 上限99
        if (item.type == CommonDefine.Object_Type_Data.Object_Type_Ticket && _initialized) {
            if( _icons[label]._num + num > 99 ) return;
            Sound.Instance.playSe(eSe.b_se32, false, 1.0f);    
        }
        if( item.type == CommonDefine.Object_Type_Data.Object_Type_Bell ) {
            // Bells scale by the leader skill rate and are truncated: id 10 at rate 1.5 gives 15,
            // at 1.25 gives 12.
            num = (int)(item.id * _part_battle._selecter._leaderSkills.GetBellupRate());
        }
        if( item.type == CommonDefine.Object_Type_Data.Object_Type_Scrap ) {

            // Scrap carries its amount in id; other types count as 1.
            num = item.id;
        }

        if (_icons.ContainsKey(label))
        {
            _icons[label].AddDispNum(num);
        }
    }

    /// <summary>
    /// ステージ数を更新する
    /// </summary>
    public void AddStageNum(int stagenum, int max)
    {
        if (_icons.ContainsKey(eTopLabel.stage))
        {
            // Stage numbers below 1 are shown as 1.
            _icons[eTopLabel.stage].DispStageNum(Mathf.Max(1, stagenum), max);
        }
    }

    /// <summary>
    /// ターン開始時のボーナス表示更新
    /// </summary>
    public IEnumerator StartBonus()
    {
        // Yields each frame until the bonus tweens finish, so a caller can wait on it.
        NGUITweenUtility.Play(_tweens, "bonus");
        while (NGUITweenUtility.IsPlaying(_tweens, "bonus"))
        {
            yield return 0;
        }
    }

    /// <summary>
    /// MenuButtonのボタンが有効か否か
    /// </summary>
    /// <param name="isUse"></param>
    public void UpdateMenuButton(bool isUse)
    {
        // The collider, which takes input, and the button's visual state are switched together.
        _menuButtonCollider.enabled = isUse;

        if (isUse == false)
        {
            _menuButton.SetState(UIButtonColor.State.Disabled, false);
        }
        else
        {
            _menuButton.SetState(UIButtonColor.State.Normal, false);
        }

        // End buttons are handled only when Initialize found End_Button.
        if (_endButtons != null)
        {
            _endButtonCollider.enabled = isUse;
            if (isUse == false)
            {
                // 無効
                foreach (UIButton button in _endButtons)
                {
                    button.SetState(UIButtonColor.State.Disabled, false);
                }
            }
            else
            {
                // 有効
                foreach (UIButton button in _endButtons)
                {
                    button.SetState(UIButtonColor.State.Normal, false);
                }
            }
        }
    }

    /// <summary>
    /// 数を増やして、Opeに送る用の情報に格納
    /// </summary>
    public void AddNum(QuestGetItemData adds)
    {
        // These five types record the incentive id in coded data and the item in the save drop
        // list, which InitializeDisplay replays; tickets are instead counted, clamped to 0–99.
        if (adds.type == CommonDefine.Object_Type_Data.Object_Type_Unit_Egg ||
            adds.type == CommonDefine.Object_Type_Data.Object_Type_Bell ||
            adds.type == CommonDefine.Object_Type_Data.Object_Type_Scrap ||
            adds.type == CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule ||
            adds.type == CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone
            )
        {
            // 報酬取得
            _part_battle._codedData.get_incentive_ids.Add(new EntangledInt(adds.incentive.id));
            _part_battle._saveData.get_drops.Add(adds);
        }

        if (adds.type == CommonDefine.Object_Type_Data.Object_Type_Ticket)
        {
            _part_battle._codedData.get_ticket.Value = Mathf.Clamp(_part_battle._codedData.get_ticket.Value + 1, 0, 99);
        }
    }

    public static eTopLabel GetTopLabel(QuestGetItemData item)
    {
        // Throws KeyNotFoundException for a type not in _TRANSITION.
        return _TRANSITION[item.type];
    }

    public Vector3 GetIconPosition(eTopLabel lab)
    {
        // Returns Vector3.zero for an unregistered label, such as the removed ticket counter.
        if (_icons.ContainsKey(lab))
        {
            return _icons[lab]._pos;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Panelコンポーネントを再有効化
    /// </summary>
    public void RebootPanel()
    {
        // Disabling and re-enabling the panel makes Unity run its OnDisable and OnEnable again.
        _ui_panel.enabled = false;
        _ui_panel.enabled = true;
    }
}
