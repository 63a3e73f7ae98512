/*
 * Sets up the menu part by adding a MenuManager on a new child object, waiting for its Initialize
 * coroutine to finish, and then placing a touch effect under the UI root; execute only waits for
 * input to be enabled and logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Part_Menu : PartBase {
	// Use this for initialization
	override public IEnumerator setup(Hashtable args) {
		GameObject objMenuManager = Utility.createObject("MenuManager", gameObject.transform);
		objMenuManager.AddComponent<MenuManager>();
		MenuManager menuManager = objMenuManager.GetComponent<MenuManager>();
		yield return StartCoroutine(menuManager.Initialize(args, partManager, modelRoot, uiRoot));

		GameObject effect = Instantiate(Resources.Load("Prefabs/effect/Ef_touch01")) as GameObject;
		effect.transform.parent = uiRoot.transform;
		effect.AddComponent<TouchEffect>();
	}

	private IEnumerator execute() {
		while (!Input.enable) {
			yield return 0;
		}

		Debug.Log ("Manu part start.");

	}
}
