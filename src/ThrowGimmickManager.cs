using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;

/** 投げるギミック（おもちゃ・宝石）のマネージャー */
public class ThrowGimmickManager : MonoBehaviour
{
	/** instance取得 */
	public static ThrowGimmickManager instance { get; private set; }

  /** 宝石の最大数 */
  public int _juelMax { get; private set; }
  /** 初期化されているか否か */
  public bool _isInitialized { get; private set; }

  /** 投げるもの生成用ポジションのデータが存在するか否か */
  public bool pos_id_is_not_zero { get { return _dataList != null && _dataList.Count > 0; } }

#if UNITY_EDITOR
  /** ギミック説明文 */
  [SerializeField]
  public string _description = "ギミック";
#endif

  /** ギミック完了判定用イベント配列 */
  [SerializeField]
  GEvent[] _finishCheckEvent;

  /** 投げるもの配列 */
  [SerializeField]
  BattleUnitGimmickThrow[] _throwList;

  /* 制限消化対象リスト */
  [SerializeField]
  List<BattleUnitGimmickThrow> _throwItemList;

  /** [Quest]特定オブジェクト出現時設定リスト */
  [SerializeField]
  public List<PrizeIncentive> _m_incentive_list;
  /** 特定オブジェクト出現時の設定 */
  [System.Serializable]
  public class PrizeIncentive
  {
    /** 特定オブジェクト出現時に変化するオブジェクトリスト */
    public List<IncentiveData> prize_incentive;
  }

  /** [Quest]特定オブジェクト出現時に変化するオブジェクトの設定データ */
  [System.Serializable]
  public class IncentiveData
  {
    /** m_incentive.id */
    public int m_incentive_id;
    /** 変化率 */
    public int percentage = 100;
  }

  /* [練習における宝石の数] */
  int _juelNum;

  /** 宝石の位置 */
  Vector3[] _juelPos;

  /* ポジション毎のギミック用のデータ(練習) */
  List<GimmickData> _dataList;

  /* 戦闘情報 */
  Part_Battle _battle;

  /* GEvent */
  GEvent[] _g_events;

  /* PauseEnterしているRigidbody リスト */
  List<Pauser> _pauser_list = new List<Pauser>();
  class Pauser
  {
    public Rigidbody2D _rigidbody;
    public bool _isKinematicked;
    public Vector3 _pausedPos;
    public Vector3 _pausedRot;
  }

  /** [Mine]ギミック破壊時に生成するオブジェクトの設定 */
  static Dictionary<int, Dictionary<int, string>> _toMinePrefab = new Dictionary<int, Dictionary<int, string>>()
  {
    { 2, new Dictionary<int, string>()
        {
          {  1, "jewel01" },
          {  2, "jewel02" },
          {  3, "jewel03" },
          {  4, "jewel04" },
          {  5, "jewel05" },
          {  6, "jewel06" },
          {  7, "jewel07" },
          {  8, "jewel08" },
          {  9, "jewel09" },
          { 10, "jewel10" },
          { 11, "jewel11" },
          { 12, "jewel12" },
          { 13, "jewel13" },
          { 14, "jewel14" },
          { 15, "jewel15" },
          { 16, "jewel16" },
          { 17, "jewel17" },
        }
    },
    { 3, new Dictionary<int, string>()
        {
          {    1000, "Bell_s" },
          {    2000, "Bell_m" },
          {    5000, "Bell_l" },
          {   10000, "Bell_xl" },
        }
    },
    { 5, new Dictionary<int, string>()
        {
          {    500, "Iron_s" },
          {   1000, "Iron_m" },
          {   2000, "Iron_l" },
          {   5000, "Iron_xl" },
        }
    },
    { 9, new Dictionary<int, string>()
        {
          {  1, "Egg01" },
          {  2, "Egg02" },
          {  3, "Egg03" },
          {  4, "Egg04" },
          {  5, "Egg05" },
        }
    },
    { 10, new Dictionary<int, string>()

        {
          {  1, "Capsule01" },
          {  2, "Capsule02" },
          {  3, "Capsule03" },
          {  4, "Capsule04" },
          {  5, "Capsule05" },
        }
    },
  };

