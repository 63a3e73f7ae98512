/*
 * Keeps the shared state of a three-player group battle: one data set for the local player and two
 * for partners, each pairing a traffic record with the networked transceiver that carries it.
 * Awake creates the local traffic and, when Photon is connected, instantiates its transceiver.
 * initialize then binds partner auids and static party data, and setFriendSide attaches each
 * partner's transceiver as it arrives. Each frame Update checks lag, adopts relayed traffics,
 * hands over master duty, replaces departed partners with AI components, prunes attack orders
 * every partner has reached, plays partner skill cut-ins and ends the battle from the master's
 * traffic.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GroupBattleDataManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; later copies destroy themselves, and OnDestroy clears it only when
	/// the singleton itself goes away.
	/// </summary>
	public static GroupBattleDataManager instance { get; private set; }

	/// <summary>
	/// Per-partner data fixed at battle start by initialize, looked up by auid for AI setup and
	/// cut-in user names.
	/// </summary>
	public class Stational {
		public int _auid;
		public int _rank_now;
		public string _userName;
		public Param.UserUnit[] _party;
		public Param.UCraneData _craneData;
	}

	/// <summary>
	/// Runtime pairing for one side: the traffic record, its transceiver (null until attached, and
	/// null for a partner handled locally), a cut-in flag that keeps a skill cut-in from restarting
	/// every frame, and whether the side was marked as departed.
	/// </summary>
	public class GroupBattleDataSet {
		public GroupBattleTraffic _traffic;
		public GroupBattleTrafficTransciever _transciever = null;
		public bool _is_on_cutin = false;
		public bool _is_dummy = false;
		public int _auid;

	}

	public GroupBattleDataSet _this_side;
	public List<GroupBattleDataSet> _friend_sides;
	public List<Stational> _friend_stationals = new List<Stational>();
	public bool _isFinished { get; private set; }

	// [master]
	private float _time_as_host = 0.0f;

	private int _flying_order = 1;

	/// <summary>
	/// Each read returns the current order and then advances it, so successive attacks from this
	/// side get distinct numbers.
	/// </summary>
	public int getFlyingOrder {
		get { return _flying_order++; }
	}

	public int battle_rank = 3;

	/// <summary>
	/// Set only when the room drops to one player and this side disconnects itself.
	/// </summary>
	public bool shutdown_by_others { get; private set; }

	void Awake () {
		if (instance != null) {
			Destroy( gameObject );
			return;
		}
		instance = this;

		_this_side = new GroupBattleDataSet();
		//(1)自分自身のトラフィックとトランシーバーを作り初期化
		_this_side._traffic = new GroupBattleTraffic();
		_this_side._traffic.auid = int.Parse( WWWManager.auid );

		if( PhotonNetwork.connected ) {
			GameObject photongObj = PhotonNetwork.Instantiate( "Prefabs/Battle/GroupBattleTraffic", Vector3.zero, Quaternion.identity, 0 );
			_this_side._transciever = photongObj.GetComponent<GroupBattleTrafficTransciever>();
			_this_side._transciever.traffic = _this_side._traffic;

			// Offsets the starting order by Photon player ID, e.g. player ID 3 starts at 30000,
			// then 30001, and so on.
			_flying_order = PhotonNetwork.player.ID * 10000;
		}

		// Clears the static lag counters before this battle starts measuring.
		ColosseumTrafficTransciever._time_rag_av = 0;
		ColosseumTrafficTransciever._no_traffic_time = 0;


		//(2)相手側の分は準備だけしておく
		_friend_sides = new List<GroupBattleDataSet>();
		// Exactly two partner slots; initialize writes their auids into indices 0 and 1, so it
		// depends on this count.
		for( int i = 0; i < 2; i ++ ) {
			_friend_sides.Add( new GroupBattleDataSet() );
		}
	}

	void Update () {
		if( _isFinished ) return;

		// Host time accumulates only offline or as master; the AI takeover below waits until it
		// passes one second.
		if( !PhotonNetwork.connected || PhotonNetwork.isMasterClient )
			_time_as_host += Time.deltaTime;

		//マッチングソケットのラグチェック
		if( PhotonNetwork.connected ) {
			if( !PhotonNetwork.isMasterClient ) {
				//クライアント
				//マスターのラグチェック
				GroupBattleDataSet master_set = getMasterDataSet();
				// A client disconnects itself when the master's transceiver reports too long a
				// lag.
				if ( master_set != null && master_set._transciever.havingTooLongRag() ) {
					Debug.LogWarning( "photon disconnect by rag := " + master_set._transciever._time_rag_av + "," + master_set._transciever._no_traffic_time );
					PhotonNetwork.Disconnect();
				}
			} else {
				//マスター
				//クライアントのラグチェック
				//マスター自身のトラフィックは@isFinishedで遷移するのでチェック必要なし
				if( _friend_sides.Exists( a=>a._transciever != null ) ) {
					// The master disconnects only when every attached partner transceiver reports
					// too long a lag.
					bool havingRag = _friend_sides.Exists( a=>a._transciever != null && !a._transciever.havingTooLongRag() );
					if( !havingRag ) {
						PhotonNetwork.Disconnect();
					}
				}
			}

			//ここから全体を対象とした処理
			GroupBattleDataSet get = _friend_sides.Find( a=>a._transciever != null && a._transciever._other_traffics_rcv.Count > 0 );
			// Takes the first attached partner that has relayed traffics and, for each one, adopts
			// it into the unattached slot with the same auid and tells the friend unit manager; a
			// relayed traffic with no such slot makes this side disconnect.
			if( _friend_unit_manager != null && get != null ) {
				foreach( GroupBattleTraffic add_traffic in get._transciever._other_traffics_rcv ) {
					//自身に存在しない場合はトラフィックとして追加して
					GroupBattleDataSet hasKeyNotInTransciever = _friend_sides.Find( a=>a._transciever == null && a._auid == add_traffic.auid );
					if( hasKeyNotInTransciever != null ) {
						hasKeyNotInTransciever._traffic = add_traffic;
						_friend_unit_manager.changeTraffic( add_traffic );
					} else {
						PhotonNetwork.Disconnect();
					}
				}
			}
		}


		//マッチングソケット管理
		//マスタークライアント移行処理
		if( PhotonNetwork.connected ) {
			// With two players left, a non-master client claims master status for itself.
			if( PhotonNetwork.room.playerCount == 2 ) {
				if( PhotonNetwork.isNonMasterClientInRoom ) {
					if( PhotonNetwork.SetMasterClient( PhotonNetwork.player ) ) {
						Debug.Log( "change to master client!" );
					}
				}
			} else if( PhotonNetwork.room.playerCount == 1 ) { //ルームに一人だけならば終了
				shutdown_by_others = true;
				PhotonNetwork.Disconnect();
			}
		}

		//マスターが抜けた後の遷移
		PhotonPlayer[] players = PhotonNetwork.otherPlayers;
		// After one second of hosting, with at most two other players, every partner whose auid is
		// missing from the remaining players' auid custom properties is marked dummy. Unless an AI
		// already exists for it, it gets a GroupBattleFriendAI that drives its traffic, which is
		// created fresh if none arrived.
		if( _time_as_host > 1 && players.Length <= 2 ) {
			List<int> r_auids = new List<int>();

			foreach( var channelPlayer in players ) {
				r_auids.Add( ( int )channelPlayer.customProperties["auid"] );
			}

			foreach( GroupBattleDataSet friend in _friend_sides ) {
				if( friend._is_dummy ) continue;
				if( r_auids.Contains( friend._auid ) ) continue;

				Debug.Log( "disconnected player's auid = " + friend._auid );

				friend._is_dummy = true;

				//ここまできた時点で人間がいなくなったことを意味する
				if( _friend_ai_list.Exists( a=>a.auid == friend._auid ) ) continue;
				if( friend._traffic == null ) {
					friend._traffic = new GroupBattleTraffic();
					friend._traffic.auid = friend._auid;
				}

				GroupBattleFriendAI ai = gameObject.AddComponent<GroupBattleFriendAI>();
				_friend_ai_list.Add( ai );
				Stational friend_data = _friend_stationals.Find( a=>a._auid == friend._auid );
				ai.initialize( friend_data, friend._traffic );
			}
		}

		//ここから先はmasterの指示に従って遷移する
		//参加者全ての準備が整うまでは待機
		if( _friend_sides.Exists( a=>a._traffic == null) ) return;


		//出撃済みフラグ立ってる攻撃命令は削除してよし
		List<GroupBattleTraffic_Attack> rmv_threw_list = new List<GroupBattleTraffic_Attack>();
		// Reached only once both partner traffics exist. An attack order leaves the local traffic
		// only when every partner's traffic lists its flying order as reached; until then it stays
		// and is resent.
		foreach( var to_throw_unit in _this_side._traffic.attack_unit ) {
			bool isReached = true;
			foreach( var each_friend_set in _friend_sides ) {
				if( !each_friend_set._traffic.reached_flying_order.Contains( to_throw_unit.flying_order ) ) isReached = false;
			}
			if( isReached ) rmv_threw_list.Add (to_throw_unit );
		}
		_this_side._traffic.attack_unit.RemoveAll( a => rmv_threw_list.Contains( a ) );

		//カットイン処理
		foreach( var each_friend in _friend_sides ) {
			// The flag starts the cut-in once per non-empty skilled list and rearms when the
			// partner's list empties again.
			if( each_friend._traffic.skilled_m_units.Count > 0 && !each_friend._is_on_cutin ) {
				each_friend._is_on_cutin = true;

				Stational friend_data = _friend_stationals.Find( a=>a._auid == each_friend._traffic.auid );
				foreach( var skilled_unit_id in each_friend._traffic.skilled_m_units ) 
					Part_Battle.instance._cutin.SetPlayFriend( 1, skilled_unit_id );
				StartCoroutine( Part_Battle.instance._cutin.PlayFriend( 1, friend_data._userName ) );
			} else if( each_friend._traffic.skilled_m_units.Count <= 0 && each_friend._is_on_cutin ) {
				each_friend._is_on_cutin = false;
			}
		}

		//終了チェック
		GroupBattleDataSet masterClientDataSet = getMasterDataSet();
		GroupBattleTraffic chk_traffic = null;
		if( masterClientDataSet == null ) chk_traffic = _this_side._traffic;
		else chk_traffic = masterClientDataSet._traffic;


		// Party HP at zero is a loss; the time-out and enemy-HP checks below are separate
		// conditions.
		if( chk_traffic.hp_real <= 0 ) {
			_this_side._traffic.state = (int)GroupBattleTraffic.eState.is_lose;
			_isFinished = true;
			Part_Battle.instance._colosseupTime._stop = true;
			StartCoroutine( Part_Battle.instance.GroupBattleResult( false ) );
		}

		// A time-out ends as a loss without stopping the colosseum timer, unlike the other two
		// outcomes.
		if( chk_traffic.time_display <= 0 ) {
			_this_side._traffic.time_display = 0;
			_isFinished = true;

			StartCoroutine( Part_Battle.instance.GroupBattleResult( false ) );
		}


		if( chk_traffic.enemy.curr_hp <= 0 ) {
			_this_side._traffic.enemy.curr_hp = 0;
			_this_side._traffic.state = (int)GroupBattleTraffic.eState.finished;
			_isFinished = true;

			Part_Battle.instance._colosseupTime._stop = true;
			StartCoroutine( Part_Battle.instance.GroupBattleResult( true ) );
		}
	}

	void OnDestroy() {
		// A duplicate that was destroyed in Awake returns here without touching any network
		// objects.
		if( instance != this ) return;
		instance = null;

		//二人同時に居なくなり、OnLeavedRoom,OnPhotonPlayerDisconnectedが呼ばれない場合を想定
		if( _this_side._transciever != null ) PhotonNetwork.Destroy( _this_side._transciever.gameObject );

		foreach( var set in _friend_sides ) {
			if( set._transciever != null ) PhotonNetwork.Destroy( set._transciever.gameObject );
		}
	}

	/// <summary>
	/// Called for each arriving partner transceiver. It finds the slot by the transceiver's auid,
	/// so initialize must already have set the slot auids, then gives the slot a fresh traffic and
	/// binds it to the transceiver.
	/// </summary>
	public IEnumerator setFriendSide( GroupBattleTrafficTransciever friend ) {
		GroupBattleDataSet friend_set = _friend_sides.Find( a=>a._auid == friend._auid );

		friend_set._traffic = new GroupBattleTraffic();
		friend_set._transciever = friend;
		friend_set._transciever.traffic = friend_set._traffic;

		while( _this_side == null ) {
			yield return 0;
		}
	}

	/// <summary>
	/// Matches a partner transceiver's photon view owner to the current master client by player ID.
	/// Returns null when this side is master, when offline, or when the master's transceiver is
	/// gone.
	/// </summary>
	public GroupBattleDataSet getMasterDataSet() {
		//どうあがいても結局一人になりうるので、nullを返さなくてはならない
		foreach( GroupBattleDataSet set in _friend_sides ) {
			if( set == null ) continue;
			if( set._transciever == null ) continue;
			if( PhotonNetwork.masterClient == null ) continue;
			if( set._transciever.photonView == null ) continue;
			if( set._transciever.photonView.owner == null ) continue;

			if( set._transciever.photonView.owner.ID == PhotonNetwork.masterClient.ID ) return set;
		}

		return null;
	}

	/// <summary>
	/// True when every attached partner has reached at least the given state; with no attached
	/// partners it is true at once.
	/// </summary>
	public bool agreementState( GroupBattleTraffic.eState state ) {
		foreach( GroupBattleDataSet set in _friend_sides ) {
			//次の遷移に行くにあたって、すでに抜けてしまった人は完全に無視する
			//そうじゃないと永遠に状態が遷移しない
			if( set._transciever == null ) continue;

			if( set._traffic.state < ( int )state ) return false;
		}

		return true;
	}

	/// <summary>
	/// Builds a Stational for each partner from its first non-null crane entry, the first unit of
	/// each party slot, name, auid and rank. The name is set only when party data is present.
	/// partner_1 maps to slot 0 and partner_2 to slot 1.
	/// </summary>
	public void initialize( Param.PartnerUserData partner_1, Param.PartnerUserData partner_2 ) {
		Stational friend_data_1 = new Stational();
		if( partner_1.u_crane_data != null ) {
			friend_data_1._craneData = Array.Find<Param.UCraneData>( partner_1.u_crane_data, (a) => { return a != null; } );
		}
		if( partner_1.u_unit_party_data != null ) {
			List<Param.UserUnit> user_units = new List<Param.UserUnit>();
			foreach( var party in partner_1.u_unit_party_data ) {
				user_units.Add( party.user_unit[0] );
			}
			user_units.Add( partner_1.u_unit_party_data[0].user_unit[0] );

			friend_data_1._party = user_units.ToArray();
			friend_data_1._userName = partner_1.name;
		}
		friend_data_1._auid = partner_1.auid;
		friend_data_1._rank_now = partner_1.rank_now;
		_friend_stationals.Add( friend_data_1 );
		_friend_sides[0]._auid = partner_1.auid;

		Stational friend_data_2 = new Stational();
		if( partner_2.u_crane_data != null ) {
			friend_data_2._craneData = Array.Find<Param.UCraneData>( partner_2.u_crane_data, (a) => { return a != null; } );
		}
		if( partner_2.u_unit_party_data != null ) {
			List<Param.UserUnit> user_units = new List<Param.UserUnit>();
			foreach( var party in partner_2.u_unit_party_data ) {
				user_units.Add( party.user_unit[0] );
			}
			user_units.Add( partner_2.u_unit_party_data[0].user_unit[0] );

			friend_data_2._party = user_units.ToArray();
			friend_data_2._userName = partner_2.name;
		}
		friend_data_2._auid = partner_2.auid;
		friend_data_2._rank_now = partner_2.rank_now;
		_friend_stationals.Add( friend_data_2 );
		_friend_sides[1]._auid = partner_2.auid;
	}

	/// <summary>
	/// Set from outside; Update adopts relayed traffics only once this is assigned.
	/// </summary>
	public GroupBattleFriendManager _friend_unit_manager { get; set; }

	/// <summary>
	/// Counts partners with an attached transceiver; the local side is not included.
	/// </summary>
	public int playerCount {
		get {
			int init_count = 0;
			foreach( GroupBattleDataSet item in _friend_sides ) {
				if( item._transciever != null ) init_count++;
			}
			return init_count;
		}
	}
	
	/// <summary>
	/// Offline or as master this is the local traffic; otherwise it is the partner slot whose auid
	/// equals the master's auid custom property, or null when none matches.
	/// </summary>
	public GroupBattleTraffic master_client_traffic {
		get {
			if( !PhotonNetwork.connected || PhotonNetwork.isMasterClient ) {
				return _this_side._traffic;
			} else {
				GroupBattleDataSet master = _friend_sides.Find( a=>a._auid == ( int )PhotonNetwork.masterClient.customProperties["auid"] );
				if( master != null ) return master._traffic;
			}
			return null;
		}
	}

	/// <summary>
	/// One AI per departed partner, added by Update; the methods below forward status effects to
	/// every entry.
	/// </summary>
	public List<GroupBattleFriendAI> _friend_ai_list = new List<GroupBattleFriendAI>();

	public void setAIPoison( int poison_damage, int turn ) {
		foreach( var item in _friend_ai_list ) {
			item.setPoison( poison_damage, turn );
		}
	}
	
	public void setAIFeverDamage( int down ) {
		foreach( var item in _friend_ai_list ) {
			item.setFeverdown( down );
		}
	}
	
	public void setAIFeverStop( int turn ) {
		foreach( var item in _friend_ai_list ) {
			item.setFeverStop( turn );
		}
	}

	public void resetAISkill( int reset_data, int damage, CommonDefine.Element elm, CommonDefine.Race_Type race, CommonDefine.Unit_Size size ) {
		foreach( var item in _friend_ai_list ) {
			item.resetSkills( reset_data, damage, elm, race, size );
		}
	}
}
