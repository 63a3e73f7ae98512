using UnityEngine;

public class Slave : MonoBehaviour {
	private Transform me;

	public Transform target;

	// Use this for initialization
	void Start () {
		me = transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(target == null)return ;
		// Runs in LateUpdate so that the target's own Update has already moved it this frame. Only
		// position is copied.
		me.position = target.position;
	}
}