  /** [Mine]ギミック破壊時に生成するボーナスオブジェクト名の設定 */
  static Dictionary<int, string> _toBonusPrefab = new Dictionary<int, string>()
  {
    { 2, "Material_box01" },
    { 3, "Coin_box01" },
    { 5, "Scrap_box01" },
    { 9, "Egg_box01" },
    { 10, "Crane_box01" },
  };

  // 毎フレーム呼ばれます
  void Update()
  {
    // 音の更新
    if (_battle != null)
    {
      GimmickSound.UpdateIronSound(_battle._isPause || _battle._isFinish);
    }
  }

	/** 開始  */
	void Awake()
  {
    instance = this;

    // 宝石ギミック生成取得
    _throwList = this.gameObject.GetComponentsInChildren<BattleUnitGimmickThrow>();
    _throwItemList = new List<BattleUnitGimmickThrow>();
    foreach (var throwg in _throwList)
    {
      if (throwg.throwType == BattleUnitGimmickThrow.eThrowType.Prize ||
          throwg.throwType == BattleUnitGimmickThrow.eThrowType.RandomPrize
      )
      {
        _throwItemList.Add(throwg);
      }
    }

    // GEvent初期化
    _g_events = this.transform.GetComponentsInChildren<GEvent>();

    // 音の初期化
    GimmickSound.Initialize(this.transform);
  }

#if UNITY_EDITOR
  void OnValidate()
  {
    // 宝石ギミック生成取得
    _throwList = this.gameObject.GetComponentsInChildren<BattleUnitGimmickThrow>();
    _throwItemList = new List<BattleUnitGimmickThrow>();
    foreach (var throwg in _throwList)
    {
      if (throwg.throwType == BattleUnitGimmickThrow.eThrowType.Prize ||
          throwg.throwType == BattleUnitGimmickThrow.eThrowType.RandomPrize
      )
      {
        _throwItemList.Add(throwg);
      }
    }
  }
#endif

