/*
 * Builds and runs the battle's pile of units. Initialize loads monster and item units from party
 * data or from a saved layout, places them, wires their chain connections and starts a popup loop
 * that runs for the component's lifetime. Each turn, BeforeThrow marks the units the crane caught
 * or that sit on a catch point and parents them to the crane neck. Cutin then plays any queued
 * skill cutin, and CountTurn launches the marked units, waits until none is still flying and
 * advances unit and skill turns. Most methods walk the shared _unitList, which AddUnit, RemoveUnit
 * and DeleteUnit keep in step with the connection manager and the unitData_ counts. In the
 * Colosseum, ColosseumUpdate trades flying units and damage with the opponent's traffic data, and
 * Save writes each unit's state back so it can be restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommonDefine;

/// <summary>
/// Initialize must run as a coroutine before anything else. _is_initialized turns true only at its
/// end, and most members assume _unitList and _connectionManager already exist.
/// </summary>
public class BattleUnitController : MonoBehaviour
{
    const int _COLOSSEUM_HEAL_NUM = 2;  // 回復する数
    const int _COLOSSEUM_HEAL_NUM_F = 3;    // フィーバー時に回復する数
    const int _COLOSSEUM_CHAIN_NUM = 3;  // 回復に必要なユニットの数
    const int _GROUPBATTLE_HEAL_NUM = 3;    // 回復する数
    const int _GROUPBATTLE_CHAIN_NUM = 3;    // 回復に必要なユニットの数

    public const float FEVER_DAMAGE_RATE_ = 1.5f;   // フィーバー時の投げたユニットのアイテム採掘数倍率

    const int _POP_COLUMN_NUM = 8;

    /// <summary>
    /// The x span from −1.7 to 1.7 is divided into the popup columns and the line layout. The y
    /// span from 5 to 10 gives the heights units fall from outside fever.
    /// </summary>
    readonly Vector2 _MAX_POP_POS = new Vector2(1.7f, 10);
    readonly Vector2 _MIN_POP_POS = new Vector2(-1.7f, 5);

    /// <summary>
    /// Every position returned by GetPopUpPosition uses this height.
    /// </summary>
    const float _BOX_BOTTOM_Y = -3.2f;

    public static readonly Vector2 _IN_BOX_MIN_POS = new Vector2(-2.0f, -2.7f);
    public static readonly Vector2 _IN_BOX_MAX_POS = new Vector2(2.0f, 0.5f);

    /// <summary>
    /// CountTurn waits this long once, after the last caught unit has started its throw.
    /// </summary>
    public const float _THROW_LAG = 0.15f;
    
    /// <summary>
    /// Returns the live list itself, so callers see and can change the same instance the controller
    /// walks.
    /// </summary>
    public List<BattleUnitBase> unit_list { get { return _unitList; } }

    List<BattleUnitBase> _unitList = new List<BattleUnitBase>();
    public Part_Battle _part_battle { get; private set; }
    public BattleUnitSkillManager _skillManager { get; private set; }	// 手動発動可能なスキル
	public CraneSelecter _craneSelecter { get; private set; }	// クレーンユニットを選択する

    public CraneController craneController_ { get; private set; }
    public UnitConnectionManager _connectionManager{ get; private set; }
    public GimmickManager gimmickManager_ { get; private set; }
    public PhysicsMaterial2D _monster_phys_mat { get; private set; }   // 物理挙動の数字をまとめて管理する

    public List<UnitData> unitData_;
    /// <summary>
    /// BeforeThrow fills this with the units to launch this turn, and CountTurn reads it again. It
    /// is only cleared by the next BeforeThrow.
    /// </summary>
    List<BattleUnitBase> _toThrowList = new List<BattleUnitBase>();
    /// <summary>
    /// Queue of units waiting for PopupCoroutine to pop them, oldest first. IntoPopupList adds each
    /// unit at most once.
    /// </summary>
    List<BattleUnitBase> _popupList = new List<BattleUnitBase>();

    public bool _is_initialized { get; private set; }
    
    public bool _isFever { get; private set; }

    public Transform craneNeckTransform { get { return craneController_.neckTransform; } }
    public Vector3 craneGaugePosition { get { return craneController_._guagePos; } }
    /// <summary>
    /// Counts the units marked in the latest BeforeThrow. The same count is passed to the enemy
    /// damage display.
    /// </summary>
    int _sameThrowCount = 0;
    public bool IsToThrow{ get { return _sameThrowCount > 0; } }
    bool _catchpointFlag = false; //キャッチポイントにいるかどうか

    public bool _isPause { get; private set; }
    public bool is_popuping { get; private set; }
    public float _average_attack { get; private set; }  // 選択したモンスターの平均攻撃力

    public SummonedItemManager _summon_manager { get; private set; }    // 召喚されるアイテムを管理する
    /// <summary>
    /// Set once the enemy damage display has started this turn, so DisplayEnemyDamage starts it
    /// only once. CountTurn clears it.
    /// </summary>
    bool _isThrowFlag = false;

    // 闘技場用のデータ
    ColosseumDataManager _colosseumData;
    Dictionary<int, int> _colosseum_absorb_list;  // 倒した敵からドレインを与える獲得w数の一時保存
    Dictionary<int, int> _colosseum_feverpromo_list;  // 倒した敵からフィーバーゲージを与える獲得数の一時保存
    /// <summary>
    /// Seconds left before the Colosseum combo count resets. Each hit sets it to 1, and
    /// ColosseumUpdate counts it down by frame time.
    /// </summary>
    float _colosseumComboTime = 0;
    int _colosseumCombonum = 0;

    // セーブ用データ
    List<UnitSaveData> _unit_save_data;
    int _slot_num = 0;

    /// <summary>
    /// Material given to every monster sprite when it is instantiated. Items keep their prefab's
    /// material.
    /// </summary>
    Material _unit_mat;

    //----------------------------------------------------------------------
    // 以下、関数
    //----------------------------------------------------------------------

    /// <summary>
    /// 初期化。プレファブ化しているユニットのスプライトなどを読み込む
    /// </summary>
	public IEnumerator Initialize( CraneController crane, Part_Battle part_battle, int paty_num, List<UnitSaveData> unitSaveData, bool isFever )
    {
        // Runs in three stages. First it builds unitData_ from the party units, an optional friend
        // unit, then battle items as entries with a count. Next it spawns one GameObject per
        // counted unit, either from the saved layout or fresh. Last it sets up Colosseum state and
        // starts PopupCoroutine. With paty_num 0 no entries are built, so no units spawn.
        _part_battle = part_battle;
        craneController_ = crane;
        _isFever = isFever;
        _unit_save_data = unitSaveData;
        _craneSelecter = _part_battle._selecter;

        _monster_phys_mat = (PhysicsMaterial2D)Resources.Load("PhysicMaterial/UnitMonsterPhysMat");

        // The saved battle state decides below whether a friend unit joins and which item list is
        // used.
        Part_Battle.eState battle_type = _part_battle._saveData.state;

        // 召喚されるアイテムを操る_
        _summon_manager = this.gameObject.AddComponent< SummonedItemManager >();
        _summon_manager.Initialize( this );


        ////////
        _unit_mat = Resources.Load<Material>("_Outside/AssetBundle/Monster_mini/monster_mini");

        // ユニットの初期化
        string prefabPath = "_Outside/AssetBundle/Monster_mini/unit_m";

        int i;
        
        List<UnitData> uData = new List<UnitData>();
        // モンスターを指定する
        if (paty_num != 0)
        {
            for( i = 0; i < _part_battle._user_units.Length; ++i )
            {
                UnitData new_unit = new UnitData(_part_battle._user_units[i]);

                uData.Add(new_unit);
                // _average_attack sums attack over party and friend units only. Item entries are
                // added later with 0 attack and are not part of the average.
                _average_attack += new_unit.attackPower_;
            }

            // フレンドモンスターを追加する
            if (part_battle._saveData.friendUnit != null)
            {
                if (battle_type == Part_Battle.eState.Quest ||
                    battle_type == Part_Battle.eState.Colosseum ||
                    battle_type == Part_Battle.eState.GroupBattle)
                {
                    UnitData new_unit = new UnitData(part_battle._saveData.friendUnit);

                    uData.Add(new_unit);
                    _average_attack += new_unit.attackPower_;
                }
            }

            // Here uData holds only party and friend entries. Example: attacks of 100, 200 and 300
            // give an average of 200.
            _average_attack /= (float)uData.Count;

            // 楽アイテムの作成を行う
            Param_m_quest_item[] m_quest_items = null;
            if (battle_type == Part_Battle.eState.Colosseum ||
                battle_type == Part_Battle.eState.GroupBattle)
            {
                // Colosseum counts as PvP. GroupBattle uses the same item table with that flag
                // off.
                bool is_pvp = battle_type == Part_Battle.eState.Colosseum;
                // The event id stays 0 unless the battle is ranked, in which case the ranking info
                // supplies it.
                int colosseum_ev_id = 0;
                if (_part_battle._is_ranking)
                {
                    var ranking_info = GetServer_RankingInfoMng.GetRankingInfo();
                    colosseum_ev_id = ranking_info.m_colosseum_ev_id;
                }
                // 闘技場なので設定する
                List<Param_m_quest_item> battle_item_list = new List<Param_m_quest_item>();
                // Each Colosseum item record becomes a quest item entry with its type and count,
                // so both modes share the spawn code below.
                foreach (var c_item in MasterData.getColosseumBattleItemFromEvId(_isFever, is_pvp, colosseum_ev_id))
                {
                    Param_m_quest_item m_item = new Param_m_quest_item();
                    m_item.quest_battle_item = c_item.battle_item_type;
                    m_item.item_num = c_item.num;
                    battle_item_list.Add(m_item);
                }
                m_quest_items = battle_item_list.ToArray();
            }
            else if (battle_type == Part_Battle.eState.Quest)
            {
                // The master entries are cloned because item_num may be raised below from the save
                // data.
                Param_m_quest_item[] temp_mItem = MasterData.getQuestItems(_part_battle._codedData.quest_id.Value);
                m_quest_items = new Param_m_quest_item[temp_mItem.Length];
                for (i = 0; i < temp_mItem.Length; ++i)
                {
                    m_quest_items[i] = temp_mItem[i].Clone();
                }

                // With a saved layout, each item type's count is raised to at least the number of
                // saved units of that type.
                if (_unit_save_data != null && _unit_save_data.Count > 0)
                {
                    // ストーリーでのユニット量が多すぎると重くなるため。合計数を表記する。
                    Dictionary<int, int> numList = new Dictionary<int,int>();
                    foreach (var mqitem in m_quest_items)
                    {
                        // Every count starts at 0. Dictionary.Add throws if two master entries
                        // share a battle item type.
                        numList.Add(mqitem.quest_battle_item, 0);
                    }

                    for (i = 0; i < _unit_save_data.Count; ++i)
                    {
                        // Ids below 100001 are monsters and are not counted here.
                        if (_unit_save_data[i].m_unit_id < 100001)
                        {
                            // アイテムIDで無いならcontinue
                            continue;
                        }

                        // Finds the quest item whose mapped unit id equals this saved unit's id.
                        Param_m_quest_item mItem = System.Array.Find(m_quest_items, (Param_m_quest_item a) =>
                        {
                            return UnitData.battleItemToUnitId[a.quest_battle_item] == _unit_save_data[i].m_unit_id;
                        });

                        // A saved item type missing from the quest list is appended with count 1.
                        // Its battle item type is found by searching the map in reverse, from unit
                        // id back to key.
                        if (mItem == null)
                        {

                            // 存在しない場合は存在すべきなのでクエストを足す
                            mItem = new Param_m_quest_item();
                            foreach (int battleItemUnitId in UnitData.battleItemToUnitId.Keys)
                            {
                                if (_unit_save_data[i].m_unit_id == UnitData.battleItemToUnitId[battleItemUnitId])
                                {
                                    mItem.quest_battle_item = battleItemUnitId;
                                    mItem.item_num = 1;

                                    System.Array.Resize(ref m_quest_items, m_quest_items.Length + 1);
                                    m_quest_items[m_quest_items.Length - 1] = mItem;

                                    numList.Add(mItem.quest_battle_item, 1);

                                    break;
                                }
                            }
                        }
                        else
                        {
                            // 大きい値を採用する
                            // ~~~ 足し算するのを0にしておいて、足し算することで大きい値を大きくする~~~
                            // 対応案としては、合計値を表記する
                            numList[mItem.quest_battle_item]++;
                            // Example: a master count of 2 with three saved units of that type
                            // gives counts 1, 2 and 3, so item_num ends at 3. With only one saved
                            // unit it stays 2.
                            mItem.item_num = Mathf.Max(numList[mItem.quest_battle_item], mItem.item_num);
                        }
                    }
                }
            }


            if ( m_quest_items != null )
            {
                foreach( Param_m_quest_item item_data in m_quest_items )
                {
                    // Each item type becomes one unitData_ entry with neutral stats and unitNum_
                    // copies to spawn. The entry's unit id comes from the battle item map.
                    UnitData item = new UnitData();
                    item.unitId_ = UnitData.battleItemToUnitId[ item_data.quest_battle_item ];
                    item.name_ = string.Empty;
                    item.unitNum_ = item_data.item_num;
                    item.mass_ = 1.0f;
                    item.elementId_ = CommonDefine.Element.Element_None;
                    item.tribal_ = CommonDefine.Race_Type.Race_Type_None;
                    item.scale_ = 1.0f;
                    item.attackPower_ = 0.0f;
                    item.skillId_ = 0;
                    item.size_ = CommonDefine.Unit_Size.Unit_Size_S;

                    uData.Add( item );
                }
            }
        }

        // キャラクター情報を記憶
        unitData_ = uData;
        
        if( _isFever == false )
        {
            // _skillManager stays null in fever, so most uses below check it for null first.
            _skillManager = this.gameObject.AddComponent<BattleUnitSkillManager>();
            _skillManager.Initialize(this, crane, part_battle._enemyManager, _part_battle._effectController, part_battle._cutin, part_battle._mainPanel._skillIcons, unitData_.ToArray());
        }

        // Prefab cache keyed by unit id, so each monster prefab loads once however many copies
        // spawn. It is cleared after spawning.
        Dictionary<int, Object> objCache = new Dictionary<int, Object>();

        BattleUnitBase.SetTargets( this, _isFever );

        // 保存データがあるかどうかで分岐
		if (_unit_save_data != null && _unit_save_data.Count > 0)
		{
            List<UnitSaveData> usedList = new List<UnitSaveData>();

            int m_unit_id;

            // Each saved entry restores one unit of its slot's type. Entries whose slot no longer
            // exists in unitData_ are skipped.
            foreach( UnitSaveData usd in _unit_save_data )
            {
                // ユーザーユニットが削除されている可能性がある
                if (usd.slot_num >= unitData_.Count  ) {
                    continue;
                }
                m_unit_id = unitData_[ usd.slot_num ].unitId_;
                BattleUnitBase new_add = null;
                // Example: unit id 123 loads prefab unit_m00123 through the Loader coroutine. Id
                // 100003 loads Item/Item03 from Resources instead.
                if ( m_unit_id < 100001 ) {
                    if( objCache.ContainsKey( m_unit_id ) == false )
                    {
                        // オブジェの情報をキャッシュに保存
                        yield return Loader.Instance.load<GameObject>( prefabPath +  m_unit_id.ToString("D5"), ( GameObject prefab ) => { 
                            objCache[ m_unit_id ] = prefab; 
                        } );
                    }

                    // モンスター
                    var unitObj = GameObject.Instantiate( objCache[ m_unit_id ], Vector3.zero, Quaternion.identity ) as GameObject;
                    unitObj.GetComponent<SpriteRenderer>().material = _unit_mat;
                    new_add = unitObj.AddComponent<BattleUnitMonstor>();
                    if (new_add == null) {
                        Debug.LogError("m_unit_id == null");
                        continue;
                    }
                }
                else{
                    // アイテム
                    string item_name = "Item" + (m_unit_id - 100000).ToString("00");

                    if (objCache.ContainsKey(m_unit_id) == false)
                    {
                        // オブジェの情報をキャッシュに保存
                        objCache[m_unit_id] = Resources.Load<GameObject>("Item/" + item_name);
                    }

                    // アイテム
                    var unitObj = GameObject.Instantiate(objCache[m_unit_id], Vector3.zero, Quaternion.identity) as GameObject;
                    new_add = unitObj.GetComponent<BattleUnitBase>();
                    if (new_add == null)
                    {
                        Debug.LogError("BattleUnit" + item_name + " == null");
                        continue;
                    }

                }
			    // The unit is listed before Initialize, so the index it receives is the new list
			    // count: 1 for the first unit.
			    _unitList.Add( new_add );

                // 初期化
                yield return StartCoroutine(new_add.Initialize( unitData_[ usd.slot_num ], _unitList.Count, usd.slot_num, isFever ));

                // usedList grows only when a unit was listed, which keeps usedList[i] matched to
                // _unitList[i] in the loop below.
                usedList.Add(usd);
            }

            // Units are activated and given their saved state only after all of them exist.
            // SetSavedConnection runs after SetSaveData because it groups units by their _chainId
            // and _chainOrder.
            for ( i = 0; i < _unitList.Count; ++i )
            {
                _unitList[i].gameObject.SetActive(true);

                // どの状態も共通した状態を設定
                _unitList[i].SetSaveData(usedList[i]);
            }

            SetSavedConnection();
		}
		else		// ユニット最初の配置を行う
		{
			int slot_index;

            for( slot_index = 0; slot_index < unitData_.Count; ++slot_index )
			{
				int m_unit_id = unitData_[ slot_index ].unitId_;
                BattleUnitBase new_add = null;
                if( m_unit_id < 100001 ) 
				{
                    // Without a save, every entry spawns unitNum_ copies. A monster prefab is
                    // fetched only for the first copy, thanks to the cache.
                    for( int unitNumIndex = 0; unitNumIndex < unitData_[ slot_index ].unitNum_; ++unitNumIndex ) 
					{
						if( objCache.ContainsKey( m_unit_id ) == false )
						{
							// オブジェの情報をキャッシュに保存
							yield return Loader.Instance.load<GameObject>( prefabPath +  m_unit_id.ToString("D5"), ( GameObject prefab ) => { 
								objCache[ m_unit_id ] = prefab; 
							} );
						}

                        // モンスター
                        var unitObj = GameObject.Instantiate( objCache[ m_unit_id ], Vector3.zero, Quaternion.identity ) as GameObject;
                        unitObj.GetComponent<SpriteRenderer>().material = _unit_mat;
                        new_add = unitObj.AddComponent<BattleUnitMonstor>();
                        if (new_add == null) {
                            Debug.LogError("m_unit_id == null");
                            continue;
                        }

                        _unitList.Add( new_add );
                        yield return StartCoroutine(new_add.Initialize( unitData_[ slot_index ], _unitList.Count, slot_index, isFever ));
                    }
				}
				else{
                    // Item copies load their prefab from Resources once per copy rather than
                    // through the cache.
                    string item_name = "Item" + (m_unit_id - 100000).ToString("00");
					for( int unitNumIndex = 0; unitNumIndex < unitData_[ slot_index ].unitNum_; ++unitNumIndex )
					{
                        // アイテム
                        var unitObj = GameObject.Instantiate(Resources.Load<GameObject>("Item/" + item_name), Vector3.zero, Quaternion.identity) as GameObject;
                        new_add = unitObj.GetComponent<BattleUnitBase>();
                        if (new_add == null)
                        {
                            Debug.LogError("BattleUnit" + item_name + " == null");
                            continue;
                        }
                        _unitList.Add(new_add);
                        yield return StartCoroutine(new_add.Initialize(unitData_[slot_index], _unitList.Count, slot_index, isFever));

                    }
				}
			}

            // A fresh layout starts with no connections; the manager only receives the unit list.
            _connectionManager = this.gameObject.AddComponent<UnitConnectionManager>();
            _connectionManager.Initialize(_unitList);
	    }

        objCache.Clear();   // キャッシュのクリア

		// 闘技場の場合
		if(battle_type == Part_Battle.eState.Colosseum)
		{
			// The Colosseum dictionaries exist only in that mode, and ColosseumUpdate relies on
			// them.
			_colosseumData = ColosseumDataManager.instance;
			_colosseum_absorb_list = new Dictionary<int, int>();
			_colosseum_feverpromo_list = new Dictionary<int, int>();

        }

        // _is_initialized is set only after every unit is spawned. The popup loop starts last, so
        // it never sees a half-built list.
        _is_initialized = true;

        StartCoroutine(PopupCoroutine());
	}

    /// <summary>
    /// セーブデータからの接続を設定する
    /// </summary>
    public void SetSavedConnection()
    {
        // Rebuilds saved chains. For each chain id from 1 upward, while any saved entry still has
        // that id or a higher one, the units carrying it are sorted by chain order and linked in a
        // line. Example: a highest saved id of 3 runs ids 1, 2 and 3, leaves maxChainId at 4 and
        // sets the next id to 5. Needs _unit_save_data set and the units' saved state already
        // applied.
        int maxChainId = 1;
        _connectionManager = this.gameObject.AddComponent<UnitConnectionManager>();
        _connectionManager.Initialize(_unitList);
        
        // 生成不可能性何があるのでソートする処理を最初に挟む
        _unit_save_data.Sort( delegate(UnitSaveData a, UnitSaveData b) { return a.chain_id - b.chain_id; } );

        while (_unit_save_data.Exists( (a) => { return a.chain_id >= maxChainId; } ))
        {
            List<BattleUnitBase> findList = _unitList.FindAll(a => a._chainId == maxChainId);

            // A chain id held by a single unit links nothing.
            if (findList.Count > 1)
            {
                findList.Sort(delegate(BattleUnitBase a, BattleUnitBase b) { return a._chainOrder - b._chainOrder; });

                for (int i = 0; i + 1 < findList.Count; ++i)
                {
                    // Links neighbours only: orders 1–2, then 2–3, and so on.
                    _connectionManager.ConnectUnit(findList[i], findList[i + 1]);
                }
            }

            maxChainId++;
        }

        _connectionManager.SetChainId = maxChainId + 1;
    }

    /// <summary>
    /// Each unit first reacts to the crane rising. Then any unit on the crane that belongs to a
    /// chain and has not changed mass yet goes to ChangeMassChainedUnits with factor 0.1,
    /// identified by its list position i.
    /// </summary>
    public void CraneRising()
    {
        for(int i = 0; i < _unitList.Count; i++)
        {
            // クレーンが上昇したときの挙動。クレーンに乗っていたらキャッチポイントを再設定
            _unitList[i].CraneRising();

            if(_unitList[i]._isOnCrane && _unitList[i]._chainId > 0 && !_unitList[i].IsChangedMass)
            {
                _connectionManager.ChangeMassChainedUnits(i, 0.1f);
            }
        }
    }

    /// <summary>
    /// 配置保存データが無い場合の最初の配置 下に落下する
    /// </summary>
    public IEnumerator InitialAppear_Fall()
    {
        // With a saved layout the units already have positions, so nothing falls.
        if (_unit_save_data != null && _unit_save_data.Count > 0)
        {
            yield break;
        }

        BattleUnitBase[] shufled = new BattleUnitBase[_unitList.Count];

        // Copies the list and shuffles the copy with a Fisher–Yates pass, so spawn order is random
        // while _unitList keeps its own order.
        for (int i = 0; i < shufled.Length; ++i)
        {
            shufled[i] = _unitList[i];
        }
        // クリエイトの重複を避けます
        for (int i = 0; i < shufled.Length; ++i)
        {
            int rand = Random.Range(i, shufled.Length);
            BattleUnitBase cpy = shufled[rand];
            shufled[rand] = shufled[i];
            shufled[i] = cpy;
        }

        //ランダム配置。一列になることを防止する
        //この場所に配置出来る場所．箱の中にランダムで配置する。
        float minPosY = _isFever ? -2.5f : _MIN_POP_POS.y;
        // In fever, units drop from a lower band (−2.5 to 2.0) than in normal play (5 to 10).
        float maxPosY = _isFever ? 2.0f : _MAX_POP_POS.y;
        for (int i = 0; i < shufled.Length; ++i)
        {
            if (!shufled[i]._isInitialAppeared)
            {
                Vector3 initialPos = GetPopUpPosition();
                // Heights rise with shuffled order. With 10 units outside fever, the unit at
                // position 5 starts at y 7.5, while x comes from the least crowded popup column.
                initialPos.y = Mathf.Lerp(minPosY, maxPosY, (float)i / shufled.Length);

                shufled[i].gameObject.SetActive(true);
                shufled[i].InitialAppearPosition(initialPos, false);

                // Units already shown are skipped without waiting; each newly shown unit waits
                // 0.015 seconds.
                yield return new WaitForSeconds(.015f);
            }
        }
    }

    /// <summary>
    /// Lays the units out in a five-wide grid for a second, then hides them. With a saved layout it
    /// just waits half a second before hiding.
    /// </summary>
    public IEnumerator InitialAppear_Line_Out()
    {
        if (_unit_save_data != null && _unit_save_data.Count > 0)
        {
            yield return new WaitForSeconds(.5f);
            SetEnableFalse();
            yield break;
        }

        BattleUnitBase[] shufled = new BattleUnitBase[_unitList.Count];

        for (int i = 0; i < shufled.Length; ++i)
        {
            shufled[i] = _unitList[i];
        }
        // クリエイトの重複を避けます
        for (int i = 0; i < shufled.Length; ++i)
        {
            int rand = Random.Range(i, shufled.Length);
            BattleUnitBase cpy = shufled[rand];
            shufled[rand] = shufled[i];
            shufled[i] = cpy;
        }

        //ランダム配置。一列になることを防止する
        //この場所に配置出来る場所．箱の中にランダムで配置する。
        int column = 5;
        // Example: the 3.4-wide span gives a delta of 0.68 and a first cell at (−1.36, −1.66).
        // Unit 7 lands in column 2, row 1, at (0, −0.98).
        float delta = (_MAX_POP_POS.x - _MIN_POP_POS.x) / column;
        Vector3 startPos = new Vector3(_MIN_POP_POS.x + delta / 2f, -2f + delta / 2f, 0f);

        for (int i = 0; i < shufled.Length; ++i)
        {
            if (!shufled[i]._isInitialAppeared)
            {
                shufled[i].gameObject.SetActive(true);
                shufled[i].InitialAppearPosition(startPos + new Vector3(i % column * delta, i / column * delta, 0), false);
            }
        }

        yield return new WaitForSeconds(1f);
        SetEnableFalse();
    }

    /// <summary>
    /// ポップアップするユニットの座標を取得する
    /// 出来るだけ同じ位置にポップしないようにする
    /// </summary>
    public Vector3 GetPopUpPosition()
    {
        // Buckets every unit's x into eight columns, then returns the bottom of a randomly chosen
        // column among those with the lowest count, so popups spread out.
        int[] count = new int[_POP_COLUMN_NUM];

        float popupRange = _MAX_POP_POS.x - _MIN_POP_POS.x;        // ポップアップさせる範囲

        // とりあえず8分割して振る
        for (int i = 0; i < _unitList.Count; i++)
        {
            float unitDistance = _unitList[i]._transform.localPosition.x - _MIN_POP_POS.x;
            float ratio = unitDistance / popupRange;

            // Example: a unit at x 0 gives ratio 0.5 and index round(3.5) = 4. Units outside the
            // span are clamped into the end columns.
            int index = Mathf.RoundToInt(ratio * (_POP_COLUMN_NUM - 1));
            index = Mathf.Clamp(index, 0, _POP_COLUMN_NUM - 1);

            count[index]++;
        }

        // 両端は確率を２分の１に
        count[0]--;
        count[_POP_COLUMN_NUM - 1]--;

        // 最小値を探す
        int min = 100;
        foreach (var t in count)
        {
            if (t < min) min = t;
        }

        // 最小値の物たちを抽出
        List<int> minCount = new List<int>();
        for (int i = 0; i < _POP_COLUMN_NUM; i++)
        {
            if (count[i] == min)
            {
                minCount.Add(i);
            }
        }

        // どれかランダムに
        int tIndex = minCount[Random.Range(0, minCount.Count)];

        // ポップアップ座標を返す
        float x = _MIN_POP_POS.x + (popupRange / (_POP_COLUMN_NUM - 1) * tIndex);
        // Column 0 maps to x −1.7 and column 7 to 1.7, in steps of 3.4/7. The y is always the box
        // bottom.
        return new Vector3(x, _BOX_BOTTOM_Y, 0);
    }

    /// <summary>
    /// 投げる前に重複チェックを行う
    /// </summary>
    public void BeforeThrow()
    {
        // Resets the turn's throw state, then marks every unit that is at a catch point or caught
        // by the crane. Each marked unit becomes kinematic and a child of the crane neck, so it
        // rides up with the crane, and joins _toThrowList.
        bool throwFlag = false;
        _catchpointFlag = false;
        _toThrowList.Clear();
        _sameThrowCount = 0;

        for( int i = 0; i < _unitList.Count; ++i )
        {
            bool isToThrow = false;

            //キャッチポイントの判定
            if(_unitList[i].ChekCatchPoint()){
                isToThrow = true;
                _catchpointFlag = true;
            }

            // クレーンに捕まえられた判定
            if(_unitList[i].CheckForThrow)
            {
                isToThrow = true;
            }

            //スロー対象に追加
            if(isToThrow)
            {
                _unitList[i]._isToThrow = true;
                _unitList[i]._rigidbody2d.isKinematic = true;
                _unitList[i]._transform.parent = craneNeckTransform;
                _toThrowList.Add(_unitList[i]);
				throwFlag = true;
				_sameThrowCount++;
            }
        }

		// 投げるものが一つでもあったら．．．
		if(throwFlag == true)
		{
            // 一時的なチェインメンバーにも配る
            foreach(BattleUnitBase unitItr in _unitList)
            {
                // Each marked unit that is in the box is passed, with the throw list, to the
                // connection manager's CheckIsToThrow.
                if (unitItr._isToThrow && unitItr._isOnBox)
                    _connectionManager.CheckIsToThrow(unitItr._index, _toThrowList);
            }

            // Outside fever, each thrown unit whose slot skill is ready queues that slot's cutin,
            // which Cutin plays later.
            if( _skillManager != null )
            {
                foreach( BattleUnitBase unitItr in _toThrowList )
                {
                    int slotId = unitItr._slot_id;
                    if( _skillManager.IsToExecute( slotId ) )
                    {
                        _part_battle._cutin.SetPlay( slotId );
                    }
                }
            }
		}
	}

    /// <summary>
    /// Plays queued skill cutins before the throw. In fever there is no skill manager, so nothing
    /// plays.
    /// </summary>
    public IEnumerator Cutin()
    {
        // スキル
        if( _skillManager != null && _part_battle._cutin.IsToCutin )
        {
            yield return StartCoroutine( _part_battle._cutin.Play() );  // カットイン演出
        }
        yield break;
    }
    
    /// <summary>
    /// クレーンをあげる前にスロー状態にしておく
    /// </summary>
    public IEnumerator CountTurn(bool isFever)
    {
        // Works on a copy of the throw count. Every caught unit starts its throw coroutine back to
        // back, and the single _THROW_LAG wait comes once the copy reaches zero, after the last
        // one.
        int sameThrowCount = _sameThrowCount;
        _isThrowFlag = false;

        // ダメージ表示用リストの初期化
        _part_battle._enemyManager.ClearDamageList();

        // 事前に投げたユニットのダメージを計算しておく
        foreach( var bub in _toThrowList )
        {
            bub.PresetDamage();
        }
        int toThrowNum = _toThrowList.Count;
        for( int i = 0; i < toThrowNum; ++i )
        {
            // 単発かつ、捕まえ判定以外の場合フィーバーゲージを増やす
            if( _toThrowList.Count == 1 && !_catchpointFlag )
            {
                switch (_toThrowList[i].eSize)
                {
                    case (CommonDefine.Unit_Size.Unit_Size_M):
                        _part_battle._mainPanel._nicer.Play(NGUIPositionConverter.WorldfromNGUI(_toThrowList[i]._transform.position).x);
                        _part_battle._selecter.AddFever(0.25f);
                        break;

                    case (CommonDefine.Unit_Size.Unit_Size_L):
                        _part_battle._mainPanel._nicer.Play(NGUIPositionConverter.WorldfromNGUI(_toThrowList[i]._transform.position).x);
                        _part_battle._selecter.AddFever(0.5f);
                        break;
                    case (CommonDefine.Unit_Size.Unit_Size_Xl):
                        _part_battle._mainPanel._nicer.Play(NGUIPositionConverter.WorldfromNGUI(_toThrowList[i]._transform.position).x);
                        _part_battle._selecter.AddFever(1.5f);
                        break;
                }
            }

            StartCoroutine(_toThrowList[i].ThrowCoroutine());
            sameThrowCount--;
            if (sameThrowCount <= 0)
            {
                yield return new WaitForSeconds(_THROW_LAG);
            }

        }
		//スローゲージを止める
		_part_battle._selecter._feverStop = true;

        // 投げた時に回復するものを優先する
        _craneSelecter.HealPowerdownHeal();

            // ライズ完了を待つ
        while (IsThrewLeastOne()) { yield return 0; }

        // キャッチポイントの動き終了
        for (int i = 0; i < _unitList.Count; ++i)
        {
            // This runs only once no thrown unit is still flying. Each monster's crane-collision
            // flag is then cleared and its turn counted; items are left as they are.
            if(_unitList[i] is BattleUnitMonstor)
            {
                BattleUnitMonstor unit = (BattleUnitMonstor)_unitList[i];
                unit.isCollideWithCrane = false;
                _unitList[i].CountTurn();
            }
        }

        // フルバーストスキルゲージを増やす
        if ( _skillManager != null  && !_part_battle._saveData.is_fever &&_part_battle._saveData.crane_fever < 20.0f )
        {
            // The full-burst gauge advances only outside fever and while the saved crane fever
            // value is under 20.
            Debug.LogWarning("is_fever = " + _part_battle._saveData.is_fever + ", crane_fever = " + _part_battle._saveData.crane_fever);
            _skillManager.CountTurn( ( _part_battle._codedData.crane_fever >= 20.0f )  );
        }

        // is_popuping is forced true here. PopupCoroutine sets it false on its next tick that
        // finds nothing to pop.
        ComboManager.ResetTurn();
        is_popuping = true;
    }

    /// <summary>
    /// 存在ユニットが投げるべきか判断
    /// </summary>
    private bool IsThrewLeastOne()
    {
        // True while any unit marked for this turn's throw is still flying. CountTurn polls it
        // every frame.
        for( int i = 0; i < _unitList.Count; ++i ) {
            if(_unitList[i]._isToThrow == true && _unitList[i]._isFlying == true)
            {
                return true;
            }
        }
        return false;
    }

    //----------------------------------------------------------------------
    // 以下、ポーズメニューを開いた時の処理
    //----------------------------------------------------------------------

    /// <summary>
    /// 敵スキル「スキルリセット」: the skills of the given slots go back to their full charge turns.
    /// </summary>
    public IEnumerator SkillReset( List<int> slots )
    {
        // Needs _skillManager, which exists only outside fever. Slots are passed to the manager as
        // given.
        foreach ( int slot in slots )
        {
            _skillManager.ResetSkillBySlotId( slot );
        }
        yield break;
    }

    /// <summary>
    /// ポーズ状態の指定
    /// </summary>
    public void SetPause( bool isPause )
    {
        // Repeated calls with the same state do nothing. Only active units are paused or resumed,
        // so units hidden right now keep their old pause state.
        if( isPause == _isPause )
        {
            return;
        }
        _isPause = isPause;

        if (_unitList == null)
            return;

        foreach (var data in _unitList )
        {
            if (data != null && data.gameObject.activeSelf)
            {
                data.SetPause( isPause );
            }
        }
    }

	/// <summary>
	/// Starts each unit's hide coroutine without waiting for it, and turns off the connection
	/// renderers.
	/// </summary>
	public void SetEnableFalse()
    {
        foreach (BattleUnitBase unit_base in _unitList )
        {
            StartCoroutine(unit_base.SetEnableFalse());
        }

        _connectionManager.setRenerEnable(false);
	}

	/// <summary>
	/// Shows every unit but keeps it kinematic. AppearAllMovable has to follow to give physics
	/// back.
	/// </summary>
	public void AppearAllRenderer()
    {
        foreach (BattleUnitBase unit_base in _unitList)
        {
            unit_base.gameObject.SetActive(true);
            unit_base.rigidbody2D.isKinematic = true;
            unit_base._to_enable = true;
            unit_base.SetEnableTrue();
        }

        _connectionManager.setRenerEnable(true); 
	}

	public void AppearAllMovable()
    {
        foreach (BattleUnitBase unit_base in _unitList)
        {
            // 初期化時はクルクルしているのでこれを消す
            unit_base.rigidbody2D.isKinematic = false;
        }
	}

    // クレーンが上昇した後の質量変更
    public void AfterCraneRise()
    {
        // Passes −1 to every unit's ChangeMass after the rise, following CraneRising, which
        // changed chained units' mass while rising.
        for( int i = 0; i < _unitList.Count; ++i )
        {
            _unitList[i].ChangeMass(-1.0f);
        }
    }

	/// <summary>
	/// Drops the unit from its connections and from the list, but leaves its GameObject and popup
	/// queue entry alone.
	/// </summary>
	public void RemoveUnit( BattleUnitBase bub )
	{
		_connectionManager.RemoveConnection( bub._index );
		_unitList.Remove( bub );
	}

    /// <summary>
    /// Removes a unit fully: from its connections, the list and the popup queue. It then lowers by
    /// one the unitNum_ of the first unitData_ entry with the same unit id, and destroys the
    /// object.
    /// </summary>
    public void DeleteUnit( BattleUnitBase bub )
    {
		_connectionManager.RemoveConnection( bub._index );
	    _unitList.Remove( bub );
        _popupList.Remove( bub );
        UnitData ud = unitData_.Find((UnitData a) => { return a.unitId_ == bub._unitData.unitId_; });

        if (ud != null)
        {
            --ud.unitNum_;
        }

		Destroy( bub.gameObject );
    }

    /// <summary>
    /// Guards AddUnit so overlapping calls run one at a time; waiting calls retry every frame.
    /// </summary>
    bool isadding = false;
	public IEnumerator AddUnit( BattleUnitBase bub, UnitData ud, bool stop = true, int slot_index = -1, bool isFever = false )
    {
        while (isadding)
        {
            yield return 0;
        }
        isadding = true;

        // An already initialized unit is only added back to the list. A new unit first gets a slot
        // and an index.
        if (!bub._isInitialized)
        {
            Vector3 pos = bub.transform.localPosition;

            // Without a given slot, the unit's type decides it. An existing entry with the same id
            // gets one more copy; an unknown id is appended with a count of 1.
            if (slot_index < 0)
            {
                slot_index = unitData_.FindIndex( (UnitData a) => { return a.unitId_ == ud.unitId_; } );

                if (slot_index < 0)
                {
                    slot_index = unitData_.Count;
                    ud.unitNum_ = 1;
                    unitData_.Add(ud);
                }
                else
                {
                    unitData_[slot_index].unitNum_++;
                }
            }

		    int index = 0;

		    // Takes the smallest _index that no listed unit uses. With indices 0, 1 and 3 in use,
		    // the new unit gets 2.
		    for( int i = 0; ; ++i )
			{
			    if (!_unitList.Exists((BattleUnitBase a) => { return a._index == i; } ))
			    {
				    index = i;
				    break;
			    }
		    }

		    // The local position captured before Initialize is where the unit appears afterwards.
		    yield return StartCoroutine( bub.Initialize( ud, index, slot_index, isFever, true ) );
            bub.gameObject.SetActive(true);
            bub.InitialAppearPosition(pos, stop);
		}
        // The unit is listed only after initialization, so the index search above never counts the
        // unit itself.
        _unitList.Add(bub);
        isadding = false;
    }

    /// <summary>
    /// Duplicates are ignored, so a unit is queued at most once.
    /// </summary>
    public void IntoPopupList( BattleUnitBase bub ) {
        if ( !_popupList.Contains( bub ) )
        {
            _popupList.Add( bub );
        }
    }
    /// <summary>
    /// Every 0.1 seconds, unless paused, pops the head of the queue while the queue holds more
    /// units than there are protected units (_rest_avairable_turn above 0). Example: three queued
    /// with one protected pops two, and the pop that leaves one sets the save flag. A head whose
    /// object is inactive is not removed, so the queue waits on it.
    /// </summary>
    IEnumerator PopupCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (_isPause)
            {
                continue;
            }

            int over_num = 0;
            foreach (var bub in _unitList)
            {
                // 保護ターンがあれば
                if (bub._rest_avairable_turn > 0) {
                    over_num++;
                }
            }

            if ( _popupList.Count <= over_num)
            {
                is_popuping = false;
                continue;
            }

            is_popuping = true;

            // 先頭の生きているユニットを選ぶ
            if ( _popupList[0].gameObject.activeSelf )
            {
                var popUnit = _popupList[0];
                StartCoroutine(popUnit.FigurePopUp());
                _popupList.RemoveAt(0);

                // ここが実際にセーブされるタイミング
                if (_popupList.Count == over_num) {
                    _part_battle._save_flag_from_units = true;
                }
            }
        }
    }

    /// <summary>
    /// Darkens every unit whose slot differs from slotIndex. The default −1 matches no slot
    /// assigned in this class, so by default all units darken.
    /// </summary>
    public void SetColor( Color color, float time = 0.2f, int slotIndex = -1 )
    {
        foreach (BattleUnitBase bub in _unitList )
        {
            if (bub._slot_id != slotIndex) {
                bub.SetDarkColor( color, time );
            }
        }
    }

    /// <summary>
    /// Uses the same slot filter as SetColor. Each fade back runs as its own coroutine over time
    /// seconds.
    /// </summary>
    public void ResetColor( float time = 0.2f, int slotIndex = -1 )
    {
        foreach (BattleUnitBase bub in _unitList )
        {
            if (bub._slot_id != slotIndex) {
                StartCoroutine( bub.ResetDarkColor( time ) );
            }
        }
    }

    /// <summary>
    /// Starts the enemy damage display at most once per turn, passing the number of units thrown.
    /// </summary>
    public void DisplayEnemyDamage()
    {
        if( !_isThrowFlag )
        {
            _isThrowFlag = true;
            StartCoroutine( _part_battle._enemyManager.DisplayAllDamage( _sameThrowCount ) );
        }
    }

    /// <summary>
    /// Colosseum only, called repeatedly. It first settles the opponent's reports on our thrown
    /// units, then refreshes the traffic list describing our units still in flight.
    /// </summary>
    public void ColosseumUpdate()
    {
        var reached_units = _colosseumData._oppositeTraffic.reached_units;
        var used_reached_units = _colosseumData._oppositeTraffic.used_reached_units;

        foreach (  Traffic_UnitFlyingState state  in reached_units )
        {
            BattleUnitBase bub = _unitList.Find( (BattleUnitBase a) => { return a._flying_order == state.flying_order; } );

            // A negative report for a unit that is no longer listed stays in reached_units and is
            // looked at again on the next call.
            if (state.damage < 0 && bub != null )       // 相手の巣にいた！
            {
                used_reached_units.Add(state.flying_order);
                _part_battle._colosseumEnemy._unitMng.getCounterAsRecieve( state.damage, bub._transform.position );

            }
            else if (state.damage > 0)       // 敵にはじけた！
            {
                //damgeText ダメージを表示
                _colosseumComboTime = 1.0f;
                // Each hit refreshes the one-second combo window and bumps the combo count before
                // showing it.
                _part_battle._comboManager.DispCombo(0, Unit_Size.Unit_Size_L, ++_colosseumCombonum, true);
                used_reached_units.Add(state.flying_order);

                // Each hit adds 0.5 fever when ComboManager treats its combo count as additive,
                // and nothing during fever.
                if ( !_part_battle._codedData.is_fever ) _part_battle._selecter.AddFever(ComboManager.isAdditive(_colosseumCombonum) ? 0.5f : 0.0f);

                PopUpCountColor.eColor elementColor = PopUpCountColor.eColor.PopUpColor_DamageCrane;
				if ( bub != null )
				{
					if( bub._attack._element != Element.Element_None )
					{
						elementColor = (PopUpCountColor.eColor)( bub._attack._element - 1 );   // None以外が入るのでずらす
					}
				}
                _part_battle._popupNumbers.popUpPlay(elementColor, NGUIPositionConverter.NGUIfromWorld(_part_battle._enemyManager._battleCamera, BattleUnitBase._COLOSSEUM_THROW_POS), new Vector2(30, 30), state.damage, false, 0.3f);

                _part_battle._colosseumEnemy.DamageMove();

                // The absorb effect heals by the skill's value_2 times the damage: value_2 of 0.1
                // with 500 damage heals 50. Each entry is used once.
                if (_colosseum_absorb_list.ContainsKey(state.flying_order))
                {
                    _part_battle._selecter.Heal((int) (MasterData.getUnitSkillData(_colosseum_absorb_list[state.flying_order]).value_2 * state.damage));
                    _colosseum_absorb_list.Remove(state.flying_order);
                }

                // The fever promotion adds the skill's value_1, cut to an int, once per flying
                // order.
                if (_colosseum_feverpromo_list.ContainsKey(state.flying_order))
                {
                    _part_battle._selecter.AddFever((int) MasterData.getUnitSkillData(_colosseum_feverpromo_list[state.flying_order]).value_1);
                    _colosseum_feverpromo_list.Remove(state.flying_order);
                }
            }
        }

        // Settled reports are removed from reached_units by flying order; used_reached_units
        // itself is not cleared here.
        foreach ( int rmv in used_reached_units) 
        {
			if (reached_units.Exists( ( Traffic_UnitFlyingState a ) => { return a.flying_order == rmv; } ))
            {
				reached_units.Remove( reached_units.Find( ( Traffic_UnitFlyingState a ) => { return a.flying_order == rmv; } ) );
            }
        }

        // The combo count resets once the window runs out, one second after the last hit.
        if (_colosseumComboTime > 0)
        {
            _colosseumComboTime -= Time.deltaTime;

            if (_colosseumComboTime < 0)
            {
                _colosseumCombonum = 0;
            }
        }

        // threw_units is rebuilt from scratch on each call.
        List<Traffic_Unit> threw_units = _colosseumData._thisTraffic.threw_units;
        threw_units.Clear();

        ColosseumOppositeUnitManager um = _part_battle._colosseumEnemy._unitMng;

        foreach (BattleUnitBase bub in _unitList)
        {
            if (bub._isFlying && !bub._reach_end)
            {
                Traffic_Unit tu = new Traffic_Unit();
                tu.m_unit_id = bub._unitData.unitId_;
                tu.flying_order = bub._flying_order;



                // The attack sent is the base attack times the leader powerup, the power-down
                // factor, the self powerup and, for enlarged units, twice the giant-ball rate.
                // Example: attack 100 with factors 1.5, 1 and 1 at scale 1 sends 150; the same
                // unit at scale 1.2 with a rate of 1 sends 300.
                float workC = bub._attack._attack * 
                    _craneSelecter._leaderSkills.GetUnitPowerup(bub._attack._element, bub._attack._tribal, bub._attack._size, _craneSelecter.craneHpRate, _part_battle._codedData.is_fever);

                // The first report for a flying order uses GetPowerDownHeal_PowerDown. Every later
                // report for that order uses GetPowerDownHeal_PowerDown_OnlyCalc.
                if( !_colosseumData._thisTraffic.used_threw_units.Contains(bub._flying_order) )
                {
                    _colosseumData._thisTraffic.used_threw_units.Add( bub._flying_order );
                    workC *= _craneSelecter._leaderSkills.GetPowerDownHeal_PowerDown(workC, bub._attack._element, bub._attack._tribal, bub._attack._size);
                }
                else
                {
                    workC *= _craneSelecter._leaderSkills.GetPowerDownHeal_PowerDown_OnlyCalc(workC, bub._attack._element, bub._attack._tribal, bub._attack._size);
                }
                workC *= BatlleUnitEnchanceData.getSelfPowerup( bub._attack._element, bub._attack._tribal, bub._attack._size );

                if(bub._tobeScale.x > 1)
                {
                    workC *= 2.0f * _craneSelecter._craneSkill.GetGradeupRateGiantBall();
                }

                if (_part_battle._codedData.is_fever)
                {
                    workC *= 1.0f;
                }
                
                tu.attack = (int)(workC);

                tu.element = (int)(bub._attack._element);
                tu.effective_skill_m_id = bub._effective_skill_m_id;
                tu.scale = bub._tobeScale.x;

                threw_units.Add(tu);

                // Units with effect type 16 or 26 register their skill id under their flying
                // order, once each. The matching hit report above then applies the absorb or fever
                // effect.
                if (bub._effective_skill_type == 16 && !_colosseum_absorb_list.ContainsKey(bub._flying_order))
                {
                    _colosseum_absorb_list.Add(tu.flying_order, tu.effective_skill_m_id);
                }
                if (bub._effective_skill_type == 26 && !_colosseum_feverpromo_list.ContainsKey(bub._flying_order))
                {
                    _colosseum_feverpromo_list.Add(tu.flying_order, tu.effective_skill_m_id);
                }

                // A unit not yet countering asks the opponent's manager for a counter position; a
                // zero vector is ignored.
                if (!bub._istoCounter) {
                    if ( bub._unitData.unitId_ <= 100001 || BattleUnitItem06.isBomb(bub._unitData.unitId_) || bub._effective_skill_m_id == -2) {
                          
                        Vector3 counter_pos = um.getCounterAsSender(bub._flying_order);
                        if (counter_pos != Vector3.zero)
                        {
                            bub.SetCounterPos(counter_pos);
                        }
                    }
                }
            }
        }
    }
    // セーブする
    public void Save( List<UnitSaveData> save, List<SkillSaveData> skill )
    {
        // Writes one entry per listed unit, in list order, so entries line up with _unitList. A
        // null element in the list still adds a default entry.
        if (save == null)
        {
            save = new List<UnitSaveData>();
        }
        save.Clear();
        for (int i = 0; i < _unitList.Count; ++i)
        {
            UnitSaveData my_unitData = new UnitSaveData();
            if (_unitList[i] != null)
            {
                my_unitData.m_unit_id = _unitList[i]._unitData.unitId_;
                my_unitData.slot_num = _unitList[i]._slot_id;
                my_unitData.pos = _unitList[i]._transform.localPosition;
                my_unitData.rot = _unitList[i]._transform.rotation;
                my_unitData.catch_point = _unitList[i]._catchpoint_disp_turn;
                my_unitData.scale_change = _unitList[i]._tobeScale.x;
                my_unitData.mass = _unitList[i]._change_base_mass;
                my_unitData.chain_id = _unitList[i]._chainId;
                my_unitData.chain_order = _unitList[i]._chainOrder;
                my_unitData.self_cathable = _unitList[ i ]._SelfCatchable;
                my_unitData.initial_x = _unitList[ i ]._initial_pos_x;
                my_unitData.rest_avairable_turn = _unitList[ i ]._rest_avairable_turn;
                // Also saves whether the unit was waiting in the popup queue.
                my_unitData.is_popList = _popupList.Contains(_unitList[i]);
                
                // レベル付きアイテム
                BattleUnitLeveledItem item = _unitList[i] as BattleUnitLeveledItem;
                if (item != null)
                {
                    my_unitData.item_level = item.item_level;
                }

                // 仕掛け箱
                BattleUnitGimmickThrow throw_item = _unitList[i] as BattleUnitGimmickThrow;
                if (throw_item != null)
                {
                    my_unitData.gimmick_id = throw_item.throw_item_id;
                }
            }
            save.Add(my_unitData);
        }

        // ゲームスキル発動したかどうか
        if (_skillManager != null)
        {
            // Skill state is saved only when a skill manager exists, which is only outside fever.
            _skillManager.Save(skill);
        }
    }
}
