/*
 * Serializable holder of integer crane stats, pairing calced_ values with extend_ maximum values,
 * with no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class CalcedUserCraneParam {
	public int calced_hp;
	public int calced_def;
	public int calced_recovery;
	public int calced_catch;
	public int calced_lift_power;
	public int calced_weight;
	public int calced_power;
	public int extend_hp_max;
	public int extend_def_max;
	public int extend_recovery_max;
	public int extend_weight_max;
	public int extend_power_max;
}