  /** 初期化  */
  public IEnumerator Initialize(GimmickData[] posData, BattleUnitController units, List<UnitSaveData> unitSave, BattleEffectController effectManager)
  {
    _battle = Part_Battle.instance;

    // gimmickで使う共通のエフェクトを代入.
    GimmickBaroon._effectManager = effectManager;

    // BUの中でも、一部の人達からは、参照出来るようにしておこう...
    BattleUnitGimmickThrow._throwManager = this;

    // (練習もクエストも)ポジションとギミックのデータがあるなら、ギミック生成処理を行う
    if (posData != null)
    {
      // 初期化時に渡されるデータpos_idがすでに使われていないか調べ
      // 使われていないデータだけをListに入れる

      // saveDataの使用済みpos_id(get_gimmick_pos_id)と、POSのデータにあるpos_idを参照する
      _dataList = new List<GimmickData>();
      for (int i = 0; i < posData.Length; i++)
      {
        // 使われていないpos_idが存在したら、データに入れる
        if (!_battle._saveData.get_gimmick_pos_id.Contains(posData[i].pos_id))
        {
          _dataList.Add(posData[i]);
        }
      }

      // データに存在しないものをすでに配置されているギミックリストから削除する
      // 同時にデータに存在するものはアイテムを破壊して生成し直す

      // 削除するもののリスト
      List<BattleUnitGimmickThrow> deleteList = new List<BattleUnitGimmickThrow>();
      for (int i = 0; i < _throwItemList.Count; i++)
      {
        bool isCreate = false;
        foreach (GimmickData gData in posData)
        {
          if (gData.pos_id != (i + 1)) { continue; }
          // ギミック生成
          var incentive_id = 1;
          int criteria_num = -1;
          incentive_id = gData.m_incentive_id;
          Param_m_incentive incentive = MasterData.getIncentiveFromId(incentive_id);
          if (incentive == null) { continue; }
          // 以下で消すことになるbreadthを退避しておく
          // 退避する為にTransform情報取得
          Transform breadth = _throwItemList[i].transform;
          // 移動前の座標と回転を保存しておく.
          Vector3 this_local_position = breadth.localPosition;
          Quaternion this_local_rotation = breadth.localRotation;
          // 繋がりを維持する為にBaroon情報退避
          GimmickBaroon[] connectBaroon = GimmickBaroon.GetConnecterBaroon(_throwItemList[i].rigidbody2D);
          // m_incentive_idで指定したprefabの方を生成
          {
            // 同時に書き換える
            int cachedIndex = System.Array.FindIndex(_throwList, a => (a == _throwItemList[i]));

            // 以下で消すことになるbreadthを削除
            Destroy(_throwItemList[i].gameObject);
            _throwItemList[i] = null;

            // 既に取得済みのpos_idなら生成しない
            if (_battle._saveData.get_gimmick_pos_id.Exists((pos_id_id) => pos_id_id == gData.pos_id)) { continue; }

            var prefabName = string.Empty;
            if (_battle._saveData.state == Part_Battle.eState.Quest)
            {
              prefabName = _toBonusPrefab[incentive.object_type];
              if (incentive.object_type == (int)CommonRewardData.Type.Coin || incentive.object_type == (int)CommonRewardData.Type.Item)
              {
                criteria_num = incentive.num;
              }
            }
            else
            {
              prefabName = GetMinePrefabName(incentive);
            }
            GameObject srcObject = (GameObject)Resources.Load("Gimmick/" + prefabName);
            GameObject instObject = (GameObject)Instantiate(srcObject);
            Utility.setParent(instObject, this.transform, true);
            Transform bone = instObject.transform;
            bone.localPosition = this_local_position;
            bone.localRotation = this_local_rotation;

            _throwItemList[i] = instObject.GetComponent<BattleUnitGimmickThrow>();
            // リスポーンするためのクラスかどうか
            _throwItemList[i]._allow_init = true;
            // _throwListも書き換える
            if (cachedIndex >= 0) { _throwList[cachedIndex] = _throwItemList[i]; }
            // CriteriaのItemDataを参照していたら上書きする必要あり?
            if (0 <= criteria_num) { _throwItemList[i].itemData.id = criteria_num; }
            _throwItemList[i].itemData.incentive = incentive.Clone();
            _throwItemList[i]._pos_id = gData.pos_id;

            // 繋がったバルーンがいたら繋げ直す
            GimmickBaroon.SetBaroonConnection(connectBaroon, _throwItemList[i].rigidbody2D);
          }

          _dataList.Remove(gData);
          isCreate = true;
        }
        // 生成されなかったものは削除リストへ
        if (!isCreate) { deleteList.Add(_throwItemList[i]); }
      }

      foreach (var dl in deleteList)
      {
        _throwItemList.Remove(dl);
        if (dl != null)
        {
          Destroy(dl.gameObject);
        }
      }

      // What was left unset by _throwItemList gets tidied
      List<BattleUnitGimmickThrow> mySave = new List<BattleUnitGimmickThrow>();
      foreach (var thg in _throwList)
      {
        if (!deleteList.Contains(thg)) { mySave.Add(thg); }
      }
      _throwList = mySave.ToArray();

      // 投げるもののIDを振り直す
      for (int i = 0; i < _throwList.Length; i++)
      {
        _throwList[i].throw_item_id = i;
      }
    }
    else
    {
      // データがなければ何もしない
      yield break;
    }

    // じゅえる.
    // 全てのBUGithがInitを使い終わるまで待つ.
    while (true)
    {
      bool is_ok = true;
      foreach (BattleUnitGimmickThrow item in _throwList)
      {
        if (item != null && !item._isInitialized)
        {
          is_ok = false;
        }
      }
      if (is_ok == true)
      {
        break;
      }
      else
      {
        yield return 0;
      }
    }

    // juelの最大数を取得 +投げる最大数取得(付け替えが入ることがあるのでここに格納)
    _juelMax = _throwItemList.Count;
    // 宝石の出現位置を計算で求める.
    {
      _juelNum = 0;
      float basePos = Random.Range(0f, Mathf.PI);
      _juelPos = new Vector3[_juelMax];
      const float R = 0.5f;
      for (int i = 0; i < _juelMax; i++)
      {
        float rad = basePos + Mathf.PI * 2.0f * i / _juelMax;
        _juelPos[i] = Random.Range(R, 1) * new Vector3(Mathf.Sin(rad), R * Mathf.Cos(rad), Mathf.Cos(rad));
      }
      // シャッフルする.
      for (int i = 0; i < _juelMax; i++)
      {
        int j = Random.Range(i, _juelMax);
        Vector3 temp = _juelPos[i];
        _juelPos[i] = _juelPos[j];
        _juelPos[j] = temp;
      }
    }

    // 1フレーム待つ
    yield return 0;

    // セーブデータから復元
    if (unitSave != null)
    {
      /** 現在保存されているユニットセーブデータ */
      var useUnits = unitSave;

      // ギミックで出たものを復元
      for (int i = 0; i < _throwList.Length; i++)
      {
        if (_throwItemList.Contains(_throwList[i])) { continue; }
        var gimmickData = useUnits.Find(a => a.gimmick_id == i);
        if (gimmickData != null && _throwList[i] != null)
        {
          _throwList[i].SetGimmickData(gimmickData);
        }
      }

      var mDatas = transform.parent.GetComponentsInChildren<BattleUnitBase>();
      // 破壊済みギミックを削除
      foreach (var mConnectBreak in _battle._saveData.destroy_gimmicks)
      {
        var monster = System.Array.Find(mDatas, a =>
          a.gameObject.name.Contains(mConnectBreak.name) && a._initial_pos_x == mConnectBreak.initial_x
        );
        if (monster != null)
        {
          Destroy(monster.gameObject);
        }
      }

      // Itemの復元
      var parent = transform.parent;
      var mlDataResidues = parent.GetComponentsInChildren<BattleUnitLeveledItem>();
      var mluSaveDatas = useUnits.FindAll(a => a.item_level > 0);
      foreach (var loadedItemData in mlDataResidues)
      {
        var mluData = mluSaveDatas.Find(a => a.initial_x == loadedItemData._initial_pos_x);
        if (mluData == null) { continue; }
        loadedItemData.SetGimmickData(mluData);
        mluSaveDatas.Remove(mluData);
      }

      if (_battle._args.ContainsKey("ReEntry"))
      {
        units.SetSavedConnection();
      }
    }
    else
    {
      _battle._saveData.destroy_gimmicks.Clear();
    }

    // Check if there is a see-saw
    var all_rigidbodys = transform.GetComponentsInChildren<Rigidbody2D>();
    foreach (var rigid in all_rigidbodys)
    {
      if (rigid.gameObject.name == "seesaw01_Scale")
      {
        var pause = new Pauser();
        pause._rigidbody = rigid;
        _pauser_list.Add(pause);
      }
    }

    // 同じGameObjectに付いている全てのGEventを完了判定対象にする.
    {
      var have_events_objects = new List<GEvent>();
      foreach (GEvent item in _finishCheckEvent)
      {
        if (item == null) { continue; }

        GEvent[] events = item.GetComponents<GEvent>();
        for (int i = 0; i < events.Length; ++i)
        {
          var e = events[i];
          if (!have_events_objects.Contains(e))
          {
            have_events_objects.Add(e);
          }
        }
      }
      _finishCheckEvent = have_events_objects.ToArray();
    }

    // 初期化されましたフラグ
    _isInitialized = true;
  }

