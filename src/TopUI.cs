/*
 * At Start only, moves this object up by the scalable UI root's top offset.
 */
using UnityEngine;

public class TopUI : MonoBehaviour {
	public TopUI(){}


	void Start(){
		transform.localPosition += Vector3.up * NGUIUtilScalableUIRoot.offsetTop();
	}
	void Update(){}
}
