/*
 * Copies a battle save's counters into EntangledInt fields and writes them back. Booleans are held
 * as 0 or 1 and floats as hundredths behind the properties below. The constructor reads a
 * BattleSaveData, SetSave writes the values back and checks the incentive ids against the save's
 * drop list, and Delete calls Delete on every held EntangledInt.
 */
using System.Collections.Generic;

public class BattleCodedData {
	public EntangledInt quest_id;
	public EntangledInt current_stage;
	public EntangledInt rest_challenge;
	public EntangledInt rest_friend_point;
	public EntangledInt play_count;
	public EntangledInt get_ticket;
	public EntangledInt crane_hp;
	public EntangledInt poison_turn;
	public EntangledInt b_is_in_gimmick;
	public EntangledInt b_is_fever;
	public EntangledInt crane_fever100;
	public EntangledInt item_weight100;
	public EntangledInt item_power100;

	public List<EntangledInt> get_incentive_ids;

	public BattleCodedData(BattleSaveData save) {
		quest_id			= new EntangledInt(save.quest_id);
		current_stage		= new EntangledInt(save.current_stage);
		rest_challenge		= new EntangledInt(save.rest_challenge);
		rest_friend_point	= new EntangledInt(save.rest_friend_point);
		play_count			= new EntangledInt(save.play_count);
		get_ticket			= new EntangledInt(save.get_ticket);
		crane_hp			= new EntangledInt(save.crane_hp);
		poison_turn			= new EntangledInt(save.poison_turn);
		// Each backing EntangledInt is created before its property is assigned, because the
		// setters dereference it without a null check.
		b_is_in_gimmick		= new EntangledInt();
		is_in_gimmick		= save.is_in_gimmick;
		b_is_fever			= new EntangledInt();
		is_fever			= save.is_fever;
		crane_fever100		= new EntangledInt();
		crane_fever			= save.crane_fever;
		item_power100		= new EntangledInt();
		item_power			= save.item_power;
		item_weight100		= new EntangledInt();
		item_weight			= save.item_weight;

		// One id per drop, taken from its incentive; a null drop list leaves this list empty.
		get_incentive_ids   = new List<EntangledInt>();
		if(save.get_drops != null) {
			foreach (QuestGetItemData drops in save.get_drops) {
				get_incentive_ids.Add(new EntangledInt(drops.incentive.id));
			}
		}
	}

	public bool is_in_gimmick {
		get { return b_is_in_gimmick == null ? false : b_is_in_gimmick.Value > 0; }
		set { b_is_in_gimmick.Value = value ? 1 : 0; }
	}

	public bool is_fever {
		get { return b_is_fever == null ? false : b_is_fever.Value > 0; }
		set { b_is_fever.Value = value ? 1 : 0; }
	}
	/// <summary>
	/// Stored as value*100 truncated toward zero: 0.456 becomes 45 and reads back as 0.45, so
	/// digits past two decimals are lost.
	/// </summary>
	public float crane_fever {
		get { return crane_fever100 == null ? 0 : crane_fever100.Value / 100.0f; }
		set { crane_fever100.Value = (int)(100.0f * value);	}
	}

	public float item_weight {
		get { return item_weight100 == null ? 0 : item_weight100.Value / 100.0f; }
		set { item_weight100.Value = (int)(100.0f * value);	}
	}

	public float item_power {
		get { return item_power100 == null ? 0 : item_power100.Value / 100.0f; }
		set { item_power100.Value = (int)(100.0f * value);	}
	}

	public bool SetSave(BattleSaveData save){
		// Each assignment relies on EntangledInt converting implicitly to int.
		save.quest_id			= quest_id;
		save.current_stage		= current_stage;
		save.rest_challenge		= rest_challenge;
		save.rest_friend_point	= rest_friend_point;
		save.play_count			= play_count;
		save.get_ticket			= get_ticket;
		save.crane_hp			= crane_hp;
		save.poison_turn		= poison_turn;
		save.is_in_gimmick		= is_in_gimmick;
		save.is_fever			= is_fever;
		save.crane_fever		= crane_fever100.Value / 100.0f;
		save.item_power			= item_power100.Value / 100.0f;
		save.item_weight		= item_weight100.Value / 100.0f;

		// Multiset check: each drop id in the save must remove one matching copy, and none may be
		// left over. Example: ids [5,5,7] against drops [5,7] leave one 5, so the result is false.
		// The fields above are already written when false is returned; a null drop list returns
		// true.
		List<int> temp_list = new List<int>();
		foreach(EntangledInt v in get_incentive_ids) {
			temp_list.Add(v);
		}

		if(save.get_drops != null){
			foreach(QuestGetItemData drop in save.get_drops){
				if(!temp_list.Remove(drop.incentive.id)){
					return false;
				}
			}
			if(temp_list.Count > 0){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Every field and list entry must be non-null here, as each is dereferenced without a check.
	/// </summary>
	public void Delete() {
		quest_id.Delete();
		current_stage.Delete();
		rest_challenge.Delete();
		rest_friend_point.Delete();
		play_count.Delete();
		get_ticket.Delete();
		crane_hp.Delete();
		poison_turn.Delete();
		b_is_in_gimmick.Delete();
		b_is_fever.Delete();
		crane_fever100.Delete();
		item_power100.Delete();
		item_weight100.Delete();
		for (int i = 0; i < get_incentive_ids.Count; i++) {
			get_incentive_ids[i].Delete();
		}
	}
}
