using UnityEngine;

[ExecuteInEditMode]
public class SegmentScale : MonoBehaviour {
	private Transform transform_;

	// Use this for initialization
	void Start () {
		transform_ = transform;
	}
	
	// Update is called once per frame
	void Update () {
		Transform parent = transform_.parent;
		if(parent == null)return ;
		// Inverting the parent's scale cancels it on this object. A zero parent axis gives an
		// infinite scale.
		transform_.localScale = new Vector3(1f/parent.localScale.x,1f/parent.localScale.y,1f/parent.localScale.z);
	}
}
