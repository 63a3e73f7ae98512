/*
 * Balloon tied by a DistanceJoint2D to a body, usually a throw item. A static dictionary records
 * each balloon with the body it was joined to in Awake, so BattleUnitGimmickThrow can find and
 * hide an item's balloons and SetBaroonConnection can re-attach them. A crane hit pops the
 * balloon. If it rises above local y 5 instead, it removes its item through GimmickRemove and
 * reports a lost prize. Once finished, LateUpdate keeps it inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GimmickBaroon : MonoBehaviour {
	public static BattleEffectController _effectManager;
	public DistanceJoint2D _joint;
	public Rigidbody2D _rigidbody;
	public bool _autoMass;
	private Transform _transform;
	private BattleUnitGimmickThrow _connectedBub;
	private bool _is_finished;

	/// <summary>
	/// Shared by all balloons until ResetList replaces it; OnDestroy removes each balloon's own
	/// entry.
	/// </summary>
	private static Dictionary<GimmickBaroon, Rigidbody2D> _reunionList = new Dictionary<GimmickBaroon, Rigidbody2D>();

	void Awake() {
		if (_is_finished) {
			return;
		}

		var render = GetComponent<SpriteRenderer>();
		render.sortingLayerName = "Figure";
		render.sortingOrder = -1;
		
		// Dictionary.Add throws on a duplicate key; each balloon adds itself once, here.
		_reunionList.Add(this, _joint.connectedBody);
	}
	
	void Start () {
		if (_is_finished) {
			return;
		}
		
		_transform = transform;
		// With _autoMass, the balloon copies the connected body's mass.
		if (_autoMass && _joint.connectedBody != null){
			_rigidbody.mass = _joint.connectedBody.mass;
		}
		
		_connectedBub = _joint.connectedBody != null ? _joint.connectedBody.GetComponent<BattleUnitGimmickThrow>() : null;
		_joint.anchor = new Vector2 (0f, -0.3f);
		// The joint stays off for the first frame, and nextFrame switches it on one frame later.
		_joint.enabled = false;
		StartCoroutine(nextFrame());
	}


	private IEnumerator nextFrame() {
		yield return 0;
		_joint.enabled = true;
	}

	private void OnCollisionEnter2D(Collision2D col) 
	{
		// Only contacts from the Crane layer pop the balloon; its collider is turned off first.
		if (_joint != null && col.gameObject.layer == LayerMask.NameToLayer("Crane")) {
			collider2D.enabled = false;
			if (_effectManager != null) {
				_effectManager.play(CommonDefine.Effect.Ef_Burst01, this.transform.position, true);
			}
			Sound.Instance.playSe(eSe.b_se47, false, 1f);
			gameObject.SetActive(false);
			_is_finished = true;
		}
	}

	void Update () {
		// Above local y 5 the balloon counts as escaped: its item is removed without credit and
		// the prize is counted as lost.
		if (_transform.localPosition.y > 5f) {
			_connectedBub = _joint.connectedBody.GetComponent<BattleUnitGimmickThrow>();
			_connectedBub.GimmickRemove();
			gameObject.SetActive(false);
			Part_Battle.instance.LostPriseItem();
			_is_finished = true;
		}
		
		// A balloon whose joint no longer has a body destroys itself.
		if (_joint.connectedBody == null) {
			Destroy(gameObject);
		}
	}

	void LateUpdate() {
		if (_is_finished) {
			gameObject.SetActive(false);
			return;
		}
	}

	/// <summary>
	/// Changes only the joint. The dictionary keeps the body recorded in Awake, so
	/// GetConnecterBaroon still matches by that first body.
	/// </summary>
	void SetConnection(Rigidbody2D body) {
		if (_is_finished) {
			return;
		}
		_joint.connectedBody = body;
	}

	public static void ResetList() {
		_reunionList = new Dictionary<GimmickBaroon, Rigidbody2D>();
	}
	
	/// <summary>
	/// Returns every balloon recorded against the given body, or an empty array. Destroyed keys
	/// compare equal to null and are skipped.
	/// </summary>
	public static GimmickBaroon[] GetConnecterBaroon(Rigidbody2D connectionBody) {
		List<GimmickBaroon> connectList = new List<GimmickBaroon>();
		foreach (var key in _reunionList.Keys) {
			if (key == null) {
				continue;
			}

			if (_reunionList[key] == connectionBody) {
				connectList.Add(key);
			}
		}

		return connectList.ToArray();
	}

	/// <summary>
	/// Balloons missing from the dictionary are ignored, and SetConnection also ignores finished
	/// ones.
	/// </summary>
	public static void SetBaroonConnection(GimmickBaroon[] baroons, Rigidbody2D connectionbody) {
		foreach (var baroon in baroons) {
			if (_reunionList.ContainsKey(baroon)) {
				baroon.SetConnection(connectionbody);
			}
		}
	}

	void OnDestroy() {
		if (_reunionList.ContainsKey(this)) {
			_reunionList.Remove(this);
		}
	}
}