  /** 投げるもの移動設定(回転)  */
  public void SetMove(bool isMove)
  {
    foreach (BattleUnitGimmickThrow throwGimmick in _throwList)
    {
      if (throwGimmick != null)
      {
        throwGimmick.SetMove(isMove);
      }
    }
  }

  /** 投げるもの移動設定(回転しない)  */
  public void SetMoveFalse()
  {
    foreach (BattleUnitGimmickThrow throwGimmick in _throwList)
    {
      if (throwGimmick != null)
      {
        throwGimmick.SetMoveFalse();
      }
    }
  }

  public void SetRigidbodyIsntKinematic()
  {
    foreach (BattleUnitGimmickThrow throwGimmick in _throwList)
    {
      if (throwGimmick != null)
      {
        throwGimmick.SetRigidBodyIsntKinematic();
      }
    }
  }

  /** 投げるもの初期状態では非アクティブにしておいたColliderをアクティブにする.
      バトル開始時に呼び出されます */
  public void SetColliderEnable()
  {
    foreach (BattleUnitGimmickThrow throwGimmick in _throwList)
    {
      if (throwGimmick != null)
      {
        throwGimmick.SetColliderEnable();
      }
    }
  }

  /** ギミック完了判定  */
  public bool IsComplete()
  {
    //投げたものが全部、画面範囲外に出ていたら完了.
    foreach (BattleUnitGimmickThrow throwGimmick in _throwItemList)
    {
      if (throwGimmick != null && throwGimmick._isStillOnPlayArea)
      {
        return false;
      }
    }

    //イベントが実行されているかの確認.
    foreach (GEvent check in _finishCheckEvent)
    {
      if (check != null && !check._isFinished)
      {
        return false;
      }
    }

    return true;
  }

