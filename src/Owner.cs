using UnityEngine;

public class Owner : MonoBehaviour {
	public GameObject OwnerObject_;

	/// <summary>
	/// Null is ignored, so this method cannot clear an owner once one is set.
	/// </summary>
	public void SetOwner(GameObject obj){
		if(obj != null){
			OwnerObject_ = obj;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
