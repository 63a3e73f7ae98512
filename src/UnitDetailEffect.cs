/*
 * Shows rarity particle effects on a unit. AttachUnitDetailEffect reuses or creates the effect
 * object under a parent, then calls SetEffect. SetEffect chooses the small, medium or large group
 * by unit size and turns on up to three tiers by rarity. Particles whose names contain "color" are
 * tinted by the unit's attribute.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitDetailEffect : MonoBehaviour {
	bool _initialized = false;

	/// <summary>
	/// Each list holds three tier objects for one size group, filled once by Initialize.
	/// </summary>
	List<GameObject> _s_eff = new List<GameObject>();
	List<GameObject> _m_eff = new List<GameObject>();
	List<GameObject> _l_eff = new List<GameObject>();

	public static bool AttachUnitDetailEffect(GameObject parent, int m_unit_id, bool isMenu = true) {
		Transform child;
		if (isMenu) {
			// Looks for an existing clone by name, so repeated calls on the same parent reuse one
			// effect object.
			child = parent.transform.FindChild ("Ef_AllRare(Clone)");
		} else {
			child = parent.transform.FindChild ("Ef_AllRare_battle(Clone)");
		}
		UnitDetailEffect obj = null;

		if (child != null) {
			obj = child.GetComponent<UnitDetailEffect>();
		} else {
			GameObject eff;
			if (isMenu) {
				eff = NGUITools.AddChild (parent, (GameObject) Resources.Load ("Prefabs/effect/Ef_AllRare"));
			} else {
				eff = NGUITools.AddChild (parent, (GameObject) Resources.Load ("Prefabs/effect/Ef_AllRare_battle"));
			}
			obj = eff.AddComponent<UnitDetailEffect>();
		}

		// Returns false when the unit is not in master data or its rarity is 2 or lower.
		return obj.SetEffect (m_unit_id);
	}

	void Initialize() {
		if (this._initialized) {
			return;
		}
		Transform trans = this.transform;

		for(int i = 1; i <= 3; ++i) {
			// Example path: "S_rare/rare01s".
			this._s_eff.Add( trans.FindChild( "S_rare/rare" + i.ToString("00")+"s" ).gameObject );
		}

		for(int i = 1; i <= 3; ++i) {
			this._m_eff.Add( trans.FindChild( "M_rare/rare" + i.ToString("00")+"m" ).gameObject );
		}

		for(int i = 1; i <= 3; ++i) {
			this._l_eff.Add( trans.FindChild( "L_rare/rare" + i.ToString("00")+"l" ).gameObject );
		}

		this._initialized = true;
	}

	bool SetEffect(int m_unit_id) {
		// All tiers are switched off first, so effects from a previous unit do not stay visible.
		this.gameObject.SetActive (true);
		this.Initialize ();
		foreach(GameObject eff in this._s_eff) {
			eff.SetActive(false);
		}
		foreach(GameObject eff in this._m_eff) {
			eff.SetActive(false);
		}
		foreach(GameObject eff in this._l_eff) {
			eff.SetActive(false);
		}

		Param_m_unit unit = MasterData.getUnitData(m_unit_id);
		if( unit == null ) {
			return false;
		}

		List<GameObject> list;
		// Size 0 uses small, size 1 uses medium, and any other size uses large.
		switch(unit.size) {
		case 0:
			list = this._s_eff;
			break;
		case 1:
			list = this._m_eff;
			break;
		default:
			list = this._l_eff;
			break;
		}

		// Rarity 2 or lower shows nothing, 3–4 one tier, 5–6 two tiers, and 7 or higher all three.
		// Example: rarity 5 turns on list[0] and list[1].
		if (unit.rarity <= 2) {
			return false;
		}

		list[0].SetActive(true);
		foreach(ParticleSystem particle in list[0].GetComponentsInChildren<ParticleSystem>()) {
			if (particle.gameObject.name.Contains ("color")) {
				// The attribute is 1-based, so attribute 1 reads BAND_COLOR[0].
				particle.startColor = UIBattleCutin.BAND_COLOR [unit.attribute - 1];
			}
		}

		if (unit.rarity <= 4) {
			return true;
		}

		list[1].SetActive(true);
		foreach(ParticleSystem particle in list[1].GetComponentsInChildren<ParticleSystem>()) {
			if (particle.gameObject.name.Contains ("color")) {
				particle.startColor = UIBattleCutin.BAND_COLOR [unit.attribute - 1];
			}
		}

		if (unit.rarity <= 6) {
			return true;
		}

		list[2].SetActive(true);
		foreach(ParticleSystem particle in list[2].GetComponentsInChildren<ParticleSystem>()) {
			if (particle.gameObject.name.Contains ("color")) {
				particle.startColor = UIBattleCutin.BAND_COLOR [unit.attribute - 1];
			}
		}

		return true;
	}

	//ループOFF
	public void effectloopFalse()
	{
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			// Every child particle system of this object is set to stop looping.
			particle.loop = false;
		}
	}
}
