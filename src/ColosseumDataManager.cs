/*
 * Keeps the two traffic records of a colosseum match, one for this side and one for the opponent,
 * and checks them each frame to decide when the match ends. Awake registers the single static
 * instance and, when Photon is connected, spawns a networked transceiver bound to this side's
 * record. SetOppositeSide later links the opponent's transceiver to it. Update drops the
 * connection on bad link conditions, plays the opponent's cut-ins, records this side's defeat, and
 * starts the time-up or result coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 闘技場用データマネージャー
/// </summary>
public class ColosseumDataManager : MonoBehaviour {
	#region 変数
	public ColosseumTrafficTransciever _thisSide;
	public ColosseumTraffic _thisTraffic;
	public ColosseumTrafficTransciever _oppositeSide;
	public ColosseumTraffic _oppositeTraffic;
	public Stational _oppositeStational;
	bool _opposite_cutin = false;
	float _disconnectedTime;

	int _flyin_sum = 1;

	#endregion

	#region プロパティ
	public static ColosseumDataManager instance { get; private set; }
	public bool _isFinished { get; private set; }
	public bool _shutdown_by_opposite { get; private set; }
	public int getFlyingOrder{
		get{
			// Post-increment: the first read returns 1, the next returns 2, and so on.
			return _flyin_sum ++;
		}
	}
	/// <summary>
	/// Can be set from outside, but only UnconnectedReachUnit reads it.
	/// </summary>
	public ColosseumEnemy _oppositeControll{private get; set;}
	#endregion

	#region MonoBehaviourメソッド
	void Awake(){
		// A second manager destroys its own object and leaves the static instance as it is.
		if( instance != null ){ Destroy( this.gameObject ); return; }
		instance = this;
		// 変数生成
		_thisTraffic = new ColosseumTraffic();
		_oppositeTraffic = new ColosseumTraffic();
		_oppositeStational = new Stational();
		if(PhotonNetwork.connected){
			GameObject go = PhotonNetwork.Instantiate( "Prefabs/Battle/ColosseumTraffic", Vector3.zero, Quaternion.identity, 0);
			_thisSide = go.GetComponent<ColosseumTrafficTransciever>();
			_thisSide.traffic = _thisTraffic;
		}
		// Resets the shared link statistics so that values from an earlier match cannot trigger
		// the disconnect check in Update.
		ColosseumTrafficTransciever._time_rag_av = 0f;
		ColosseumTrafficTransciever._no_traffic_time = 0f;
	}

	void Update(){
		if(_isFinished){
			return;
		}
		if(PhotonNetwork.connected){
			// Disconnects when the room has one player or fewer, when the average lag is above 5
			// and below 10, or when no traffic has arrived for over 5; _shutdown_by_opposite
			// records that this happened.
			if(PhotonNetwork.room.playerCount <= 1 || (ColosseumTrafficTransciever._time_rag_av > 5f && ColosseumTrafficTransciever._time_rag_av < 10f) || ColosseumTrafficTransciever._no_traffic_time > 5f){
				_shutdown_by_opposite = true;
				PhotonNetwork.Disconnect();
			}
		}
		// カットイン
		if(_oppositeTraffic.skilled_m_units.Count > 0 && !_opposite_cutin){
			_opposite_cutin = true;
			foreach(int i in _oppositeTraffic.skilled_m_units){
				Part_Battle.instance._cutin.SetPlayOpposite(i);
			}
			StartCoroutine(Part_Battle.instance._cutin.PlayOpposite());
		}else if(_oppositeTraffic.skilled_m_units.Count <= 0 && _opposite_cutin){
			_opposite_cutin = false;
		}

		// 自分の敗北判定
		if(_thisTraffic.hp_real <= 0 &&_thisTraffic.state == 3 && _thisTraffic.lose_time == 0){
			_thisTraffic.state = 4;
			if(PhotonNetwork.connected){
				_thisTraffic.lose_time = _thisTraffic.time_stamp;
			}else{
				_thisTraffic.lose_time = Time.time;
			}
			_thisTraffic.lose_Hp = _thisTraffic.hp_real;
		}

		// 時間切れ
		if(_thisTraffic.time_display <= 0 || _oppositeTraffic.time_display <= 0){
			_thisTraffic.lose_Hp = _thisTraffic.hp_real;
			_isFinished = true;
			StartCoroutine(Part_Battle.instance.ColosseumTimeup());
		}
		// When the opponent reaches state 4 or more, this side moves to 5 and the match timer
		// stops before the results are shown.
		if(_oppositeTraffic.state >= 4){
			_thisTraffic.state = 5;
			// リザルトに行く
			_isFinished = true;
			Part_Battle.instance._colosseupTime._stop = true;
			StartCoroutine(Part_Battle.instance.ColosseumResult());
		}
	}

	void OnDestroy(){
		// Only the registered instance clears the static and destroys the networked objects; a
		// duplicate removed in Awake leaves them alone.
		if( instance != this ) return;
		instance = null;
		if(_thisSide != null) PhotonNetwork.Destroy(_thisSide.gameObject);
		if(_oppositeSide != null) PhotonNetwork.Destroy(_oppositeSide.gameObject);
	}
	#endregion

	#region クラス
	public class Stational{
		public string _userName;
		public Param.UserUnit[] _party;
		public Param.UCraneData _craneData;
	}
	#endregion

	#region メソッド
	public IEnumerator SetOppositeSide(ColosseumTrafficTransciever opposites){
		_oppositeSide = opposites;
		_oppositeSide.traffic = _oppositeTraffic;
		// Waits frame by frame until this side's transceiver exists, then links the opponent's
		// sender to it.
		while(_thisSide == null){
			yield return 0;
		}
		_oppositeSide.sendTrndciever = _thisSide;
	}

	public void UnconnectedReachUnit(Traffic_Unit tu){
		// Offline, units go straight to the opponent controller; nothing happens if it has not
		// been set.
		if(_oppositeControll == null){
			return;
		}
		_oppositeControll.UnconnectedDamage(tu);
	}
	#endregion
}
