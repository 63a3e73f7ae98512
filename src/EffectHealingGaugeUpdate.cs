/*
 * Slides the object along x at effectMoveSpeedTime_ units per second. After effectLifeTime_
 * seconds (4.5 units at the defaults) it resets the timer and x to 0 and deactivates the object
 * for reuse.
 */
using UnityEngine;

public class EffectHealingGaugeUpdate : MonoBehaviour {

	[SerializeField] float	effectMoveSpeedTime_	= 3.0f;
	[SerializeField] float	effectLifeTime_	= 1.5f;
	
	Transform 	transform_;
	float		effectTimeCurrent_;
	
	// Use this for initialization
	void Start () {

		transform_ = transform;
	}
	
	// Update is called once per frame
	void Update () {

		transform_.position = new Vector3( transform_.position.x + effectMoveSpeedTime_ * Time.deltaTime, transform_.position.y, transform_.position.z );
		effectTimeCurrent_ += Time.deltaTime;
		if ( effectTimeCurrent_ > effectLifeTime_ ) {
			effectTimeCurrent_ = 0.0f;
			transform_.position = new Vector3( 0.0f, transform_.position.y, transform_.position.z );
			gameObject.SetActive(false);
		}
	}
}
