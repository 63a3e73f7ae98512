/*
 * Holds one enemy's battle numbers and action patterns, filled from master data by Initialize for
 * quests or by GroupBattleInitialize for group battles. Both copy HP and defence, load the action
 * patterns sorted by descending action_order, and read element, race and size from the unit
 * record. Only the group path creates _ptns_groupbattle, which is what _is_group_battle tests.
 * PoisonDamage sends poison damage back through the owning EnemyMonstor.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// 敵のステート情報を保持する
/// </summary>
public class EnemyStateData
{
    #region variables
    /// <summary>
    /// Holds the quest-enemy id, or the group-battle enemy id after GroupBattleInitialize.
    /// </summary>
    public int _questEnemyId = 0;

    public Param_m_quest_enemy _data;

    /// <summary>
    /// クエストの場合はこちらを使用する
    /// </summary>
    public List<ActionPtn> _ptns = new List<ActionPtn>();

    /// <summary>
    /// グループバトルの場合はこちらを使用する
    /// </summary>
    public List<ActionPtn_GroupBattle> _ptns_groupbattle;

    /// <summary>
    /// Starts at -1; PoisonDamage acts only on positive values.
    /// </summary>
    public int _poison = -1;

    public int _hp;
    public int _hp_tobe;
    public int _deffence;
    public CommonDefine.Element _element;
    public CommonDefine.Race_Type _tribe;
    public CommonDefine.Unit_Size _size;


    /// <summary>
    /// EnemyMonstor
    /// </summary>
    private EnemyMonstor _enemy;

    /// <summary>
    /// グループバトル限定
    /// </summary>
    public float _group_battle_turn = 0;


    public float _absorb_rate = 0;  //吸収に関する
    public int _absorb_elm = 0;
    
    /// <summary>
    /// True only after GroupBattleInitialize has run, since that is the only place the list is
    /// created.
    /// </summary>
    public bool _is_group_battle { get { return _ptns_groupbattle != null; } }


    #endregion

    #region methods
    public void Initialize(int questEnemyId, EnemyMonstor enemy)
    {
        this._questEnemyId = questEnemyId;
        this._enemy = enemy;


        //enemyIdから、MasterDataで敵データと敵の行動パターンと
        //行動名称の対応づけを読み込み、ストレージにいれる
        Param_m_quest_enemy q_enemy = MasterData.getQuestEnemies(this._questEnemyId);
        this._data = q_enemy.Clone();
        this._hp = this._data.hp;
        this._deffence = this._data.def;

        //アクションプラン順に、条件と行動を登録しておく
        Param_m_quest_enemy_action_ptn[] mPtn = MasterData.getQuestEnemyActionPtn(questEnemyId);
        // The comparer subtracts a's order from b's, which sorts in descending order; orders 1, 3,
        // 2 become 3, 2, 1, so _ptns[0] has the highest order.
        System.Array.Sort(mPtn, (Param_m_quest_enemy_action_ptn a, Param_m_quest_enemy_action_ptn b) => { return b.action_order - a.action_order; });

        for (int i = 0; i < mPtn.Length; i++) {
            ActionPtn add = new ActionPtn();
            add.id = mPtn[i].id;
            add.condition = MasterData.getQuestEnemyCondition(mPtn[i].m_enemy_action_condition_id); 
            add.action = MasterData.getQuestEnemyAction(mPtn[i].m_enemy_action_id);
            add.actionTime = 0;        //doneにすることで、自身とかぶる条件を外し、行動終了としてスキップできる
            this._ptns.Add(add);
        }

        //行動パターンを見て、「熊」とか「属性」とかを決めて保存しておく
        //unitIDから、対応した属性リストを読み込んでおく
        Param_m_unit mUnit = MasterData.getUnitData(this._data.m_unit_id);
        this._element = (CommonDefine.Element)mUnit.attribute;
        this._tribe = (CommonDefine.Race_Type)mUnit.race;
        this._size = (CommonDefine.Unit_Size)mUnit.size;
    }

    /// <summary>
    /// グループバトル用初期化
    /// </summary>
    /// <param name="m_group_battle_enemy_id"></param>
    /// <param name="enemy"></param>
    public void GroupBattleInitialize( int m_group_battle_enemy_id, EnemyMonstor enemy ) {
        _questEnemyId = m_group_battle_enemy_id;
        _enemy = enemy;


        //enemyIdから、MasterDataで敵データと敵の行動パターンと
        //行動名称の対応づけを読み込み、ストレージにいれる
        _data = new Param_m_quest_enemy();
        // Only atk, def, hp and the unit id come from the group record; every other field of the
        // fresh quest-enemy object keeps its default.
        Param_m_group_battle_enemy group = MasterData.getGroupBattleEnemy(m_group_battle_enemy_id);
        _data.atk = group.atk;
        _data.def = group.def;
        _data.hp = group.hp;
        _data.m_unit_id = group.m_unit_id;

        // Group-battle enemies get a fixed turn value of 5, whatever the master data holds.
        _data.turn = 5;

        this._hp = this._data.hp;
        this._deffence = this._data.def;

        //アクションプラン順に、条件と行動を登録しておく
        Param_m_group_battle_enemy_action_ptn[] mPtn = MasterData.getGroupBattleEnemyActionPtn(m_group_battle_enemy_id);
        // Same descending sort by action_order as the quest path.
        System.Array.Sort(mPtn, (Param_m_group_battle_enemy_action_ptn a, Param_m_group_battle_enemy_action_ptn b) => { return b.action_order - a.action_order; });

        // Creating this list is what makes _is_group_battle true.
        this._ptns_groupbattle= new List<ActionPtn_GroupBattle>();
        for (int i = 0; i < mPtn.Length; i++) {
            ActionPtn_GroupBattle add = new ActionPtn_GroupBattle();
            add.id = mPtn[i].id;
            add.condition = MasterData.getGroupBattleEnemyActionCondition( mPtn[i].m_group_battle_action_condition_id);
            Param_m_group_battle_enemy_action action = MasterData.getGroupBattleEnemyAction( mPtn[i].m_group_battle_action_id);
            add.action = action;
            add.actionTime = 0;        //doneにすることで、自身とかぶる条件を外し、行動終了としてスキップできる
            _ptns_groupbattle.Add(add);
        }

        //行動パターンを見て、「熊」とか「属性」とかを決めて保存しておく
        //unitIDから、対応した属性リストを読み込んでおく
        Param_m_unit mUnit = MasterData.getUnitData(this._data.m_unit_id);
        this._element = (CommonDefine.Element)mUnit.attribute;
        this._tribe = (CommonDefine.Race_Type)mUnit.race;
        this._size = (CommonDefine.Unit_Size)mUnit.size;

        // The turn duration comes from the group record's turn_sec.
        this._group_battle_turn = group.turn_sec;

    }

    public void PoisonDamage() {

        // Poison applies only when the poison value is positive, actual HP is positive and the
        // owning enemy is enabled.
        if( _poison > 0 && this._hp > 0 && this._enemy.isEnable_ ) {
            this._enemy.DamageEnemyDirect( _poison );
        }
    }

    public void TurnEnd() {

    }
    #endregion

	#region クラス定義宣言

	/// <summary>
	/// 行動パターンそのものを保持する
	/// 条件部や行動データへの参照が格納されている
	/// </summary>
	public class ActionPtn
	{
		public int id;
        public Param_m_quest_enemy_action_condition condition;
        public Param_m_quest_enemy_action action;
		/// <summary>
		/// Starts at 0 when the pattern is loaded.
		/// </summary>
		public int actionTime;
	}

    public class ActionPtn_GroupBattle
    {
        public int id;
        public Param_m_group_battle_enemy_action_condition condition;
        public Param_m_group_battle_enemy_action action;
        public int actionTime;
    }



    #endregion
}
