/*
 * Shows the menu background on InitializeParts and hides it on FinalizeParts; Initialize only sets
 * the init flag.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_MenuBG : MenuPartsBase
{

	public override void Initialize()
	{
		if (isInit_)
			return;

		isInit_ = true;
	}

	public override IEnumerator InitializeParts(Hashtable args)
	{
		this.Initialize();

		this.gameObject.SetActive(true);

		yield break;
	}

	public override void FinalizeParts()
	{
		this.gameObject.SetActive(false);
	}

}
