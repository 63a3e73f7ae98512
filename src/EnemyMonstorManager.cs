/*
 * Runs the enemy side of a battle. Initialize reads the enemy list (or builds one placeholder
 * entry for a group battle), finds the highest stage number and counts the enemies on each stage.
 * MoveStage then spawns each stage's enemies through ReadyEnemy and AppearEnemy. Player attacks
 * call PresetDamage, which picks or keeps a target, books damage on the EnemyMonstor objects and
 * queues an entry in _presetDamageEnemies; DisplayAllDamage later drains that queue in order.
 * LeastOneIsLive waits until no real hit is queued, applies poison and advances current_stage once
 * every booked HP is gone, which MoveStage then acts on. Group battles skip the stage flow:
 * GroupBattleStart spawns one enemy and a per-frame loop syncs its HP with the network master
 * client.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Enemy管理クラス
/// </summary>
public class EnemyMonstorManager : MonoBehaviour {

    /// <summary>
    /// 攻撃しない事を示すターゲット番号
    /// </summary>
    private const int _NO_ATTACK_NUM = 10000;

    /// <summary>
    /// Enemy entries for the whole battle. Each entry's 1-based stage decides which wave it spawns
    /// in. In a group battle this holds one entry on stage 1, so the stage count comes out as 1.
    /// </summary>
    private Param.EnemyData[] _questEnemies;

    public NGUIUtilScalableUIRoot _uiRoot { get; private set; }

    /// <summary>
    /// 敵描画専用カメラ
    /// </summary>
    private Camera _enemyCamera;

    /// <summary>
    /// バトル仕様カメラ
    /// </summary>
    public Camera _battleCamera { get; private set; }

    /// <summary>
    /// バトルパートマネージャ
    /// </summary>
    public Part_Battle _part_battle { get; private set; }

    /// <summary>
    /// このステージの敵
    /// </summary>
    public EnemyMonstor[] _currentEnemies { get; private set; }

    /// <summary>
    /// ステージの最大数
    /// </summary>
    public int _stageMax { get; private set; }

    /// <summary>
    /// Indexed by the unit's size value from master data, so that size must be 0, 1 or 2 for
    /// ReadyEnemy and GroupBattleStart to find a prefab.
    /// </summary>
    private readonly string[] ENEMY_PREFABS_ = {
        "Prefabs/GUI/Battle/enemy_status_Ss",
        "Prefabs/GUI/Battle/enemy_status_Ms",
        "Prefabs/GUI/Battle/enemy_status_Ls"
    };

    /// <summary>
    /// UIパネル
    /// </summary>
    private UIPanel _ui_panel;

    /// <summary>
    /// Set only in Initialize when the state is GroupBattle; GroupBattleStart reads it, so that
    /// coroutine needs Initialize to have run in group-battle state first.
    /// </summary>
    private Param_m_group_battle_enemy _group_battle_enemy;

    /// <summary>
    /// Reaction position that PresetDamage reports when no enemies exist yet.
    /// </summary>
    public static readonly Vector3 _BASE_THROW_POS = new Vector3(0, 4.5f, 16);


    /// <summary>
    /// 現在のターゲット変数
    /// </summary>
    private int _oldTargetIndex = 0;


    /// <summary>
    /// ターゲットのプロパティ
    /// 
    /// targetIndexが-1の場合はターゲットが存在しない
    /// </summary>
	public int _targetIndex { get; set; }

    /// <summary>
    /// ダメージを予約されているミンストルハンドラ
    /// 
    /// ミンストルが連続してダメージを予約した場合、予約した際の情報をqueueする
    /// </summary>
    private List<int> _presetDamageEnemies = new List<int>();

    /// <summary>
    /// ターゲットの予約で次に死ぬ可能性が出てきているか？
    /// </summary>
    public bool _isTobeAllDefeat { get; private set; }

    /// <summary>
    /// 現ステージの敵配置総数
    /// </summary>
    private int[] _stageEnemyNum;

    /// <summary>
    /// ステージ行動フラグ
    /// </summary>
    public bool isOnAction { get; private set; }

    /// <summary>
    /// ミンストルリストが連続して死んでいるか
    /// </summary>
    private bool _leastOneIsLive = false;

    /// <summary>
    /// 全ステージクリア判定
    /// </summary>
    public bool isStageAllClear_ { get { return _part_battle._codedData.current_stage.Value > _stageMax; } }

    /// <summary>
    /// この戦闘がボスステージかどうか
    /// </summary>
    public bool _isBoss { get {
        // current_stage is 1-based and _stageMax is the highest stage in the data, so a
        // three-stage quest reports the boss only while on stage 3.
        return ( _part_battle._codedData.current_stage.Value == _stageMax );
    } }

    /// <summary>
    /// リソースロードメソッド使用済み
    /// </summary>
    public bool _load_data_used = false;

    /// <summary>
    /// コンボマネージャ
    /// </summary>
    public ComboManager _combManager { get; private set; }

    /// <summary>
    /// ビーム発射専用エフェクトコントローラ
    /// </summary>
    public BattleEffectController _effects { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize( Part_Battle part_battle )
    {
        _part_battle = part_battle;
        _effects = _part_battle._effectController;

        //一旦_questEnemiesにクエストのデータを格納する。
        _uiRoot = GameObject.Find("UI Root").gameObject.GetComponent<NGUIUtilScalableUIRoot>();
        // GameObject.Find needs objects with exactly these names in the scene; if one is missing,
        // calling GetComponent on the null result throws.
        _battleCamera = GameObject.Find("Battle_Camera").GetComponent<Camera>();
        _enemyCamera = GameObject.Find("CameraEnemy").GetComponent<Camera>();
        _ui_panel = GetComponent<UIPanel>();

        //クエストデータから読み込み、もしくはグループバトルのステート
        if (part_battle._saveData.state == Part_Battle.eState.Quest) {
            // Quest battles use the saved enemy entries as they are, stage numbers included.
            _questEnemies = _part_battle._saveData.quest_data.enemy_data;
        } else if (part_battle._saveData.state == Part_Battle.eState.GroupBattle) {
            // A single synthetic entry on stage 1 with zero ids gives the stage counting below one
            // stage with one enemy; GroupBattleStart builds the real enemy from
            // _group_battle_enemy.
            _questEnemies = new Param.EnemyData[1];
            _group_battle_enemy = MasterData.getGroupBattleEnemy(part_battle._m_group_battle_enemy_id);
            _questEnemies[0] = new Param.EnemyData();
            _questEnemies[0].stage = 1;
            _questEnemies[0].m_incentive_id = 0;
            _questEnemies[0].m_quest_enemy_id = 0;
        } else {
            // Any other state gets an empty list, which leaves _stageMax at 0 and _stageEnemyNum
            // empty.
            _questEnemies = new Param.EnemyData[0];
        }

        //任意のステージ数を計算
        _stageMax = 0;
        // _stageMax is the highest stage number, not the number of distinct stages; entries on
        // stages 1, 1 and 3 give _stageMax 3.
        foreach (Param.EnemyData e in _questEnemies) {
            if ( e.stage > _stageMax ) { _stageMax = e.stage; }
        }
        // The stage counter in the top menu is shown only for quests that have at least one stage.
        if ( _stageMax > 0 && _part_battle._saveData.state == Part_Battle.eState.Quest ) { 
            _part_battle._topMenu.AddStageNum(_part_battle._codedData.current_stage.Value, _stageMax);
        }

        // A fresh battle with stage 0 or below starts at stage 1; a resumed battle keeps its saved
        // stage.
        if ( _part_battle._codedData.current_stage.Value <= 0 ) {
            _part_battle._codedData.current_stage.Value = 1;
        }


        // Slot i holds the enemy count for stage i+1, which is why every later read uses
        // current_stage - 1.
        _stageEnemyNum = new int[_stageMax];

        //各ステージの敵の配置総数を数える
        for (int i = 0; i < _stageMax; i++) {
            for (int j = 0; j < _questEnemies.Length; j++) {
                // Example: entries on stages {1, 1, 2} give _stageEnemyNum {2, 1}.
                if (_questEnemies[j].stage-1 == i) {
                    _stageEnemyNum[i]++;
                }
            }
        }

        //敵の行動名称のウインドウをここで作る
        EnemyActionNameWindow name_window_obj = NGUITools.AddChild(_part_battle._mainPanel.gameObject, (GameObject)Resources.Load("Prefabs/GUI/Battle/Eskill_window") ).AddComponent<EnemyActionNameWindow>();
        // Hands the battle manager and the one shared action-name window to EnemyActionBase's
        // static state, so enemy actions can reach them.
        EnemyActionBase.SetVariables(part_battle, name_window_obj);

        // -1 means no target is chosen; the next PresetDamage call then picks one automatically.
        this._targetIndex = -1;

    }

    /// <summary>
    /// ミンストルリストにまだ生きている者がいるか判定するコルーチン
    /// 
    /// 死んでいるミンストルは退場モーションを開始する
    /// </summary>
    public IEnumerator LeastOneIsLive()
    {
        // isOnAction stays true while pending hits and poison are handled, and is cleared before
        // the stage-clear check.
        this.isOnAction = true;

        //バトル演出中は抜けない
        while( _presetDamageEnemies.Exists( a => a != _NO_ATTACK_NUM ) ) {
            // Waits one frame per pass until the queue holds only no-attack markers, meaning
            // DamageDisplay has consumed every real hit; an empty queue passes at once.
            yield return 0;
        }

        //毒ダメージ演出
        if( _currentEnemies != null ) {
            // Poison runs only if at least one enemy has positive poison and positive actual HP;
            // PoisonDamage is then called on every enemy, after a one-second pause.
            if( Array.Exists( _currentEnemies, a => a._data._poison > 0 && a._data._hp > 0 ) ) {
                yield return new WaitForSeconds( 1.0f ); //タイミング調整

                foreach( EnemyMonstor monster in _currentEnemies ) {
                    monster.PoisonDamage();
                }

                // Poison can bring the chosen target's booked HP to zero, so the target is dropped
                // and the next attack chooses again.
                if(_targetIndex >= 0 &&  _currentEnemies[ _targetIndex ]._hp_tobe.Value <= 0 ) {
                    _targetIndex = -1;
                }
            }
        }

        this.isOnAction = false;

        //次のステージに移動するか判定
        this._leastOneIsLive = false;

        if (_currentEnemies != null) {
            // An enemy counts as alive when its booked HP is positive, so a stage can be judged
            // cleared before its damage numbers have been shown.
            foreach (EnemyMonstor monster in _currentEnemies) {
                // This test is > 0, so an enemy whose booked HP is zero or negative counts as
                // dead here.
                if (monster._hp_tobe.Value > 0) {
                    this._leastOneIsLive = true;
                    
                }
            }
        }

        if (!_leastOneIsLive) {

            if (_currentEnemies != null) {
                //演出途中は抜けない
                bool allisdisabled = false;
                // Loops, one frame per pass, until no enemy reports isEnable_ and the combo
                // manager is idle, so the stage does not advance mid-animation; it yields at least
                // once even when all are already disabled.
                while ( !allisdisabled ) {

                    allisdisabled = true;
                    foreach (EnemyMonstor monster in _currentEnemies) {
                        if (monster.isEnable_) {
                            allisdisabled = false;
                        }
                    }

                    if ( _part_battle._comboManager.IsInAction() ) {
                        allisdisabled = false;
                    }

                    yield return 0;
                }
            }

            //歯車回転演出を消して、次のステージへ
            if (_currentEnemies != null) {
                // The increment happens only when enemies existed, so the first call before any
                // spawn leaves stage 1 for MoveStage to load.
                _part_battle._codedData.current_stage.Value++;
            }

            //最終ステージに入る際はBGMを止める
            if (_part_battle._codedData.current_stage.Value == _stageMax) {
                // Runs when stepping onto the last stage, and also on the very first call of a
                // single-stage quest, since stage 1 then equals _stageMax.
                Sound.Instance.stopBgm(true, 0.5f);
            }
        }
    }

    /// <summary>
    /// ミンストルリストが全滅しているか判定し、全滅状態ならtrueを返す
    /// このメソッドを使用するならば、よんだ後にkill == mに代入する必要がある。
    /// あるいは、continuerを使用し、コルーチンでバトル終了に移行する演出を入れる
    /// </summary>
    public bool IsCreared()
    {
        // No spawned enemies counts as not cleared.
        if (_currentEnemies == null) {
            return false;
        }

        //現在のステージが、モンスターの最大数に達していないならば終了状態ではない。
        if (_part_battle._codedData.current_stage.Value < this._stageMax) {
            // The battle ends only on or past the final stage; with _stageMax 3, stage 2 returns
            // false even with every enemy dead.
            return false;
        }

        //ミンストルが生きているならば終了状態ではない。
        if (Array.Exists<EnemyMonstor>(_currentEnemies, a=>a._hp_tobe.Value > 0 )) {
            return false;
        }

        //上記に反したならば終了状態と判定
        return true;
    }

    /// <summary>
    /// Same test as IsCreared without the stage check, so it reports one wave as cleared on any
    /// stage.
    /// </summary>
    public bool IsStageCleared() {
        if (_currentEnemies == null) {
            return false;
        }

        //ミンストルが生きているならば終了状態ではない。
        if (Array.Exists<EnemyMonstor>( _currentEnemies, a=>a._hp_tobe.Value > 0 )) {
            return false;
        }

        //上記に反したならば終了状態と判定
        return true;
    }

    /// <summary>
    /// リストの敵数が０になっていないかチェック
    /// なっていたら次へ
    /// </summary>
    public IEnumerator MoveStage()
    {
        // Acts only when the last LeastOneIsLive found nothing alive; _leastOneIsLive starts
        // false, so the first call spawns stage 1.
        if( !_leastOneIsLive )
        {
            //--敵生成処理
            if( _part_battle._codedData.current_stage.Value <= _stageMax )
            {
                //リソース読込みと生成
                yield return StartCoroutine( ReadyEnemy() );

                //全面的なアニメーション（グラウンド後退）終了を待つ
                if( _part_battle._codedData.current_stage.Value > 1 )
                {
                    //最終ステージ時の効果音
                    if( _part_battle._codedData.current_stage.Value == _stageMax ) {
                        // Plays only when a later stage is the final one; a single-stage quest
                        // never reaches this branch.
                        Sound.Instance.playSe( eSe.b_jg3 );
                    }
                    //次ステージが終わると同時に、背景を後方へ移動させる
                    yield return StartCoroutine( _part_battle._bgController.StartBGAnimationPlay( _part_battle._codedData.current_stage.Value, _stageMax ) );
                    //ここで表示を更新してしまう
                    _part_battle._topMenu.AddStageNum(_part_battle._codedData.current_stage.Value, _stageMax);
                }

                //敵※画像※の出現（３Ｄ情報がなくとも出現可能
                yield return StartCoroutine(AppearEnemy());
                
                // A new wave starts with no target, and clears the all-defeat flag that
                // PresetDamage may have raised.
                this._targetIndex = -1;
                this._isTobeAllDefeat = false;
            }
            else
            {
                //最後のステージの演出終了を待つ
                if( _part_battle._codedData.current_stage.Value > 1 )
                {
                    // Past the last stage nothing is spawned; only the background animation plays,
                    // and only when the stage number is above 1.
                    yield return StartCoroutine( _part_battle._bgController.StartBGAnimationPlay( _part_battle._codedData.current_stage.Value, _stageMax ) );
                }
            }

        }

    }


    

    /// <summary>
    /// Each enemy's FirstAttack runs to completion before the next one starts; nothing runs during
    /// fever.
    /// </summary>
    public IEnumerator FirstAttack()
    {
        if (!_part_battle._codedData.is_fever && _currentEnemies != null )
        {
            foreach (EnemyMonstor enemy in _currentEnemies) {
                yield return StartCoroutine(enemy.FirstAttack());
            }
        }
    }

    /// <summary>
    /// Drops every queued entry, no-attack markers included, and each enemy's own damage list.
    /// </summary>
    public void ClearDamageList() {
        _presetDamageEnemies.Clear();
        if (_currentEnemies != null) {
            foreach (var item in _currentEnemies) {
                item.ClearDamageList();
            }
        }
    }

    /// <summary>
    /// リストの行動残り数をカウントする
    /// 上限に達したらおのおのの行動をさせる
    /// </summary>
    public IEnumerator CountTurn()
    {
        // Turns count only while the last LeastOneIsLive found someone alive and fever is off.
        if (this._stageEnemyNum != null && this._currentEnemies != null && this._leastOneIsLive && !_part_battle._codedData.is_fever )
        {
            if( _currentEnemies.Length == 0 ) yield break;

            // Every enemy of the stage ticks down once first. The loop bound comes from
            // _stageEnemyNum, which matches the length ReadyEnemy gave _currentEnemies.
            for (int i = 0; i < _stageEnemyNum[_part_battle._codedData.current_stage.Value - 1]; i++) {
                this._currentEnemies[i].CountTurn( -1 );                    
            }


            this.isOnAction = true;

            bool isOneTime = true;
            for (int i = 0; i < _stageEnemyNum[_part_battle._codedData.current_stage.Value - 1]; i++) {
                // An enemy acts when it is enabled, alive and its skill-turn counter has reached
                // 0; actions play one after another, each awaited.
                if (this._currentEnemies[i].isEnable_ && (this._currentEnemies[i]._currentSkillTurn.Value == 0 && this._currentEnemies[i].IsLive)) {

                    if (isOneTime) {
                        // The half-second pause comes only before the first enemy that acts in
                        // this pass.
                        yield return new WaitForSeconds( 0.5f );
                    }

                    isOneTime = false;

                    yield return StartCoroutine( this._currentEnemies[i].PlayAction() );
                    // The enemy that just acted gets a second CountTurn(-1), on top of the one
                    // from the first loop.
                    this._currentEnemies[i].CountTurn( -1 );
                }
            }


            this.isOnAction = false;
        }
    }

    /// <summary>
    /// 敵リソースの読み込みと生成を行い、敵の行動データをセットする。
    /// </summary>
    private IEnumerator ReadyEnemy()
    {
        //最初に古いモンスターを破棄する
        if (_currentEnemies != null ) {
            for (int i = 0; i < _currentEnemies.Length; i++) {
                // Destroys the parent of each EnemyMonstor, which is the prefab root that
                // ReadyEnemy instantiated and placed under this object.
                Destroy(_currentEnemies[i].gameObject.transform.parent.gameObject);
            }
        }
        _currentEnemies = null;

        //現在のステージの敵数分、生成する
        _currentEnemies = new EnemyMonstor[_stageEnemyNum[_part_battle._codedData.current_stage.Value - 1]];

        // loadNum is both the slot in _currentEnemies and the index into the saved enemy_state, so
        // saved entries are matched to enemies by spawn order within the stage.
        int loadNum = 0;

        //生成する
        for (int i = 0; i < _questEnemies.Length; i++) {
            //next_stageと一致するならば、読み込みとオブジェクト生成
            if (_questEnemies[i].stage-1 == _part_battle._codedData.current_stage.Value - 1) {

                EnemySaveData savedata = null;
                // Saved state feeds only the first wave built after Initialize, because
                // _load_data_used is set at the end. With 2 saved entries and 3 enemies, the third
                // enemy gets null.
                if ( !_load_data_used && loadNum < _part_battle._saveData.enemy_state.Count ) {
                    savedata = _part_battle._saveData.enemy_state[loadNum];
                }

                Param_m_quest_enemy mEnemy = MasterData.getQuestEnemies( _questEnemies[i].m_quest_enemy_id );
                Param_m_unit mUnit = MasterData.getUnitData( mEnemy.m_unit_id );
                int size = mUnit.size;

                //リソースを読込、生成し初期化
                GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(ENEMY_PREFABS_[size]));
                // The EnemyMonstor component sits on a child of the instantiated prefab root.
                _currentEnemies[loadNum] = obj.GetComponentInChildren<EnemyMonstor>();
                obj.transform.parent = this.gameObject.transform; //ゲームオブジェクトの親を登録

                // Enemies are initialized one at a time; each Initialize coroutine finishes before
                // the next prefab loads.
                yield return StartCoroutine(_currentEnemies[loadNum].Initialize(this, _questEnemies[i].m_quest_enemy_id, loadNum, _questEnemies[i].m_incentive_id, savedata ));

                //ここでスケールも1.0.1に戻しておく
                obj.transform.localScale = Vector3.one;

                loadNum++;
            }
        }

        // Later waves ignore saved state from here on.
        _load_data_used = true;
    }

    /// <summary>
    /// 敵を出現させる
    /// </summary>
    private IEnumerator AppearEnemy()
    {
        // One appearance sound for the whole wave, and only if it has enemies.
        if( _currentEnemies.Length > 0 ) Sound.Instance.playSe( eSe.b_se25 );
        foreach( EnemyMonstor e in _currentEnemies ) {
            // The appearance coroutines all start at once and are not awaited.
            StartCoroutine( e.MonstorAppear() );
        }

        // The 2D row layout must come first, because Setup3dPosition projects from each
        // transform's position.
        Setup2dPosition();

        int current_stage_enemy_num = _stageEnemyNum[_part_battle._codedData.current_stage.Value - 1];
        bool[] b_enemy_setuped = new bool[current_stage_enemy_num];


        // Polls once per frame. Each enemy gets its 3D position and first poison check exactly
        // once, as soon as its isInitilize_ is true, in whatever order they finish.
        while( Array.Exists( b_enemy_setuped, b => !b ) ) {
            for( int i = 0; i < current_stage_enemy_num; i++ ) {

                if( b_enemy_setuped[i] )
                    continue;

                if( !_currentEnemies[i].isInitilize_ )
                    continue;

                //ここで初期化完了している場合のみ３Ｄ座標を設定する
                b_enemy_setuped[i] = true;
                Setup3dPosition( i );

                //初回のみ毒があったら、ここでダメージ予約を行う
                _currentEnemies[i].firstPoisonCheck();

            }

            yield return null;
        }


        //まとめてコールバックを呼ぶ
        foreach( var item in _currentEnemies ) {
            // The callbacks run only after every enemy of the stage has been set up.
            item.AfterAppearCB();
        }



    }

    /// <summary>
    /// 敵の位置を調整する。当たり判定のために使用する。
    /// </summary>
    private void Setup2dPosition()
    {
        // Skipped past the last stage or before any spawn.
        if( _part_battle._codedData.current_stage.Value <= _stageMax && _currentEnemies != null )
        {
            if( _currentEnemies.Length == 0 ) return;

            //各ＥＮＥまでの距離をyに足していき距離を求める（各ピボットはオブジェクトの中心）
            float totalPixelX = 0;
            foreach( EnemyMonstor enemy in _currentEnemies ) {
                totalPixelX += enemy._pixelSize.x;
            }

            //先頭に位置調整
            float posX = -totalPixelX / 2;


            //その後中心に位置をずらしていく
            for( int i = 0; i < _currentEnemies.Length; ++i )
            {
                // Centres the row on 0. Widths 100 and 200 give a total of 300 and a start of
                // -150; the first centre is -100, the cursor moves to -50, and the second centre
                // is 50. Each shift is added to the transform's existing localPosition.
                posX += _currentEnemies[i]._pixelSize.x / 2;//先頭から半分まで進む
                _currentEnemies[i]._transform.localPosition += (Vector3.right * (posX));

                posX += _currentEnemies[i]._pixelSize.x / 2;//半分から一人の大きさまで進む
            }
        }
        
    }

    /// <summary>
    /// 敵の３Ｄ情報をコールする
    /// </summary>
    private void Setup3dPosition( int enemyIdx )
    {
        if (_currentEnemies != null ) {
            //ターゲットアイコンのため、エネミーの３Ｄ座標を更新する
            Vector3 targetPos =
                _enemyCamera.WorldToScreenPoint( _currentEnemies[ enemyIdx ]._transform.localPosition + ( ( 25 + 0.5f * _currentEnemies[ enemyIdx ]._pixelSize.y ) * Vector3.up ) );
            // The point lies above the enemy by 25 plus half its pixel height. It is projected to
            // the screen by the enemy camera, then turned into a ray direction by the battle
            // camera.
            Vector3 direction =
                _battleCamera.ScreenPointToRay( targetPos ).direction;
            // Only x and y are scaled by the UI root's scale; z keeps its value for the division
            // below.
            direction.x *= _uiRoot.transform.localScale.x;
            direction.y *= _uiRoot.transform.localScale.y;
            // Dividing by z puts the direction on the plane z = 1, so the stored position always
            // has z 16.5.
            _currentEnemies[enemyIdx]._3dpos = (direction / direction.z) * 16.5f;
        }
    }

    /// <summary>
    /// ダメージを予約する。
    /// </summary>
    /// <param name="reaction_pos">当たり判定位置</param>
    /// <param name="attack">攻撃データ</param>
    /// <param name="spread">全体攻撃ならtrue</param>
    public List<EnemyMonstor.Damage> PresetDamage(out Vector3 reaction_pos, BattleUnitAttackData attack, bool spread=false )
    {
        var result = new List<EnemyMonstor.Damage>();

        // With no enemies, nothing is queued and the base position is returned.
        if( _currentEnemies == null ) {
            reaction_pos = _BASE_THROW_POS;
            return result;
        }
        
        // Remembers whether a target existed, so a no-attack skill can undo an automatic choice.
        int current_targetIndex = _targetIndex;

        //ターゲットがない場合の設定おき
        if (_targetIndex < 0) {
            // Chooses a living enemy by element compatibility.
            _targetIndex = TargetSelectAI(attack._element);
        }

        //それも-1であったら
        if (_targetIndex < 0) {
            // No enemy has positive booked HP left. The flag records that everything is already
            // booked to die, and the previous target is reused so there is an index to report.
            _isTobeAllDefeat = true;
            _targetIndex = _oldTargetIndex;
        }

        _oldTargetIndex = _targetIndex;

        int targetIndex = _targetIndex;


        //追加処理
        if (attack._add_turn > 0) {
            // Extra turns go to every enemy with positive booked HP, or only to the target.
            if (attack._add_turn_all) {

                for(int i=0;i< _currentEnemies.Length; i++) {
                    if (_currentEnemies[i]._hp_tobe.Value > 0) {
                        _currentEnemies[i].AddTurn(attack._add_turn);
                    }
                }

            } else {
                _currentEnemies[targetIndex].AddTurn(attack._add_turn);
            }
        }

        if (attack._attack == 0) {

            //攻撃のないスキルであったら、ここで戻してやる
            if (current_targetIndex < 0) {
                //ターゲットがなかった場合は、戻す
                _targetIndex = -1;
            }

            // A no-attack marker keeps one queue entry per PresetDamage call; LeastOneIsLive
            // ignores these markers while waiting, and DamageDisplay drops them.
            _presetDamageEnemies.Add(_NO_ATTACK_NUM);
            reaction_pos = _currentEnemies[targetIndex]._3dpos;
            return result;
        }



        //ダメージの処理
        if (!spread) {
            //単体攻撃

            //ダメージ予約
            result.Add(this._currentEnemies[targetIndex].PresetDamage(attack));
            // A non-negative entry names the single enemy whose damage DamageDisplay will show.
            _presetDamageEnemies.Add(targetIndex);

        } else {

            //全体攻撃
            foreach (EnemyMonstor e in this._currentEnemies) {
                if (e._hp_tobe.Value > 0) {

                    //ダメージ予約
                    result.Add(e.PresetDamage(attack));
                }
            }
            // -1 marks a spread attack; DamageDisplay then shows every enemy whose actual HP is
            // still above 0.
            _presetDamageEnemies.Add(-1);
        }

        //予約によって、攻撃対象が死んでいたならば
        if (this._currentEnemies[targetIndex]._hp_tobe.Value <= 0) {
            //ターゲット指定を外す
            _targetIndex = -1;
        }


        //当たり判定位置を返す
        if (!spread) {
            //単体の位置を返す
            reaction_pos = _currentEnemies[targetIndex]._3dpos;
        } else {
            //0番目の敵の位置を返す
            Vector3 pos = _currentEnemies[0]._3dpos;
            // A spread attack reports x 0 with the first enemy's y and z.
            pos.x = 0;
            reaction_pos = pos;
        }
        return result;
    }

    /// <summary>
    ///  全てのダメージを一定間隔で表示する
    /// </summary>
    public IEnumerator DisplayAllDamage(int sameThrowCount)
    {

        // Shows one queued entry per pass. The first sameThrowCount entries appear in the same
        // frame, and a 0.15-second wait follows each later one; with sameThrowCount 2 and 3
        // entries, two show at once and the third follows the wait. An empty queue returns at
        // once.
        while(_presetDamageEnemies.Count > 0) {
            this.DamageDisplay();
            sameThrowCount--;
            if(sameThrowCount <= 0) {
                yield return new WaitForSeconds(0.15f);
            }
        }
    }

    /// <summary>
    /// ダメージを表示する
    /// </summary>
    private void DamageDisplay()
    {
        if (this._presetDamageEnemies.Count <= 0) {
            return;
        }

        int index = this._presetDamageEnemies[0];

        // Entries are removed first-in first-out before dispatch, so a no-attack marker is
        // consumed without effect.
        this._presetDamageEnemies.RemoveAt(0);

        if( index == _NO_ATTACK_NUM ) {
            return;
        }

        // A non-negative entry is a slot index into the current wave.
        if (index >= 0) {

            //１体が選択されているとき
            this._currentEnemies[index].DamageDisplay();
        } else if (_currentEnemies.Length >= 0) {

            //全員が選択されているとき
            foreach (EnemyMonstor e in _currentEnemies) {
                if (e._data._hp > 0) {
                    e.DamageDisplay();
                }
            }
        }
    }

    /// <summary>
    /// ポーズ処理をセットする。
    /// </summary>
    public void SetPause(bool isPause)
    {
        // The first branch applies up to and including the last stage. Past the last stage only
        // the group-battle branch pauses an enemy.
        if (this._stageEnemyNum != null && this._currentEnemies != null && _part_battle._codedData.current_stage.Value <= _stageMax) {
            
            // Pauses each enemy of the current stage, with the count taken from _stageEnemyNum.
            for (int i = 0; i < this._stageEnemyNum[_part_battle._codedData.current_stage.Value - 1]; i++) {
                this._currentEnemies[i].SetPause(isPause);
            }
        } else if ( _currentEnemies != null && _currentEnemies.Length > 0 && _part_battle._saveData.state == Part_Battle.eState.GroupBattle ) {
            // Group battles have exactly one enemy, in slot 0.
            _currentEnemies[0].SetPause( isPause );
        }

        // The static EnemyActionBase pause is applied whichever branch ran.
        EnemyActionBase.SetPause(isPause);
        
    }

    /// <summary>
    /// ターゲットを決定する
    /// </summary>
    public void SetTarget(int targetIndex, bool sight_is_active)
    {
        // The sound plays on every call, even when the target does not change.
        Sound.Instance.playSe( eSe.b_se35 );
        //このコールバック関数はエネミーにセットされている前提条件がある

        //違うならば、対象を切り替える
        if ( _targetIndex != targetIndex) {
            // A new index moves the sight onto that enemy if its booked HP is positive, and hides
            // the sight on every other enemy.
            _targetIndex = targetIndex;

            //生きているならば、スコープを有効にする
            if (_targetIndex >= 0 && _currentEnemies[_targetIndex]._hp_tobe.Value > 0) {
                _currentEnemies[_targetIndex].SetSight(true);
            }

            //切り替えた魔法以外は、スコープを消す
            for (int i = 0; i < _currentEnemies.Length; i++) {
                if (i != _targetIndex) {
                    _currentEnemies[i].SetSight(false);
                }
            }

        } else {
            // Picking the current target again works as a toggle: an active sight clears the
            // target to -1 and hides every sight, otherwise the sight is shown again.
            if ( sight_is_active ) {
                _targetIndex = -1;
                for (int i = 0; i < _currentEnemies.Length; i++) {
                    _currentEnemies[i].SetSight(false);
                }
            } else {
                if ( _targetIndex >= 0 && _currentEnemies[_targetIndex]._hp_tobe.Value > 0 ) {
                    _currentEnemies[_targetIndex].SetSight( true );
                }
                for (int i = 0; i < _currentEnemies.Length; i++) {
                    if ( i != _targetIndex ) {
                        _currentEnemies[i].SetSight( false );
                    }
                }

            }

        }
    }

    /// <summary>
    /// 自動でターゲットを選択する
    /// </summary>
    private int TargetSelectAI(CommonDefine.Element unitElm)
    {
        int ret = -1;
        // Starts below any real score, so the first living enemy always wins. Strict > keeps the
        // lower index on ties, and -1 is returned when no enemy has positive booked HP.
        float MaxScore = -1;

        for (int i = 0; i < _currentEnemies.Length; i++) {
            // Every enemy's sight is hidden while scanning, living or not.
            _currentEnemies[i].SetSight(false);

            if (_currentEnemies[i]._hp_tobe.Value > 0) {

                float tmpScr = BattleUnitAttackData.GetCompatibility(unitElm, _currentEnemies[i]._data._element);

                if (tmpScr > MaxScore) {
                    ret = i;
                    MaxScore = tmpScr;
                }

            }
        }

        return ret;
    }

    /// <summary>
    /// 指定した要素が、最後に倒すものだったら、trueを返す
    /// </summary>
    public bool IsLastInStage(int index)
    {
        // True only if exactly one enemy has positive booked HP and it is at index; booked HP {0,
        // 30, 0} with index 1 gives true, {10, 30, 0} gives false.
        int lastnum = 0;
        int lastindex = -1;

        for (int i = 0; i < _currentEnemies.Length; i++) {
            if (_currentEnemies[i]._hp_tobe.Value > 0) {
                lastnum++;
                lastindex = i;
            }
        }

        if (lastnum == 1 && lastindex == index) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 現在の敵の状態を保存する
    /// </summary>
    public void Save()
    {

        // Replaces any earlier list. Enemies are saved in slot order, which ReadyEnemy matches by
        // loadNum; with no enemies the list stays empty.
        _part_battle._saveData.enemy_state = new List<EnemySaveData>();

        if (_currentEnemies != null) {
            for (int i = 0; i < _currentEnemies.Length; ++i) {
                _part_battle._saveData.enemy_state.Add(_currentEnemies[i].getSaveData());
            }
        }
    }

    /// <summary>
    ///  現在ミンストルたちに対して、ダメージリストがないかを調べる
    /// </summary>
    /// <returns>true:予約済みダメージあり false:予約済みダメージなし</returns>
    public bool isDamaging()
    {
        if (this._currentEnemies == null) {
            return false;
        }

        // True if any current enemy still reports damage in progress.
        return Array.Exists<EnemyMonstor>( this._currentEnemies, a=> a._isDamaging );
    }

    #region 特殊効果

    /// <summary>
    /// グレースケールを付加する
    /// </summary>
    public void SetGrayscale()
    {
        if (_currentEnemies != null) {
            // Only enemies with positive booked HP are grayed, so enemies booked to die keep their
            // look.
            foreach (EnemyMonstor em in _currentEnemies) {
                if (em._hp_tobe.Value > 0) {
                    em.SetGrayscale();
                }
            }
        }

        //[Side_Effect(教会でイクリプスストーム) UIPanelを再描画させる]
        if(_ui_panel != null ) {
            _ui_panel.enabled = false;
            _ui_panel.enabled = true;
        }
    }

    /// <summary>
    /// グレースケールを解除する
    /// </summary>
    public void RevirtGrayscale() {
        if (_currentEnemies != null) {
            // Reverts only enemies with positive booked HP, matching the set that SetGrayscale
            // changes.
            foreach (EnemyMonstor em in _currentEnemies) {
                if (em._hp_tobe.Value > 0) {
                    em.RevirtGrayscale();
                }
            }
        }

        //[Side_Effect(教会でイクリプスストーム) UIPanelを再描画させる]
        if(_ui_panel != null ) {
            _ui_panel.enabled = false;
            _ui_panel.enabled = true;
        }
    }
    #endregion

    #region グループバトル
    public IEnumerator GroupBattleStart() {
        // A group battle always has one enemy, in slot 0.
        _currentEnemies = new EnemyMonstor[1];
        Param_m_unit mUnit = MasterData.getUnitData( _group_battle_enemy.m_unit_id );
        int size = mUnit.size;
        
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(ENEMY_PREFABS_[size]));
        _currentEnemies[0] = obj.GetComponentInChildren<EnemyMonstor>();
        obj.transform.parent = this.gameObject.transform; //ゲームオブジェクトの親を登録

        // The group-battle enemy id goes where a quest enemy id would, with slot 0, incentive 0
        // and no saved state.
        yield return StartCoroutine(_currentEnemies[0].Initialize(this, _group_battle_enemy.id, 0, 0 ,null));

        //ここでスケールも1.0.1に戻しておく
        obj.transform.localScale = Vector3.one;

        Sound.Instance.playSe( eSe.b_se25 );
        StartCoroutine( _currentEnemies[0].MonstorAppear() );

        Setup2dPosition();

        // The 3D position and first poison check wait, one frame per pass, until the enemy reports
        // it is initialized.
        while( !_currentEnemies[0].isInitilize_ ) {
            yield return 0;
        }

        //ここで初期化完了している場合のみ３Ｄ座標を設定する
        Setup3dPosition( 0 );

        //初回のみ毒があったら、ここでダメージ予約を行う
        _currentEnemies[0].firstPoisonCheck();

        //ターン消費コルーチンを走らせる
        StartCoroutine( _currentEnemies[0].Turn_GroupBattle() );

        //ＨＰ更新管理コルーチンを走らせる
        StartCoroutine( GroupBattleUpdate() );

    }

    /// <summary>
    /// 通信待機
    /// </summary>
    private IEnumerator GroupBattleUpdate() {
        GroupBattleDataManager data_mgr = GroupBattleDataManager.instance;

        // Runs every frame with no exit condition, for as long as the coroutine is left running on
        // this component.
        while( true ) {

            // When this client is master or offline, the local enemy's actual HP is published in
            // this side's traffic data, and poison comes from the first friend side that reports
            // positive poison damage.
            if( PhotonNetwork.isMasterClient || !PhotonNetwork.connected ) {
                //自分がマスタークライアントの場合

                //自分の情報の中心
                data_mgr._this_side._traffic.enemy.curr_hp = _currentEnemies[0]._data._hp;

                //毒のみ味方の情報から得る
                var poison_set = data_mgr._friend_sides.Find( set => set._traffic.enemy.poison_damage > 0 );
                if( poison_set != null ) {
                    _currentEnemies[0].setPoison( poison_set._traffic.enemy.poison_damage );
                }
            } else {
                //自分がマスタークライアントでない場合
                var master_client = data_mgr.getMasterDataSet();
                if( master_client != null ) {
                    //値が通信間で同期されているならば、突き合わせる
                    data_mgr._this_side._traffic.enemy = master_client._traffic.enemy.Clone_NoPoison();

                    _currentEnemies[0]._hp_tobe.Value   = data_mgr._this_side._traffic.enemy.curr_hp;
                    _currentEnemies[0]._data._hp        = data_mgr._this_side._traffic.enemy.curr_hp;

                    //毒は今回のマスタークライアントが持っている情報をつかう
                    _currentEnemies[0].setPoison(  master_client._traffic.enemy.poison_damage );
                }
            }

            yield return 0;
        }    
    }

    /// <summary>
    /// 味方協力による攻撃
    /// </summary>
    public void Damage_GroupBattleFriend(int damage, int element, Vector3 disp_pos) {
        // Relies on GroupBattleStart having filled slot 0.
        _currentEnemies[0].Damage_GroupBattleFriend(damage, element, disp_pos);
    }
    #endregion
}
