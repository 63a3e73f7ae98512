/*
 * Groups units into chains and keeps their visual links. Units mark membership with _chainId and
 * _chainOrder, where negative means none. Initialize creates one UnitConnection per unit.
 * CollisionWithChainBall gives a unit the next order in a chain and links it to the current last
 * member. CheckIsToThrow collects members spreading outward from a removed unit.
 * CheckSingleGrouped undoes chains left with a single member. RemoveConnection frees the links.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitConnectionManager : MonoBehaviour {

    private List<BattleUnitBase> _unitList;
    
    List<UnitConnection> _connections = new List<UnitConnection>();
    /// <summary>
    /// Static, so the counter is shared by every manager instance.
    /// </summary>
    static int chainId = 0;

    /// <summary>
    /// Each read increments the counter first, so the first read returns 1.
    /// </summary>
    public int GetChainId { get { return ++chainId; } }
    /// <summary>
    /// chainId++ runs before the assignment, which overwrites it with the larger of the old chainId
    /// and value. For example, chainId 5 with value 3 stays 5, and value 8 gives 8.
    /// </summary>
    public int SetChainId { set { chainId = Mathf.Max(chainId++, value++); } }

    private GameObject _prefab;
    
	// Use this for initialization
	public void Initialize (List<BattleUnitBase> units) {
        _unitList = units;
        _prefab = Resources.Load<GameObject>("Item/joint"); 
        
        for (int i=0; i < _unitList.Count; i++) {
            GameObject obj = (GameObject)Instantiate(_prefab);
            Utility.setParent(obj, transform, true);
            UnitConnection conn = obj.AddComponent<UnitConnection>();
            _connections.Add(conn);
            conn.Initialize();
        }
	}

    // 鎖が繋がったとき
    public void CollisionWithChainBall(int unitIndex, int chainId)
    {
        // Searches by _index, not by list position.
        BattleUnitBase justAdded = null;
        foreach (var a in _unitList)
        {
            if (a._index == unitIndex)
            {
                justAdded = a;
                break;
            }
        }

        // Only a unit that is not yet in any chain can join, and a negative chainId adds nothing.
        if (chainId >= 0 && 
            justAdded._chainId < 0 && justAdded._chainOrder < 0)
        {
            // Finds the highest order in the chain. For example, members with orders 1 and 2 give
            // index 2, so the new unit gets 3 and links to the order-2 unit. The first member gets
            // order 1 and no link.
            var index = 0;
            var lastUnitIndex = -1;
            for (var i=0;i<_unitList.Count ;i++) {
                if ( _unitList[i]._chainId == chainId && 
                    index < _unitList[i]._chainOrder)
                {
                    index = _unitList[i]._chainOrder;
                    lastUnitIndex = i;
                }
            }
            justAdded._chainId    = chainId;
            justAdded._chainOrder = index + 1;

            if (index > 0) {
                Sound.Instance.playSe(eSe.b_se24, false, 1.0f);
                ConnectUnit(justAdded, _unitList[lastUnitIndex]);
            }
        }
    }

    public void ConnectUnit(BattleUnitBase b1, BattleUnitBase b2) {

        // Units in different chains are never linked.
        if (b1._chainId != b2._chainId) return;

        b1.SetConnection(b2._rigidbody2d, b2._transform, b2);
        GetConnection().SetConnection(b1, b2);
        // Set after SetConnection; RemoveConnection uses _connectedIdx to find which units to
        // unlink.
        b1._connectedIdx = b2._index;
    }

    public void CheckSingleGrouped(int chainId) {
        List<BattleUnitBase> chained = _unitList.FindAll((BattleUnitBase a)
                           => { return a._chainId == chainId && a._chainOrder > 0; });
        if (chained.Count == 1)
        {
            // 投げるのをやめて元にもどす
            foreach (BattleUnitBase bub in chained) {
                Debug.Log("find single cained, id = " + chainId);
                RemoveConnection(bub._index);
            }
        }
    }

    public void CheckIsToThrow(int unitIndex, List<BattleUnitBase> isToThrowList) {
        BattleUnitBase deletedUnit = null;

        foreach (var a in _unitList)
        {
            if (a._index == unitIndex)
            {
                deletedUnit = a;
                break;
            }
        }
        if (deletedUnit == null) return;

        int chainId    = deletedUnit._chainId;
        int chainOrder = deletedUnit._chainOrder;

        // check before and after
        if (chainId          > 0)
        {
            int count       = -1;
            int beforeCount =  0;

            // Each pass widens the window around chainOrder by one order and marks the members
            // inside it. Clearing their _chainId keeps them from being counted twice. The loop
            // stops when a pass finds none. For example, with order 3 removed and members 1, 2, 4,
            // 5, the first pass takes 2 and 4, and the next takes 1 and 5. A gap in the orders
            // ends the spread.
            while (count != 0)
            {
                count = 0;
                beforeCount++;
                foreach(BattleUnitBase bub in _unitList) {
                    if (bub._chainId == chainId       &&
                        bub._chainOrder != 0          &&
                        !bub._isToThrow               &&
                        bub._chainOrder <= chainOrder + beforeCount &&
                        bub._chainOrder >= chainOrder - beforeCount )
                    {
                        count ++;
                        bub._chainId = -1;
                        bub._isToThrow = true;

                        isToThrowList.Add(bub);
                    }
                }
            }
        }
    }

    // 指定されたユニットと同じ鎖のユニットのサイズを変更する
    public void ChangeMassChainedUnits(int unitIndex, float toMass = -1.0f) {
        // Here unitIndex is used as a list position, while other methods match it against _index.
        // The mass of every other member of the chain changes.
        int chainId = _unitList[unitIndex]._chainId;
        if (chainId > 0) {
            for (int i = 0; i < _unitList.Count; i++) {
                if (_unitList[i]._chainId == chainId && i != unitIndex) {
                    _unitList[i].ChangeMass(toMass);
                }
            }
        }
    }

    /// <summary>
    /// Reuses the first free connection; if none is free, the pool grows by one.
    /// </summary>
    private UnitConnection GetConnection() {
        foreach (var a in _connections)
        {
            if (a._targetIdx < 0) return a;
        }

        // unusable connection
        GameObject obj = (GameObject)Instantiate(_prefab);
        Utility.setParent(obj, transform, true);
        UnitConnection conn = obj.AddComponent<UnitConnection>();
        _connections.Add(conn);
        conn.Initialize();
        return conn;
    }

    public void RemoveConnection(int unitIdx) {

        foreach (UnitConnection conn in _connections) {
            if (conn._targetIdx == unitIdx || conn._childIdx == unitIdx) {
                conn.RemoveConnection();
            }
        }

        foreach (BattleUnitBase bub in _unitList) {
            if (bub._index == unitIdx) {
                bub.RemoveConnection();
                // Only the unit itself has its _connectedIdx reset. Units linked to it drop their
                // connection but keep their _connectedIdx.
                bub._connectedIdx = -1;
            } else if (bub._connectedIdx == unitIdx) {
                bub.RemoveConnection();
            }
        }
    }

    public void setRenerEnable(bool enable)
    {
        // Free connections ignore this, as setRenderEnable returns early for them.
        foreach (UnitConnection conn in _connections)
        {
            conn.setRenderEnable(enable);
        }
    }
}