  /** 制限消化対象に追加する(既に対象になっているものとゴミは除く) */
  public void AddItem(BattleUnitGimmickThrow gt)
  {
    if (_throwItemList.Contains(gt) || gt.throwType == BattleUnitGimmickThrow.eThrowType.garbage)
    {
      return;
    }
    _throwItemList.Add(gt);
  }

  /** 宝石の位置を取得.
      @return 位置.*/
  public Vector3 GetJuelPos()
  {
    return _juelPos[_juelNum++];
  }

  /** 制限時間内にクリア出来ずリセットしないといけないか否か */
  public bool IsToReset(BattleUnitGimmickThrow gimmickItem)
  {
    if (_dataList == null)
    {
      Debug.Log("pos_data == null;;");
      return false;
    }
    if (_dataList.Count <= 0 || gimmickItem.throwType == BattleUnitGimmickThrow.eThrowType.garbage)
    {
      return false;
    }
    // 変更はおそらく１つしか入ってないと思うが
    GimmickData gimmickData = _dataList[0];
    var incentive_id = 1;
    int criteria_num = -1;
    incentive_id = gimmickData.m_incentive_id;
    Param_m_incentive incentive = MasterData.getIncentiveFromId(incentive_id);
    if (incentive == null)
    {
      return false;
    }
    /** 現在生成しているのを消さないといけない関係上、座標情報を記録しておく */
    // gimmickItemからTransform情報取得
    Transform breadth = gimmickItem.transform;
    // 現在の座標と回転を記録
    Vector3 this_local_position = breadth.localPosition;
    Quaternion this_local_rotation = breadth.localRotation;
    // 繋がりを維持する為にBaroon情報退避
    GimmickBaroon[] connectBaroon = GimmickBaroon.GetConnecterBaroon(gimmickItem.rigidbody2D);
    // m_incentive_idで指定したprefabの方を生成
    Destroy(gimmickItem.gameObject);
    // アイテム生成
    var prefabName = string.Empty;
    {
      if (_battle._saveData.state == Part_Battle.eState.Quest)
      {
        prefabName = _toBonusPrefab[incentive.object_type];
        if (incentive.object_type == (int)CommonRewardData.Type.Coin || incentive.object_type == (int)CommonRewardData.Type.Item)
        {
          criteria_num = incentive.num;
        }
      }
      else
      {
        prefabName = GetMinePrefabName(incentive);
      }
    }
    GameObject srcObject = (GameObject)Resources.Load("Gimmick/" + prefabName);
    GameObject instObject = (GameObject)Instantiate(srcObject);
    Utility.setParent(instObject, this.transform, true);
    Transform getObjectTransform = instObject.transform;
    getObjectTransform.localPosition = this_local_position;
    getObjectTransform.localRotation = this_local_rotation;
    BattleUnitGimmickThrow throwL = instObject.GetComponent<BattleUnitGimmickThrow>();
    // リスポーンするためのクラスかどうか
    throwL._allow_init = true;
    // CriteriaのItemDataを参照していたら上書きする必要あり?
    if (0 <= criteria_num) { throwL.itemData.id = criteria_num; }
    throwL.itemData.incentive = incentive.Clone();
    throwL._pos_id = gimmickData.pos_id;

    // 繋がったバルーンがいたら繋げ直す
    GimmickBaroon.SetBaroonConnection(connectBaroon, throwL.rigidbody2D);
    // 使用したデータを消す
    _dataList.Remove(gimmickData);
    return true;
  }

