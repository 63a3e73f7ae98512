/*
 * Keeps the player's owned units and party line-ups in static fields, so every caller shares one
 * copy, and builds lookups plus power-up, sale and evolution calculations on them. Two coroutines
 * fetch units and parties from the server, retrying through the error window until a request
 * succeeds, and store the parsed arrays. Setter, add, update and delete methods change that same
 * state from other responses. Party methods read five unit-id slots per party, where -1 marks an
 * empty slot. The party array must be set first by SetUserUnitParty or the party coroutine, since
 * several party methods index it directly. The calculation methods combine owned units with unit,
 * rarity and rarity-level master data for preview numbers and change no stored state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonDefine;
using Param;

/// <summary>
/// サーバーからユーザーのユニット情報を取得する
/// </summary>
public class GetServer_UserUnitMng : MonoBehaviour
{
	/// <summary>
	/// Cached scene PartManager, found by tag on the first access through partManager_ and reused
	/// afterwards; Unity's null check also treats a destroyed component as null, so the lookup
	/// repeats after it is destroyed.
	/// </summary>
	private static PartManager mPartManager_ = null;
	private static PartManager partManager_ {
		get {
			if (mPartManager_ == null) {
				mPartManager_ = GameObject.FindGameObjectWithTag ("PartManager").GetComponent<PartManager> ();
			}
			return mPartManager_;
		}
	}

	/// <summary>
	/// Owned units; replaced wholesale by SetUserUnit and GetServer_UserUnits, edited in place by
	/// AddUserUnit, UpdateUserUnit and DeleteUserUnit. It starts empty, so reads work before any
	/// fetch.
	/// </summary>
	private static List<UserUnit> userUnits_ = new List<UserUnit>();
	/// <summary>
	/// Party line-ups, each with five unit-id slots; null until set, and
	/// CalcChangeUnitPartySameness edits these objects directly.
	/// </summary>
	private static UserUnitParty[] userUnitParty_;

	private static bool isPowerUpSuccess_;
	/// <summary>
	/// Snapshot made by SetMostRecentEvoUnit; null until first set.
	/// </summary>
	private static UserUnit mostRecentEvoUnit_;

	/// <summary>
	/// ユニット情報を更新
	/// </summary>
	/// <param name="units">ユニット情報</param>
	public static void SetUserUnit(UserUnit[] units){
		// A null array leaves the current list untouched instead of clearing it.
		if(units == null) return;

		// The list constructor copies the elements, so later Add, Update and Delete calls do not
		// write into the caller's array.
		List<UserUnit> list = new List<UserUnit>(units);

		userUnits_ = list;
	}
	/// <summary>
	/// ユーザーパーティを更新
	/// </summary>
	/// <param name="party">チーム情報</param>
	public static void SetUserUnitParty(UserUnitParty[] party){
		// Stores the caller's array itself, null included; later slot edits through
		// CalcChangeUnitPartySameness show up in that same array.
		userUnitParty_ = party;
	}

	public static void AddUserUnit(UserUnit[] units){
		if(units == null || units.Length == 0) return;

		// Appends without checking ids, so adding a unit that is already present leaves two
		// entries with the same id.
		userUnits_.AddRange (units);
	}

	public static UserUnit[] GetUserUnit(){
		// Returns a new array on each call; changing its slots does not change the stored list,
		// though the unit objects are shared.
		return userUnits_.ToArray ();
	}


	public static void SetPowerUpSuccess(int flg){
		// Only 1 counts as success; 0, 2 or any other value gives false.
		isPowerUpSuccess_ = flg == 1;

		Debug.Log (isPowerUpSuccess_);
	}

	public static bool GetPowerUpSuccess(){
		return isPowerUpSuccess_;
	}

	/// <summary>
	/// ユニットの攻撃力を計算
	/// </summary>
	/// <returns>ユニットの攻撃力.</returns>
	/// <param name="unit">ユーザーのユニット情報</param>
	public static int GetUnitAttack(UserUnit unit){

		if(unit == null) return 0;

		// Master base attack plus the level-up gauge and bonus gauge, e.g. base 100, gauge_lvup 40
		// and gauge_bonus 15 give 155.
		return MasterData.getUnitData (unit.m_unit_id).base_attack + unit.gauge_lvup + unit.gauge_bonus;
	}

	public static int GetUnitAttack_Ver1_5_0(UserUnit unit)
	{
		if (unit == null) return 0;

		// Differs from GetUnitAttack by adding gauge_over and GetUnitAddAttack in place of
		// gauge_bonus; e.g. base 100, gauge_lvup 40, gauge_over 5 and additional attack 20 give
		// 165.
		return MasterData.getUnitData (unit.m_unit_id).base_attack + unit.gauge_lvup + unit.gauge_over + GetUnitAddAttack (unit.m_unit_id);
	}

	public static UserUnit[] GetUserEvoUnit(){
		List<UserUnit> userEvoUnits = new List<UserUnit> ();

		// Calls isUserUnitEvolution once per owned unit, and each call loads and scans the whole
		// master unit table.
		for (int i = 0; i < userUnits_.Count; i++) {
			if(isUserUnitEvolution (userUnits_ [i])){
				userEvoUnits.Add (userUnits_ [i]);
			}
		}
			
		return userEvoUnits.ToArray ();

	}
	public static UserUnitParty[] GetUserUnitParty(){
		return userUnitParty_;
	}

	public static UserUnitParty GetUserUnitParty(int partyNum){
		UserUnitParty returnData = Array.Find (userUnitParty_, delegate(UserUnitParty data) {
			return data.party_num == partyNum;
		} );

		// Falls back to the first party when no number matches, so callers get some party whenever
		// the array is non-empty.
		if(returnData == null) returnData = userUnitParty_[0];

		return returnData;
	}

	/// <summary>
	/// Returns true when some master unit has next_unit_id equal to this unit's master id and at
	/// least one such predecessor has a release date at or before the last server time. A unit with
	/// no predecessor, or with only unreleased ones, gives false.
	/// </summary>
	public static bool isUserUnitEvolution(UserUnit unit) {
		Param_m_unit[] UnitDatas_ = MasterData.getUnitAllData ();

		Param_m_unit[] beforeUnit = Array.FindAll (UnitDatas_, delegate(Param_m_unit UnitData) {
			return (UnitData.next_unit_id == unit.m_unit_id);
		});

		if(beforeUnit == null || beforeUnit.Length == 0){
			return false;
		}
	
		// Server time is the last value WWWManager recorded, converted from unix time with the
		// Japan-time helper.
		DateTime serverTime_ = Utility.unixTimeToDateTime_Japan(WWWManager.lastServerTime);
		DateTime releaseDateTime_;
		bool isLookBefore_ = false;
		foreach (Param_m_unit unitData_ in beforeUnit) {
			releaseDateTime_ = MasterData.getReleaseScheduleDataFromId (unitData_.m_release_schedule_id).GetDateTime ();

			// One released predecessor is enough, so the loop stops at the first one.
			if(releaseDateTime_ <= serverTime_){
				isLookBefore_ = true;
				break;
			}
		}

		if(!isLookBefore_){
			return false;
		}

		return true;
	}


	public static void SetMostRecentEvoUnit(UserUnit unit){
		if(unit == null)return;

		// A fresh object is filled field by field, so later changes to the passed unit do not
		// alter the snapshot; fields not copied here, such as gauge_lvup, keep the defaults of a
		// new UserUnit.
		mostRecentEvoUnit_ = new UserUnit ();
		mostRecentEvoUnit_.create_reason_type = unit.create_reason_type;
		mostRecentEvoUnit_.exp = unit.exp;
		mostRecentEvoUnit_.gauge_bonus = unit.gauge_bonus;
		mostRecentEvoUnit_.gauge_over = unit.gauge_over;
		mostRecentEvoUnit_.id = unit.id;
		mostRecentEvoUnit_.is_lock = unit.is_lock;
		mostRecentEvoUnit_.level = unit.level;
		mostRecentEvoUnit_.m_unit_id = unit.m_unit_id;
		mostRecentEvoUnit_.sale_price = unit.sale_price;
	}

	public static UserUnit GetMostRecentEvoUnit(){
		return mostRecentEvoUnit_;
	}

	/// <summary>
	/// ユーザーのユニット更新
	/// </summary>
	/// <param name="updateUnits">Update units.</param>
	public static void UpdateUserUnit(UserUnit[] updateUnits){
		if (updateUnits == null || updateUnits.Length == 0)
			return;

		// Each incoming unit replaces the stored entry with the same id, and only the first match
		// is replaced. Ids that are not already owned are skipped, not added.
		foreach (var updateUnit in updateUnits) {
			int index = userUnits_.FindIndex (delegate(UserUnit unit) {
				return unit.id == updateUnit.id;
			});

			if(index > -1){
				Debug.Log("更新対象 = " + updateUnit.id);
				userUnits_ [index] = updateUnit;
			}
		}
	}


	public static void DeleteUserUnit(DelUUnitIds[] delUnits){
		if (delUnits == null || delUnits.Length == 0)
			return;

		foreach (var del in delUnits) {
			Debug.Log("削除対象 = " + del.id);
			// RemoveAll drops every entry with the id, so duplicates left by AddUserUnit go too;
			// an unknown id removes nothing.
			userUnits_.RemoveAll(delegate(UserUnit unit) {
				return unit.id == del.id;
			});
		}
	}

	/// <summary>
	/// party番号とそのpartyのユニット情報
	/// </summary>
	public static UserUnit[] GetPartyNumUnits(int partyNum){
		// Returns null, not an empty array, when no parties are loaded.
		if(userUnitParty_ == null || userUnitParty_.Length == 0) return null;

		UserUnitParty party = Array.Find (userUnitParty_, delegate(UserUnitParty data) {
			return data.party_num == partyNum;
		} );

		// An unknown party number falls back to the first party, as in GetUserUnitParty(int).
		if(party == null) party = userUnitParty_[0];

		List<UserUnit> partyUnits_ = new List<UserUnit>();

		// Slots are resolved in order 1 to 5, and -1 adds a null placeholder so the index still
		// matches the slot. A slot id that is neither -1 nor owned adds nothing, so the result
		// then has fewer than five entries and later slots move forward. Example: slots
		// 7,-1,9,-1,-1 with units 7 and 9 owned give [unit7, null, unit9, null, null].
		if(party.u_unit_id_1 == -1){
			partyUnits_.Add(null);
		}else{
			foreach (UserUnit unit in userUnits_) {
				if(unit.id == party.u_unit_id_1){
					partyUnits_.Add(unit);
					break;
				}
			}
		}

		if(party.u_unit_id_2 == -1){
			partyUnits_.Add(null);
		}else{
			foreach (UserUnit unit in userUnits_) {
				if(unit.id == party.u_unit_id_2){
					partyUnits_.Add(unit);
					break;
				}
			}
		}

		if(party.u_unit_id_3 == -1){
			partyUnits_.Add(null);
		}else{
			foreach (UserUnit unit in userUnits_) {
				if(unit.id == party.u_unit_id_3){
					partyUnits_.Add(unit);
					break;
				}
			}
		}

		if(party.u_unit_id_4 == -1){
			partyUnits_.Add(null);
		}else{
			foreach (UserUnit unit in userUnits_) {
				if(unit.id == party.u_unit_id_4){
					partyUnits_.Add(unit);
					break;
				}
			}
		}

		if(party.u_unit_id_5 == -1){
			partyUnits_.Add(null);
		}else{
			foreach (UserUnit unit in userUnits_) {
				if(unit.id == party.u_unit_id_5){
					partyUnits_.Add(unit);
					break;
				}
			}
		}

		return partyUnits_.ToArray();
	}

	/// <summary>
	/// チーム情報取得API
	/// </summary>
	public static IEnumerator GetServer_UserUnitParty(){
		// Coroutine; callers must run it to completion, for example by yielding on it, before
		// reading the parties.
		WWWManager wwwMng = WWWManager.Instance;
		int errCode_ = 0;
		// Sends the same request again until getError returns a non-negative code. After each
		// failure the error window coroutine is awaited first, so the retry begins only after it
		// finishes.
		do {
			partManager_.showLoadingIcon(true);
			// initRequest runs before every send, retries included.
			wwwMng.initRequest ();
			wwwMng.sendRequest (URL.GET_USER_UNIT_PARTY);
			while (!wwwMng.isDone())
				yield return null;

			errCode_ = wwwMng.getError ();
			if (errCode_ < 0) {
				// The loading icon is hidden while the error window shows and is shown again at
				// the top of the next try.
				partManager_.showLoadingIcon(false);
				Debug.Log ("[GetServer_UserUnitMng] www err");
				Debug.Log ("Err Code = [" + Enum.GetName (typeof(CommonDefine.Error_Code), wwwMng.getError ()) + "]");
				yield return CommErrorWindow.Instance.errorCheck (errCode_);
			}
			
		} while (errCode_ < 0);

		partManager_.showLoadingIcon(false);

		// Parses the user_unit_party key of the response into userUnitParty_, replacing the whole
		// array.
		JsonParamBase.parce_basic<UserUnitParty>(out userUnitParty_, wwwMng.getResponseBody(), "user_unit_party");
		
		Debug.Log(wwwMng.getResponseBody());

		yield break;
	}
	
	/// <summary>
	/// With targetPartyNum above 0, only that party is checked and a missing party gives false.
	/// With 0 or less, the unit counts as used if it sits in any slot of any party. Matching uses
	/// the owned unit id, not the master id, and userUnitParty_ must already be set.
	/// </summary>
	public static bool isUsingUnit(UserUnit unit, int targetPartyNum=0){
		foreach( UserUnitParty party in userUnitParty_){
			if(targetPartyNum > 0){
				if (party.party_num == targetPartyNum) {
					bool inTeamList = party.u_unit_id_1 == unit.id || party.u_unit_id_2 == unit.id || party.u_unit_id_3 == unit.id || party.u_unit_id_4 == unit.id || party.u_unit_id_5 == unit.id;
					return inTeamList;
				}
			}else{
				bool inTeamList = party.u_unit_id_1 == unit.id || party.u_unit_id_2 == unit.id || party.u_unit_id_3 == unit.id || party.u_unit_id_4 == unit.id || party.u_unit_id_5 == unit.id;

				if(inTeamList) return inTeamList;
			}

		}

		return false;
	}

	public static void SetGotUnitUpdate(){
		foreach (UserUnit unit in userUnits_) {
			// Records every owned unit's master id with a false flag, then saves once after the
			// loop instead of once per unit.
			LocalSaveData.Instance.addGotUnitId (unit.m_unit_id, false);
		}

		LocalSaveData.Instance.save ();
	}

	/// <summary>
	/// ユーザーが所有しているユニット情報取得API
	/// </summary>
	public static IEnumerator GetServer_UserUnits(bool isatBattle = false){
		WWWManager wwwMng = WWWManager.Instance;
		int errCode_ = 0;
		// roop decides whether to send again; outside battle mode, every error retries.
		bool roop = false;
		do {
			partManager_.showLoadingIcon(true);
			wwwMng.initRequest ();
			wwwMng.sendRequest (URL.GET_USER_UNIT);
			while (!wwwMng.isDone())
				yield return null;

			errCode_ = wwwMng.getError ();
			if (errCode_ < 0) {
				partManager_.showLoadingIcon(false);
				Debug.Log ("menu [GetServer_UserUnits] www err");

				yield return CommErrorWindow.Instance.errorCheck (errCode_);

				// In battle mode, AtBattle_NoError returning true ends the loop even though the
				// request failed, and the code below still parses the response body.
				roop = true;
				if(isatBattle){
					roop = !CommErrorWindow.Instance.AtBattle_NoError(wwwMng.getError());
				}
			} else {
				roop = false;
			}
		} while (roop);

		partManager_.showLoadingIcon(false);

		//レスポンスされたユニット情報取得
		UserUnit[] units_;
		JsonParamBase.parce_basic<UserUnit>(out units_, wwwMng.getResponseBody(), "user_unit");

		// Logs the size of the list before it is replaced by the parsed units.
		Debug.Log("取得ユニット数=" + userUnits_.Count);

		// Replaces the owned list with a copy of the parsed array.
		userUnits_ = new List<UserUnit> (units_);

		yield break;
	}

	/// <summary>
	/// pa重複表示計算(ユニットへんこう)
	/// </summary>
	/// <param name="afterUnit">After unit.</param>
	/// <param name="beforeUnit">Before unit.</param>
	public static void CalcChangeUnitPartySameness(UserUnit afterUnit, UserUnit beforeUnit, int party_num, int partyInsideIdx){

		// Edits the party numbered party_num in place. With beforeUnit null, afterUnit is first
		// cleared from every slot (set to -1) and then written to slot partyInsideIdx, where 0 to
		// 4 are valid and other values only clear. With beforeUnit set, the two units swap slots
		// when both are already in this party. If either unit is missing, or the party number is
		// unknown, nothing changes.
		UserUnitParty party = null;
		// Scans every party with no break, so if numbers repeat, the last match is used.
		for(int i=0; i<userUnitParty_.Length; i++){
			if(userUnitParty_[i].party_num == party_num){
				party = userUnitParty_[i];
			}
		}	

		// Clearing first keeps the unit from holding two slots after the move; e.g. slots
		// 10,20,-1,-1,-1 with unit 20 placed at index 3 become 10,-1,-1,20,-1.
		if(party != null && beforeUnit == null){
			if(party.u_unit_id_1 == afterUnit.id){
				party.u_unit_id_1 = -1;
			}
			if(party.u_unit_id_2 == afterUnit.id){
				party.u_unit_id_2 = -1;
			}
			if(party.u_unit_id_3 == afterUnit.id){
				party.u_unit_id_3 = -1;
			}
			if(party.u_unit_id_4 == afterUnit.id){
				party.u_unit_id_4 = -1;
			}
			if(party.u_unit_id_5 == afterUnit.id){
				party.u_unit_id_5 = -1;
			}

			switch(partyInsideIdx){
			case 0:
				party.u_unit_id_1 = afterUnit.id;
				break;
			case 1:
				party.u_unit_id_2 = afterUnit.id;
				break;
			case 2:
				party.u_unit_id_3 = afterUnit.id;
				break;
			case 3:
				party.u_unit_id_4 = afterUnit.id;
				break;
			case 4:
				party.u_unit_id_5 = afterUnit.id;
				break;
			}
			return;
		}

		if(party != null){

			bool isSameAfterUnit_ = false;
			int sameAfterUnitIndex_ = 0;
			bool isSameBeforeUnit_ = false;
			int sameBeforeUnitIndex_ = 0;


			// These indexes are 1-based slot numbers, and 0 means not found; if an id appears in
			// several slots, the last one wins.
			if(party.u_unit_id_1 == afterUnit.id){
				isSameAfterUnit_ = true;
				sameAfterUnitIndex_ = 1;
			}
			if(party.u_unit_id_2 == afterUnit.id){
				isSameAfterUnit_ = true;
				sameAfterUnitIndex_ = 2;
			}
			if(party.u_unit_id_3 == afterUnit.id){
				isSameAfterUnit_ = true;
				sameAfterUnitIndex_ = 3;
			}
			if(party.u_unit_id_4 == afterUnit.id){
				isSameAfterUnit_ = true;
				sameAfterUnitIndex_ = 4;
			}
			if(party.u_unit_id_5 == afterUnit.id){
				isSameAfterUnit_ = true;
				sameAfterUnitIndex_ = 5;
			}

			if(party.u_unit_id_1 == beforeUnit.id){
				isSameBeforeUnit_ = true;
				sameBeforeUnitIndex_ = 1;
			}
			if(party.u_unit_id_2 == beforeUnit.id){
				isSameBeforeUnit_ = true;
				sameBeforeUnitIndex_ = 2;
			}
			if(party.u_unit_id_3 == beforeUnit.id){
				isSameBeforeUnit_ = true;
				sameBeforeUnitIndex_ = 3;
			}
			if(party.u_unit_id_4 == beforeUnit.id){
				isSameBeforeUnit_ = true;
				sameBeforeUnitIndex_ = 4;
			}
			if(party.u_unit_id_5 == beforeUnit.id){
				isSameBeforeUnit_ = true;
				sameBeforeUnitIndex_ = 5;
			}

			// Swaps the two slot values. Example: slots 30,20,10,-1,-1 with after 10 (slot 3) and
			// before 30 (slot 1) become 10,20,30,-1,-1. Equal indexes match no case and leave the
			// party as it is.
			if(isSameAfterUnit_ && isSameBeforeUnit_){
				if(sameAfterUnitIndex_ == 1){
					switch(sameBeforeUnitIndex_){
					case 2:
						int temp2 = party.u_unit_id_2;
						party.u_unit_id_2 = party.u_unit_id_1;
						party.u_unit_id_1 = temp2;
						break;
					case 3:
						int temp3 = party.u_unit_id_3;
						party.u_unit_id_3 = party.u_unit_id_1;
						party.u_unit_id_1 = temp3;
						break;
					case 4:
						int temp4 = party.u_unit_id_4;
						party.u_unit_id_4 = party.u_unit_id_1;
						party.u_unit_id_1 = temp4;
						break;
					case 5:
						int temp5 = party.u_unit_id_5;
						party.u_unit_id_5 = party.u_unit_id_1;
						party.u_unit_id_1 = temp5;
						break;
					}
				}

				if(sameAfterUnitIndex_ == 2){
					switch(sameBeforeUnitIndex_){
					case 1:
						int temp1 = party.u_unit_id_1;
						party.u_unit_id_1 = party.u_unit_id_2;
						party.u_unit_id_2 = temp1;
						break;
					case 3:
						int temp3 = party.u_unit_id_3;
						party.u_unit_id_3 = party.u_unit_id_2;
						party.u_unit_id_2 = temp3;
						break;
					case 4:
						int temp4 = party.u_unit_id_4;
						party.u_unit_id_4 = party.u_unit_id_2;
						party.u_unit_id_2 = temp4;
						break;
					case 5:
						int temp5 = party.u_unit_id_5;
						party.u_unit_id_5 = party.u_unit_id_2;
						party.u_unit_id_2 = temp5;
						break;
					}
				}

				if(sameAfterUnitIndex_ == 3){
					switch(sameBeforeUnitIndex_){
					case 1:
						int temp1 = party.u_unit_id_1;
						party.u_unit_id_1 = party.u_unit_id_3;
						party.u_unit_id_3 = temp1;
						break;
					case 2:
						int temp2 = party.u_unit_id_2;
						party.u_unit_id_2 = party.u_unit_id_3;
						party.u_unit_id_3 = temp2;
						break;
					case 4:
						int temp4 = party.u_unit_id_4;
						party.u_unit_id_4 = party.u_unit_id_3;
						party.u_unit_id_3 = temp4;
						break;
					case 5:
						int temp5 = party.u_unit_id_5;
						party.u_unit_id_5 = party.u_unit_id_3;
						party.u_unit_id_3 = temp5;
						break;
					}
				}

				if(sameAfterUnitIndex_ == 4){
					switch(sameBeforeUnitIndex_){
					case 1:
						int temp1 = party.u_unit_id_1;
						party.u_unit_id_1 = party.u_unit_id_4;
						party.u_unit_id_4 = temp1;
						break;
					case 2:
						int temp2 = party.u_unit_id_2;
						party.u_unit_id_2 = party.u_unit_id_4;
						party.u_unit_id_4 = temp2;
						break;
					case 3:
						int temp3 = party.u_unit_id_3;
						party.u_unit_id_3 = party.u_unit_id_4;
						party.u_unit_id_4 = temp3;
						break;
					case 5:
						int temp5 = party.u_unit_id_5;
						party.u_unit_id_5 = party.u_unit_id_4;
						party.u_unit_id_4 = temp5;
						break;
					}
				}

				if(sameAfterUnitIndex_ == 5){
					switch(sameBeforeUnitIndex_){
					case 1:
						int temp1 = party.u_unit_id_1;
						party.u_unit_id_1 = party.u_unit_id_5;
						party.u_unit_id_5 = temp1;
						break;
					case 2:
						int temp2 = party.u_unit_id_2;
						party.u_unit_id_2 = party.u_unit_id_5;
						party.u_unit_id_5 = temp2;
						break;
					case 3:
						int temp3 = party.u_unit_id_3;
						party.u_unit_id_3 = party.u_unit_id_5;
						party.u_unit_id_5 = temp3;
						break;
					case 4:
						int temp4 = party.u_unit_id_4;
						party.u_unit_id_4 = party.u_unit_id_5;
						party.u_unit_id_5 = temp4;
						break;
					}
				}
			}


		}
	}

	#region パワーアップ時の経験値及び売却値とその値を計算

	/// <summary>
	/// ユニットをパワーアップする時に得られる経験値
	/// </summary>
	/// <param name="baseUnit">Base unit.</param>
	/// <param name="materialUnit">Material unit.</param>
	public static int CalcPowerUpMaterialUnitExp(UserUnit baseUnit, UserUnit materialUnit, bool isGreatSuccessFlag=false){
		// Experience from one material: the material rarity's material_exp × material level × 150
		// when attributes match, or 100 when they do not, × 2 on great success, then divided by
		// 100. Example: material_exp 20, level 3, matching, great success gives 20×3×150×2/100 =
		// 180; non-matching without great success gives 60.
		Param_m_unit baseMUnit = MasterData.getUnitData(baseUnit.m_unit_id);
		Param_m_unit materialMUnit = MasterData.getUnitData(materialUnit.m_unit_id);
		Param_m_unit_rarity materialMUnitRarity = null;
		// Normal, level-up, bell and limit-break kinds take the material's level-up rarity, or its
		// own rarity, through GetUnitPowerUpMaterialUnitRarity; the power-up kind uses rarity 1.
		switch((CommonDefine.Unit_Type)materialMUnit.unit_kind){
		case CommonDefine.Unit_Type.Unit_Type_Normal:
		case CommonDefine.Unit_Type.Unit_Type_Levelup:
		case CommonDefine.Unit_Type.Unit_Type_Bell:
		case CommonDefine.Unit_Type.Unit_Type_Limit_Break:
			materialMUnitRarity = GetUnitPowerUpMaterialUnitRarity(materialMUnit);
			break;
		case CommonDefine.Unit_Type.Unit_Type_Powerup:
			materialMUnitRarity = MasterData.getUnitRarityData(1);
			break;
		}	

		int addValue_ = (baseMUnit.attribute == materialMUnit.attribute) ? 150 : 100;

		int value_ = !isGreatSuccessFlag ? 1 : 2;

		int expValue_ = materialMUnitRarity.material_exp * materialUnit.level * addValue_ * value_;
		// Multiplying everything before the division keeps the 1.5 factor exact until the end; the
		// division then truncates.
		expValue_ /= 100;
		Debug.Log("ユニット名:" + materialMUnit.name + " Lv:" + materialUnit.level + " から得られる経験値= " + expValue_);
		return expValue_;
	}

	public static int CalcPowerUpLevelNumFromExp(UserUnit unit, int getExp){
		int powerUpLevelNum_ = 0;
		// At or above max level the unit's stored exp is left out, so only the new exp counts
		// toward level-ups.
		int calcExp_ = getExp + ((unit.level >= GetUnitMaxLv(unit.m_unit_id))? 0 : unit.exp);

		// CalcLevelUp counts the affordable levels and reduces calcExp_; only the count is
		// returned here.
		CalcLevelUp (ref powerUpLevelNum_, ref calcExp_, unit);
		return powerUpLevelNum_;
	}

	public static int CalcPowerUpGetExpHaveUnit(UserUnit unit, int getExp){

		int getExp_ = 0;

		// Unlike CalcPowerUpLevelNumFromExp, the stored exp is always added here.
		int calcExp_ = getExp + unit.exp;
	
		// The level count goes into a discarded local; the method returns the exp left after all
		// affordable levels.
		CalcLevelUp (ref getExp_, ref calcExp_, unit);

		return calcExp_;
	}

	public static int CalcPowerUpUnitOneLevelAttack(UserUnit unit){
		int powerUpLevelUpForOneAttack_ = 0;

		Param_m_unit baseMUnit = MasterData.getUnitData(unit.m_unit_id);
		Param_m_unit_rarity baseMUnitRarity = MasterData.getUnitRarityData(baseMUnit.rarity); 
		int maxLV = GetUnitMaxLv(baseMUnit, baseMUnitRarity);
		// Spreads lvup_attack over the max-level steps; e.g. 90 over max level 10 gives 90/9 = 10
		// per level. A max level of 1 divides by 1 instead of 0, and integer division drops any
		// remainder.
		powerUpLevelUpForOneAttack_ = baseMUnit.lvup_attack / (maxLV == 1? maxLV : maxLV - 1);
		Debug.Log("ユニット名:" + baseMUnit.name + " の1レベルアップ分の攻撃力上昇値は="+ powerUpLevelUpForOneAttack_);
		return powerUpLevelUpForOneAttack_;
	}


	/// <summary>
	/// ユニット強化の時のベル消費数
	/// </summary>
	/// <returns>強化の時のベル消費数.</returns>
	/// <param name="baseUnit">Base unit.</param>
	/// <param name="materialUnitNum">Material unit number.</param>
	public static int CalcPowerUpUnitBelCost(UserUnit baseUnit, int materialUnitNum){
		int belCost_ = 0;
		// Base level × 100 per material, e.g. level 5 with 3 materials costs 1500.
		belCost_ += baseUnit.level * 100 * materialUnitNum;
		return belCost_;
	}

	/// <summary>
	/// 素材ユニットから得られるボーナス攻撃力
	/// </summary>
	/// <returns>ボーナス攻撃力の上昇値.</returns>
	/// <param name="baseUnit">Base unit.</param>
	/// <param name="matUnit">Material unit.</param>
	public static int CalcPowerUpMaterialUnitBonusAttack(UserUnit baseUnit, UserUnit matUnit, int limitOverPlanNum = 0, int calculatedBonusUp = 0){
		int bonusAttack_ = 0;

		Param_m_unit matMUnit = MasterData.getUnitData(matUnit.m_unit_id);
		// Only unit_kind 1 and 4 give bonus attack; every other kind returns 0.
		if(matMUnit.unit_kind != 1 && matMUnit.unit_kind != 4){
			return bonusAttack_;
		}

		int addValue_ = 0;
		if(matMUnit.unit_kind == 1){
			addValue_ = matMUnit.powerup_attack;
		}else if(matMUnit.unit_kind == 4){
			Param_m_unit_rarity matMUnitRarity = GetUnitPowerUpMaterialUnitRarity(matMUnit);
			if(matMUnitRarity != null){
				addValue_ = matMUnitRarity.add_attack_value;
			}
		}

		// The cap is the base unit's additional attack plus its gauge_over, raised by
		// limitOverPlanNum. calculatedBonusUp is the bonus already granted by earlier materials in
		// the same preview.
		int maxBonus_ = GetUnitAddAttack(baseUnit.m_unit_id) + baseUnit.gauge_over;
		if(baseUnit.gauge_bonus + addValue_ + calculatedBonusUp > maxBonus_ + limitOverPlanNum){
			// Only the room left under the cap is given, never below 0. Example: cap 60,
			// gauge_bonus 55, addValue 10 and nothing earlier make 65 > 60, so 5 is given; with
			// gauge_bonus 62 the room is -2 and 0 is given.
			bonusAttack_ = maxBonus_ + limitOverPlanNum - (baseUnit.gauge_bonus + calculatedBonusUp);
			bonusAttack_ = Mathf.Max(0, bonusAttack_);
		}else{
			bonusAttack_ = addValue_;
		}
		return bonusAttack_;
	}

	/// <summary>
	/// 素材ユニットから得られる限界突破値
	/// </summary>
	/// <returns>限界突破の上昇値.</returns>
	/// <param name="baseUnit">Base unit.</param>
	/// <param name="matUnit">Material unit.</param>
	public static int CalcPowerUpMaterialUnitLimitUp(UserUnit baseUnit, UserUnit matUnit, int calculatedLimitUp = 0){
		int limitUp_ = 0;

		Param_m_unit_rarity matMUnitRarity = GetUnitPowerUpMaterialUnitRarity(MasterData.getUnitData(matUnit.m_unit_id));

		List<int> listGenealogy = new List<int>();
		listGenealogy.Add(baseUnit.m_unit_id);
		// Collects every master id linked to the base unit through next and previous evolutions,
		// the base id included.
		EvoUnitGenealogy(listGenealogy, baseUnit.m_unit_id);

		Param_m_unit matMUnit = MasterData.getUnitData(matUnit.m_unit_id);
		// A material outside the lineage still counts when its kind is 4. It is rejected only when
		// it is outside the lineage, has master data and is of another kind.
		if(!listGenealogy.Contains(matUnit.m_unit_id) && matMUnit != null && matMUnit.unit_kind != 4){
			Debug.Log(matMUnit.name + "は進化系列、または限界突破素材ではない");
			return limitUp_;
		}
		Debug.Log(matMUnit.name + "は進化系列、または限界突破素材である");

		int maxAddAttack_ = GetUnitMaxAddAttack(baseUnit.m_unit_id);
		int addAttack_ = GetUnitAddAttack(baseUnit.m_unit_id);
		limitUp_ = matMUnitRarity.add_attack_value;

		// Because addAttack_ is on both sides, this is true when gauge_over + calculatedLimitUp +
		// limitUp_ exceeds the max additional attack. Example: max 30, gauge_over 25, nothing
		// earlier and an amount of 10 make 35 > 30, so 30 - 25 = 5; a gauge already past the max
		// gives 0.
		if(maxAddAttack_ + addAttack_ < addAttack_ + baseUnit.gauge_over + calculatedLimitUp + limitUp_){
			Debug.Log("---------------");
			limitUp_ = addAttack_ + maxAddAttack_ - (calculatedLimitUp + addAttack_ + baseUnit.gauge_over);
			limitUp_ = Mathf.Max(0, limitUp_);
		}
		return limitUp_;
	}


	/// <summary>
	/// Walks the rarity-level rows returned for the unit's rarity and current level. Each row whose
	/// lv is within max level and whose exp fits in calcExp is paid for and counted. The walk does
	/// not stop at the first row it cannot pay, so a later, cheaper row still counts. Example: rows
	/// 100, 150, 200 with calcExp 280 add 2 to lvUpNum and leave calcExp 30.
	/// </summary>
	private static void CalcLevelUp(ref int lvUpNum, ref int calcExp, UserUnit unit){
		// 該当ユニットのマスタデータを探す
		Param_m_unit mUnit = MasterData.getUnitData(unit.m_unit_id);
		
		// 該当ユニットのレアリティ別の、今のレベルのマスタデータを探す
		Param_m_unit_rarity_lv[] mUnitRarityLVs = MasterData.getUnitRarityLevelDataLevelArray(mUnit.rarity, unit.level);

		// 攻撃力の最大値を探る
		int maxLV = GetUnitMaxLv(mUnit.id);

		foreach(Param_m_unit_rarity_lv unitRarityLV in mUnitRarityLVs){
			if (maxLV >= unitRarityLV.lv && unitRarityLV.exp <= calcExp) {
				calcExp = calcExp - unitRarityLV.exp;
				lvUpNum = lvUpNum+1;						
			}
		}
	}


	/// <summary>
	/// ユニットの売却額
	/// </summary>
	/// <returns>The user unit sale price.</returns>
	/// <param name="unit">ユニット</param>
	public static int CalcUnitSalePrice(UserUnit unit){
		int salePrice_ = 0;

		int maxLV = 1;

		// Kinds other than 0 take the master sell_price and keep maxLV at 1; kind 0 takes the
		// rarity sale_price and the real max level.
		Param_m_unit baseMUnit = MasterData.getUnitData(unit.m_unit_id);
		Param_m_unit_rarity baseMUnitRarity = MasterData.getUnitRarityData(baseMUnit.rarity);

		if (baseMUnit.unit_kind != 0) {
			salePrice_ += baseMUnit.sell_price;
		} else {
			salePrice_ += baseMUnitRarity.sale_price;
			maxLV = GetUnitMaxLv(unit.m_unit_id);
		}
		
		// LV補正計算
		int valueL0_ = (int)(((float)unit.level / (float)maxLV / 2f + 1f) * 100f);
		
		int valueGage0_ = (int)(( unit.gauge_bonus / 100f + 1f) * 100f);

		// Level factor (level / maxLV / 2 + 1) × 100 and gauge factor (gauge_bonus / 100 + 1) ×
		// 100 are each truncated, and the product is divided by 10000. Example: price 1000, level
		// 10 of max 20 and gauge_bonus 50 give factors 125 and 150, so 1000 × 125 × 150 / 10000 =
		// 1875.
		salePrice_ = salePrice_ * valueL0_ * valueGage0_ / 10000;

		Debug.Log("ユニット名:" + baseMUnit.name+ "の売却地は=" + salePrice_ + "LV補正値=" + valueL0_);

		return salePrice_;
	}

	#endregion


	/// <summary>
	/// ユニットを強化した時の、強化で消費するパラメータや、強化終了時点でのステータスパラメータ等を計算
	/// 
	/// この関数を呼んで得た値はあくまでUIに反映させる用です。
	/// 実際の処理は強化APIより取得する事となるので注意
	/// </summary>
	/// <param name="baseUnit">Base unit.</param>
	/// <param name="matUnits">Mat units.</param>
	/// <param name="cosumeMoney">Cosume money.</param>
	/// <param name="getExp">Get exp.</param>
	/// <param name="afterBaseAttack">強化終了時の基本ステータス(ユニット所持時の基礎ステータス)</param>
	/// <param name="afterBonusAttack">強化終了時のボーナスゲージ(ユニット所持時の基礎ステータス)</param>
	/// <param name="afterLevel">強化終了時のレベル(ユニット所持時の基礎ステータス)</param>
	/// <param name="nextExp">強化終了時の次のレベルまでの所得経験値(ユニット所持時の基礎ステータス)</param>
	public static void GetPowerUpPreUpdateNum(UserUnit baseUnit, UserUnit[] matUnits, 
		out int cosumeMoney, out int getExp, out int afterBaseAttack, out int afterBonusAttack, out int afterLevel, out int nextExp){
		
		// When matUnits is null, only the attack outputs get values: afterBaseAttack is base
		// attack plus gauge_lvup, and afterBonusAttack is the current gauge_bonus. Every other
		// output, afterLevel included, is 0. afterBonusAttack never changes with materials here.
		Param_m_unit mUnit_ = MasterData.getUnitData (baseUnit.m_unit_id);


		// 素材ユニットから得られる経験値
		int totalGetExp = 0;
		// 所得経験値で経験値取得したが、次のレベルに上げるには経験値がたりなかった場合のから経験値分。
		int nextExp_ = 0;
		// 消費ベル
		int totalConsumeMoney = 0;
		// 強化終了時の基底ステータス
		int totalAfterBaseAttack = mUnit_.base_attack + baseUnit.gauge_lvup;
		// 強化終了時のボーナスゲージステータス
		int totalAfterBonusAttack = baseUnit.gauge_bonus;
		// 強化終了時のレベル
		int totalAfterLevel_ = 0;
		// 経験値UP値
		float expUpValue_ = 1f;


		
		// 所得した経験値を足し合わせる
		if (matUnits != null) {
			int addExp_ = 0;
			float materialExpUpValue_ = 1f;

			Param_m_unit baseMUnit_ = MasterData.getUnitData (baseUnit.m_unit_id);
			Param_m_unit_rarity mUnitRarity_ = MasterData.getUnitRarityData(baseMUnit_.rarity);
			
			// lv/10 は切り捨て。
			int lvMax_ = GetUnitMaxLv (baseMUnit_,mUnitRarity_);
			
			for (int i = 0; i < matUnits.Length; i++) {		
				
				Param_m_unit mMatUnit = MasterData.getUnitData(matUnits[i].m_unit_id);
				
				// 素材ユニットのレアリティ
				Param_m_unit_rarity mUnitRarity = GetUnitPowerUpMaterialUnitRarity(mMatUnit);
				
				// A matching attribute keeps the full amount; any other attribute keeps 70%.
				if (baseMUnit_.attribute == mMatUnit.attribute) 
					materialExpUpValue_ = 1f;
				else 
					materialExpUpValue_ = 0.7f;
				
				// The multiplication comes before the integer divisions, so the bonus is not cut to 0.
				int getUnitRarityExp = matUnits [i].level * mUnitRarity.base_exp / lvMax_ / 10;
				

				// Only unit_kind 0 materials add exp, but every material counts toward the bell
				// cost below. Example: material_exp 100, level 5, base_exp 200 and max level 50
				// give 5×200/50/10 = 2; with a mismatched attribute, (100+2)×0.7 = 71.4 is cut to
				// 71.
				if(mMatUnit.unit_kind == 0){
					addExp_ += (int)( (mUnitRarity.material_exp + getUnitRarityExp) * materialExpUpValue_);
					Debug.Log(mUnitRarity.material_exp);
				}
			}

			totalGetExp = addExp_;
			// Cost is the material count × the base unit's rarity base_bell, since expUpValue_
			// stays 1; e.g. 3 materials at base_bell 200 cost 600.
			totalConsumeMoney = (int)(((float)(matUnits.Length)  * mUnitRarity_.base_bell * expUpValue_));


			// 所得経験値増えるからレベルも更新
			Param_m_unit_rarity_lv[] mUnitRarityLvDatas_ = MasterData.getUnitRarityLevelDataLevelArray(baseMUnit_.rarity, baseUnit.level);
			// 突っ込んだ経験値（合体後のユーザーの所持経験値）
			int inExp_ = totalGetExp;
			// The level starts at the current level, and the pooled exp is the new exp plus the
			// stored exp.
			totalAfterLevel_ = baseUnit.level;
			// 合体前の所持経験値も足し合わせる
			inExp_ += baseUnit.exp;

			// Unlike CalcLevelUp, this walk stops at the first row it cannot pay and keeps the
			// remainder as nextExp. When every row is paid, nextExp stays 0, and no max-level
			// check applies.
			foreach (Param_m_unit_rarity_lv mUnitRarityLvData_ in mUnitRarityLvDatas_) {

				// 今のレベルと今のレアリティだったら今増えた経験値で増やしていいだけのレベルが稼げそうか
				if (inExp_ >= mUnitRarityLvData_.exp) {

						// そのレアリティのレベルで使用する経験値を突っ込んだ経験値から引く
						inExp_ -= mUnitRarityLvData_.exp;

						// レベルを一個プラスする
						totalAfterLevel_++;

				} else {
					// 経験値が足りなかったら
					nextExp_ = inExp_;
					break;
				}
			}

			// Per-level attack × levels gained, with the per-level value divided first so the
			// remainder is lost; e.g. 95 over max 10 gives 10 per level, or 30 for three levels.
			totalAfterBaseAttack += (baseMUnit_.lvup_attack / (lvMax_ == 1 ? lvMax_ : lvMax_ - 1) * (totalAfterLevel_ - baseUnit.level));
		}
		
		getExp = totalGetExp;
		cosumeMoney = totalConsumeMoney;
		afterBaseAttack = totalAfterBaseAttack;
		afterBonusAttack = totalAfterBonusAttack;
		afterLevel = totalAfterLevel_;
		nextExp = nextExp_;
	}


	/// <summary>
	/// Depth-first walk over next_unit_id and over the previous evolutions from
	/// getUnitPrevEvoFromId, adding each new id. The Contains checks stop revisits, so branched or
	/// circular links end. Callers seed the list with the start id so that it is not added again.
	/// </summary>
	public static void EvoUnitGenealogy(List<int> listGenealogy, int m_unitId){
		Param_m_unit mUnit = MasterData.getUnitData (m_unitId);

		if(mUnit.next_unit_id>0 && !listGenealogy.Contains(mUnit.next_unit_id)){
			listGenealogy.Add(mUnit.next_unit_id);
			EvoUnitGenealogy(listGenealogy, mUnit.next_unit_id);
		}

		Param_m_unit[] prevUnits = MasterData.getUnitPrevEvoFromId(m_unitId);

		if(prevUnits != null && prevUnits.Length>0){
			foreach(Param_m_unit prevUnit in prevUnits){
				if(!listGenealogy.Contains(prevUnit.id)){
					listGenealogy.Add(prevUnit.id);
					EvoUnitGenealogy(listGenealogy, prevUnit.id);
				}
			}
		}
	}

	public static int GetUnitAddAttack(int m_unit){
		Param_m_unit unit = MasterData.getUnitData (m_unit);
		Param_m_unit_rarity unitRarity = MasterData.getUnitRarityData (unit.rarity);

		// A positive per-unit bonus_attack overrides the rarity's add_attack; 0 or less uses the
		// rarity default.
		return unit.bonus_attack > 0 ? unit.bonus_attack : unitRarity.add_attack;
	}

	public static int GetUnitMaxAddAttack(int m_unit){
		Param_m_unit unit = MasterData.getUnitData (m_unit);
		Param_m_unit_rarity unitRarity = MasterData.getUnitRarityData (unit.rarity);
		// Same override rule: over_attack above 0 is used, otherwise the rarity's max_add_attack.
		return unit.over_attack > 0 ? unit.over_attack : unitRarity.max_add_attack;
	}

	public static int GetUnitMaxLv(int m_unit_id){
		// Ids below 1 return -1 without reading master data.
		if(m_unit_id < 1){
			return -1;
		}
		Param_m_unit unit = MasterData.getUnitData (m_unit_id);
		Param_m_unit_rarity unitRarity = MasterData.getUnitRarityData (unit.rarity);
		return GetUnitMaxLv (unit, unitRarity);
	}
	public static int GetUnitMaxLv(Param_m_unit mUnit, Param_m_unit_rarity mRarity){
		// A positive unit max_lv overrides the rarity's max_lv.
		if(mUnit.max_lv>0){
			return mUnit.max_lv;
		}
		return mRarity.max_lv;
	}

	public static int GetUnitEvolutionRarity(int m_unit_id){
		Param_m_unit unit = MasterData.getUnitData (m_unit_id);
		return GetUnitEvolutionRarity (unit);
	}

	public static int GetUnitEvolutionRarity(Param_m_unit mUnit){
		// A positive evolution_rarity is used, otherwise the unit's own rarity.
		if(mUnit.evolution_rarity>0){
			return mUnit.evolution_rarity;
		}
		return mUnit.rarity;
	}

	public static int GetUnitEvolutionBell(int m_unit_id){
		Param_m_unit unit = MasterData.getUnitData (m_unit_id);
		return GetUnitEvolutionBell (unit);
	}

	public static int GetUnitEvolutionBell(Param_m_unit mUnit){
		Param_m_unit_rarity unitRarity = MasterData.getUnitRarityData (mUnit.rarity);
		// Same rule for the evolution bell cost, falling back to the rarity's evolution_bell.
		if(mUnit.evolution_bell>0){
			return mUnit.evolution_bell;
		}
		return unitRarity.evolution_bell;
	}
	/// <summary>
	/// チーム空きスペースがあるか
	/// </summary>
	/// <returns><c>true</c> if this instance is team no space; otherwise, <c>false</c>.</returns>
	public static bool IsTeamNoSpace(int partyNum){
		// True only when all five slots hold ids above 0. A negative party number, no parties or
		// an unknown party give false, with no fallback to the first party.
		if(partyNum < 0) return false;
		
		if(userUnitParty_ == null || userUnitParty_.Length == 0) return false;
		
		UserUnitParty data = Array.Find (userUnitParty_, delegate(UserUnitParty obj) {
			return obj.party_num == partyNum;
		});
		
		if(data == null){
			return false;
		}
		
		return data.u_unit_id_1 > 0 && data.u_unit_id_2 > 0 && data.u_unit_id_3 > 0 && data.u_unit_id_4 > 0 && data.u_unit_id_5 > 0 ;
	}

	private static Param_m_unit_rarity GetUnitPowerUpMaterialUnitRarity(Param_m_unit mUnit){
	
		// Null master data falls back to rarity 1; otherwise a positive lvup_rarity replaces the
		// unit's rarity.
		if (mUnit == null) {
			return MasterData.getUnitRarityData (1);
		}
		int resultRarityNum = mUnit.lvup_rarity > 0 ? mUnit.lvup_rarity : mUnit.rarity;
		return MasterData.getUnitRarityData (resultRarityNum);
	}


	public static string getSlayerIconName(int slayer_type,bool is_minisize = false){
		string str = string.Empty;
		// Types other than 1 to 3 leave the name empty, so the mini flag then yields just "s".
		switch(slayer_type){
		case 1:
			str = "Monster_Detail_Slayer_Icon_01";
			break;
		case 2:
			str = "Monster_Detail_Slayer_Icon_02";
			break;
		case 3:
			str = "Monster_Detail_Slayer_Icon_03";
			break;
		}
		if(is_minisize) str+="s";
		return str;
	}

	public static string getSlayerStrColor(string str, int slayer_type){
		// Wraps str in the tag pair for slayer types 1 to 3; any other type returns str unchanged.
		switch(slayer_type){
		case 1:
			return "[ca3521]"+str+"[-]";
		case 2:
			return "[ffc033]"+str+"[-]";
		case 3:
			return "[005cc8]"+str+"[-]";
		default :
			return str;
		}
	}
}
