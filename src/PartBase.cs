using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// パートの基底. PartManager adds the part by its class name, calls init, runs setup, and before
/// destroying it runs OnDestroyCB. The part's UI lives under PartManager.uiParent and goes with it.
/// </summary>
public class PartBase : MonoBehaviour
{
	protected PartManager partManager = null;	// パート管理
	protected GameObject uiRoot = null;			// UIの親（uiParent の下）
	protected GameObject modelRoot = null;		// モデルの親（パートの下）

	public void init(PartManager manager)
	{
		partManager = manager;
		uiRoot = Utility.createObject(name, manager.uiParent);
		modelRoot = Utility.createObject("Model", transform);
	}

	/// <summary>
	/// パート準備. The fade-in starts when this ends.
	/// </summary>
	public virtual IEnumerator setup(Hashtable args)
	{
		yield break;
	}

	/// <summary>
	/// パート片付け. Hands args (or a table to use instead) to action for the next part.
	/// </summary>
	public virtual IEnumerator OnDestroyCB(Hashtable args, Action<Hashtable> action)
	{
		action(args);
		yield break;
	}

	/// <summary>
	/// root の下のボタンをこのパートの OnClick_名前 などに登録
	/// </summary>
	protected void setupButton(GameObject root, bool includeInactive = true, eButtonTrigger trigger = eButtonTrigger.Click)
	{
		Utility.setupButton(root, includeInactive, trigger, this);
	}

	void OnDestroy()
	{
		if (uiRoot != null)
		{
			Destroy(uiRoot);
		}
	}
}