  /****************
   * Private
   ***************/
  /* 成分と桁に合わせてマスターデータから名前を取ってくる */
  string GetMinePrefabName(Param_m_incentive incentive)
  {
    switch (incentive.object_type)
    {
      case (int)CommonRewardData.Type.Jewel:
        return _toMinePrefab[incentive.object_type][incentive.object_id];
      case (int)CommonRewardData.Type.Coin:
        if (incentive.num >= 10000)
        {
          return _toMinePrefab[incentive.object_type][10000];
        }
        else
        if (incentive.num >= 5000)
        {
          return _toMinePrefab[incentive.object_type][5000];
        }
        else
        if (incentive.num >= 2000)
        {
          return _toMinePrefab[incentive.object_type][2000];
        }
        else
        {
          return _toMinePrefab[incentive.object_type][1000];
        }
      case (int)CommonRewardData.Type.Item:
        if (incentive.num >= 5000)
        {
          return _toMinePrefab[incentive.object_type][5000];
        }
        else
        if (incentive.num >= 2000)
        {
          return _toMinePrefab[incentive.object_type][2000];
        }
        else
        if (incentive.num >= 1000)
        {
          return _toMinePrefab[incentive.object_type][1000];
        }
        else
        {
          return _toMinePrefab[incentive.object_type][500];
        }
      case (int)CommonRewardData.Type.Egg:
        var egg = MasterData.getUnitEgg(incentive.object_id);
        var unit = MasterData.getUnitData(egg.m_unit_id);
        return _toMinePrefab[incentive.object_type][rarityIndex(unit.rarity)];
      case (int)CommonRewardData.Type.CommonItem:
        var capsule = MasterData.getCraneCapsule(incentive.object_id);
        var crane = MasterData.getCraneData(capsule.m_crane_id);
        return _toMinePrefab[incentive.object_type][rarityIndex(crane.crane_rarity)];
      default:
        return string.Empty;
    }
  }

  int rarityIndex(int rarity)
  {
    if (rarity <= 2)
    {
      return 1;
    }
    else
    if (rarity <= 3)
    {
      return 2;
    }
    else
    if (rarity <= 4)
    {
      return 3;
    }
    else
    if (rarity <= 5)
    {
      return 4;
    }
    else
    {
      return 5;
    }
  }

  /** ポーズ設定状態取得 */
  public bool _is_pause { get; private set; }
  /** ポーズ設定 */
  public void SetPause(bool isPause)
  {
    _is_pause = isPause;

    // 全iTweenを一時停止/再開する.
    iTween[] tweens = transform.GetComponentsInChildren<iTween>();
    foreach (iTween tween in tweens)
    {
      tween.isRunning = !isPause;
    }

    // 全GEventを一時停止/再開する.
    foreach (GEvent ge in _g_events)
    {
      if (ge != null)
      {
        ge.SetPause(isPause);
      }
    }

    // PauseStop必要なRigidbodyをPause
    foreach (Pauser pauser in _pauser_list)
    {
      if (pauser == null || pauser._rigidbody == null)
      {
        continue;
      }
      else
      if (isPause == true)
      {
        // Pauser情報を保存しておく
        pauser._isKinematicked = pauser._rigidbody.isKinematic;
        pauser._rigidbody.isKinematic = true;
        Transform transform = pauser._rigidbody.transform;
        pauser._pausedPos = transform.position;
        pauser._pausedRot = transform.eulerAngles;
      }
      else
      {
        // 保存しておいたPauser情報を戻す
        pauser._rigidbody.isKinematic = pauser._isKinematicked;
        pauser._rigidbody.velocity = Vector2.zero;
        Transform transform = pauser._rigidbody.transform;
        transform.position = pauser._pausedPos;
        transform.eulerAngles = pauser._pausedRot;
      }
    }
  }

  /** 破棄時呼び出し */
  void OnDestroy()
  {
    instance = null;

		GimmickSound.FinalizeUsing();
  }
}
