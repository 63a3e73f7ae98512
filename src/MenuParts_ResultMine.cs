/*
 * Builds and animates the player's own quest rewards: bell, scrap and evolution-stone drops.
 * InitializeParts sorts the drops by type, picks one of four layouts, fills the labels, spawns one
 * icon per drop in each table, then hides all three sections. The caller then runs slideInBell,
 * slideInScrap and slideInItems to reveal the sections; the first two count the gained amount down
 * while counting a running total up. FinalizeParts destroys the spawned icons and empties the
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MenuParts_ResultMine : MenuPartsBase
{
	/// <summary>
	/// Top status bar that receives user data during the bell count-up.
	/// </summary>
	private MenuParts_MainUITopStatus	statusParts_ = null;

	private GameObject disp_root_Obj_ = null;
	private GameObject bell_root_		= null;
	private GameObject scrap_root_		= null;
	private GameObject item_root_		= null;

	/// <summary>
	/// User data from before and after the quest; slideInBell overwrites beforeData_.bell_now as it
	/// counts.
	/// </summary>
	private Param.UserData				beforeData_ = null;
	private Param.UserData				currentData_ = null;

	private int			bell_	= 0;
	private int			scrap_	= 0;

	/// <summary>
	/// Scrap held before the quest, which is the starting point for the scrap count-up.
	/// </summary>
	private int			scrap_all_	= 0;
	
	private UILabel		bellLabel_ = null;
	private UILabel		scrapLabel_ = null;
	private UILabel		scrapLabelAll_ = null;

	/// <summary>
	/// Every icon spawned by setDropItem, destroyed in FinalizeParts.
	/// </summary>
	private List<GameObject>	itemObjList_ = new List<GameObject>();	

	private List<QuestGetItemData>	drop_bells_ = new List<QuestGetItemData>();
	private List<QuestGetItemData> 	drop_scraps_ = new List<QuestGetItemData>();
	private List<QuestGetItemData>	drop_items_ = new List<QuestGetItemData>();

	public override IEnumerator InitializeParts( Hashtable args )
	{
		Utility.setupButtonWithArgument(gameObject,true,eButtonTrigger.Click,this,null);

		statusParts_ = (MenuParts_MainUITopStatus)args["StatusParts"];
		beforeData_  = GetServer_UserDataMng.GetUserDataBefore();
		currentData_ = GetServer_UserDataMng.GetUserData();
		// The status bar starts from pre-quest values, so slideInBell can animate it toward the
		// current ones.
		statusParts_.SetUserParameter( GetServer_UserDataMng.GetUserDataBefore() );

		// GetBell, GetScrap and StatusParts are cast without checks, so all three keys are
		// required.
		bell_		= (int)args["GetBell"];
		scrap_		= (int)args["GetScrap"];
		scrap_all_	= beforeData_.scrap_now;

		drop_bells_  = new List<QuestGetItemData>();
		drop_scraps_ = new List<QuestGetItemData>();
		drop_items_  = new List<QuestGetItemData>();

		// Drops of any other type are ignored.
		if(args.ContainsKey("DropItem"))
		{
			QuestGetItemData[] drops = (QuestGetItemData[])args["DropItem"];
			foreach(QuestGetItemData drop in drops)
			{
				switch(drop.type)
				{
				case CommonDefine.Object_Type_Data.Object_Type_Bell:			drop_bells_.Add(drop);		break;
				case CommonDefine.Object_Type_Data.Object_Type_Scrap:			drop_scraps_.Add(drop);		break;
				case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:	drop_items_.Add(drop);		break;
				}
			}
		}

		// A type with six or more drops selects its own layout, checked in the order bell, scrap,
		// stone. For example, 3 bells and 7 scraps pick result_p03, and fewer than six of every
		// type pick result_p01.
		Transform dispRootTrans = null;
		if 		   (drop_bells_.Count  >= 6)	{ dispRootTrans = transform.FindChild("result_p02"); 
		} else if (drop_scraps_.Count >= 6)	{ dispRootTrans = transform.FindChild("result_p03"); 
		} else if (drop_items_.Count  >= 6)	{ dispRootTrans = transform.FindChild("result_p04");
		} else								{ dispRootTrans = transform.FindChild("result_p01"); }

		disp_root_Obj_ = dispRootTrans.gameObject;

		// Every layout is deactivated, then only the chosen one is enabled, with its tweens paused
		// until slideIn plays them.
		for(int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}

		disp_root_Obj_.SetActive(true);
		NGUITweenUtility.Pause(NGUITweenUtility.GetTweeners(disp_root_Obj_));

		Transform bellTrans  = dispRootTrans.FindChild("01_Money");
		Transform scrapTrans = dispRootTrans.FindChild("02_Scrap");
		Transform stoneTrans = dispRootTrans.FindChild("03_Items");
		bellLabel_		= bellTrans.FindChild (	"Get_Money/Value_Money").			GetComponent<UILabel>();
		scrapLabel_		= scrapTrans.FindChild("All_scrap/Get_scrap_count/Value_Scrap").GetComponent<UILabel>();
		scrapLabelAll_= scrapTrans.FindChild("All_scrap/Have_scrap_count/Value_Scrap").	GetComponent<UILabel>();
		bellLabel_.text = bell_.ToString();
		scrapLabel_.text = scrap_.ToString();
		scrapLabelAll_.text = currentData_.scrap_now.ToString();

		// refletc前にposition変更するとおかしなことになる
		yield return 0;

		// Each section spawns one icon per drop, lets UITable lay them out, then puts the table
		// back at its saved position.
		GameObject itemObjBase = Resources.Load("Prefabs/GUI/Menu/hang_item_01")as GameObject;

		bell_root_ = bellTrans.gameObject;
		{
			Transform table = bellTrans.Find("Table");
			Vector3 tablePos = table.localPosition;
			foreach(QuestGetItemData drop in drop_bells_) { Transform itemTrans = NGUITools.AddChild(table.gameObject, itemObjBase).transform; yield return StartCoroutine(setDropItem(itemTrans, drop)); }
			table.GetComponent<UITable>().Reposition();
			table.transform.localPosition = tablePos;
		}

		scrap_root_ = scrapTrans.gameObject;
		{
			Transform table = scrapTrans.Find("Table");
			Vector3 tablePos = table.localPosition;
			foreach(QuestGetItemData drop in drop_scraps_){ Transform itemTrans = NGUITools.AddChild(table.gameObject, itemObjBase).transform; yield return StartCoroutine(setDropItem(itemTrans, drop)); }
			table.GetComponent<UITable>().Reposition();
			table.transform.localPosition = tablePos;
		}

		item_root_ = stoneTrans.gameObject;
		{
			Transform table = stoneTrans.Find("Table");
			Vector3 tablePos = table.localPosition;
			foreach(QuestGetItemData drop in drop_items_) { Transform itemTrans = NGUITools.AddChild(table.gameObject, itemObjBase).transform; yield return StartCoroutine(setDropItem(itemTrans, drop)); }
			table.GetComponent<UITable>().Reposition();
			table.transform.localPosition = tablePos;
		}
		// アイコン生成終わったら所持数を表示(++してくのでリザルトで取得した数は差し引く)
		scrapLabelAll_.text = beforeData_.scrap_now.ToString();

		// The sections stay hidden until their slideIn coroutine activates them.
		scrap_root_.SetActive(false);
		bell_root_.SetActive(false);
		item_root_.SetActive(false);
	}

	/// <summary>
	/// Clearing the lists means a later InitializeParts starts from empty lists.
	/// </summary>
	public override void FinalizeParts()
	{
		foreach(GameObject obj in itemObjList_)
		{
			Destroy(obj);
		}
		itemObjList_.Clear();

		drop_bells_ .Clear();
		drop_scraps_.Clear();
		drop_items_ .Clear();
	}

	/// <summary>
	/// Configures one icon: it hides every child, re-enables the background pieces and the hanging
	/// string, and chooses the sprite by drop type. Stone sprites format the object id with the
	/// pattern item_00. Bell and scrap sprites use thresholds on dropItem.id; an id of 3000 gives
	/// item_19 for bell and item_24 for scrap.
	/// </summary>
	private IEnumerator setDropItem(Transform itemTrans, QuestGetItemData dropItem)
	{
		itemObjList_.Add(itemTrans.gameObject);

		for(int i = 0; i < itemTrans.childCount; ++i) { itemTrans.GetChild(i).gameObject.SetActive(false); }

		Transform bgGrid = itemTrans.FindChild ("BG_Grid");
		bgGrid.gameObject.SetActive(true);
		for(int i = 0; i < bgGrid.childCount; ++i) { bgGrid.GetChild(i).gameObject.SetActive(false); }
		bgGrid.FindChild("Pin")			.gameObject.SetActive(true);
		bgGrid.FindChild("Grid_plate")	.gameObject.SetActive(true);
		bgGrid.FindChild("Grid_Brown")	.gameObject.SetActive(true);

		Transform hangTrans = bgGrid.FindChild("Hang");
		hangTrans.gameObject.SetActive(true);
		for(int i = 0; i < hangTrans.childCount; ++i) { hangTrans.GetChild(i).gameObject.SetActive(false); }
		hangTrans.FindChild("String").gameObject.SetActive(true);

		Transform spriteRootTrans = hangTrans.FindChild("Item_Root");
		spriteRootTrans.gameObject.SetActive(true);

		UISprite sprite = spriteRootTrans.GetComponentInChildren<UISprite>();
		switch(dropItem.type)
		{
		case CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone:
			sprite.spriteName = dropItem.incentive.object_id.ToString ("item_00"); break;
		case CommonDefine.Object_Type_Data.Object_Type_Bell:
			if		(dropItem.id>=10000) { sprite.spriteName = "item_21"; }
			else if	(dropItem.id>=5000)  { sprite.spriteName = "item_20"; }
			else if	(dropItem.id>=2000)  { sprite.spriteName = "item_19"; }
			else						 { sprite.spriteName = "item_18"; }
			break;
		case CommonDefine.Object_Type_Data.Object_Type_Scrap:
			if		(dropItem.id>=5000)  { sprite.spriteName = "item_25"; }
			else if	(dropItem.id>=2000)  { sprite.spriteName = "item_24"; }
			else if	(dropItem.id>=1000)  { sprite.spriteName = "item_23"; }
			else						 { sprite.spriteName = "item_22"; }
			break;
		}

		// Resizes the sprite to its source size after the name change.
		sprite.MakePixelPerfect();
		yield break;
	}

	/// <summary>
	/// Activates a section, plays its paused "in" tweens, and returns once they finish.
	/// </summary>
	private IEnumerator slideIn(GameObject obj)
	{
		obj.SetActive(true);

		UITweener[] tweeners = obj.GetComponentsInChildren<UITweener>();
		NGUITweenUtility.Play( tweeners, "in" );

		while( NGUITweenUtility.IsPlaying( tweeners, "in" ) )
		{
			yield return null;
		}
	}

	/// <summary>
	/// After the slide, it waits up to one second, and a click cuts this short. Each frame it then
	/// moves bell_ × deltaTime from the gained label to the status bar, so the transfer takes about
	/// one second; for example, 300 bell moves about 5 per frame at 60 fps. Releasing the mouse
	/// jumps to the end, which shows 0 and the current data.
	/// </summary>
	public IEnumerator slideInBell()
	{
		yield return StartCoroutine(slideIn(bell_root_));

		float waitTime = 1.0f;
		while(waitTime > 0.0f)
		{
			waitTime -= Time.deltaTime;
			if(Input.GetMouseButtonDown(0))
			{
				Sound.Instance.playSe(eSe.c_se1);
				break;
			}
			yield return 0;
		}

		float bellValue		= (float)bell_;
		float statusBell	= (float)beforeData_.bell_now;
		float resultBell	= (float)bell_;
		while(resultBell > 0.0f)
		{
			float bell = bellValue * Time.deltaTime;
			// The remaining amount is clamped to 0..bell_max, and the running total is also capped
			// at bell_max.
			resultBell = Mathf.Clamp (resultBell - bell, 0, beforeData_.bell_max);
			bellLabel_.text = Mathf.RoundToInt(resultBell).ToString();

			statusBell = Mathf.Clamp (statusBell + bell, 0, beforeData_.bell_max);
			// beforeData_ itself is overwritten, so its bell_now no longer holds the pre-quest
			// value after this runs.
			beforeData_.bell_now = Mathf.RoundToInt(statusBell);
			statusParts_.SetUserParameter( beforeData_ );
			yield return null;

			if(Input.GetMouseButtonUp(0))
			{
 				break;
			}
		}
		bellLabel_.text = "0";
		statusParts_.SetUserParameter( currentData_ );
	}

	/// <summary>
	/// Uses the same timing and skip rules as slideInBell, but the running total goes into
	/// scrapLabelAll_ and is clamped to the current scrap held; the status bar is not updated.
	/// </summary>
	public IEnumerator slideInScrap()
	{
		yield return StartCoroutine(slideIn(scrap_root_));

		float waitTime = 1.0f;
		while(waitTime > 0.0f)
		{
			waitTime -= Time.deltaTime;
			if(Input.GetMouseButtonDown(0))
			{
				Sound.Instance.playSe(eSe.c_se1);
				break;
			}
			yield return 0;
		}

		float scrapValue	= (float)scrap_;
		float statusScrap	= (float)scrap_all_;
		float resultScrap	= (float)scrap_;
		while(resultScrap > 0.0f)
		{
			float scrap = scrapValue * Time.deltaTime;
			resultScrap = Mathf.Clamp (resultScrap - scrap, 0, currentData_.scrap_now);
			scrapLabel_.text = Mathf.RoundToInt(resultScrap).ToString();

			statusScrap = Mathf.Clamp (statusScrap + scrap, 0, currentData_.scrap_now);
			scrapLabelAll_.text = Mathf.RoundToInt(statusScrap).ToString();
			yield return null;

			if(Input.GetMouseButtonUp(0))
			{
				break;
			}
		}
		scrapLabel_.text = "0";
		scrapLabelAll_.text = currentData_.scrap_now.ToString();
	}

	/// <summary>
	/// Only slides the stone section in, with no counting.
	/// </summary>
	public IEnumerator slideInItems()
	{
		yield return StartCoroutine(slideIn(item_root_));
	}

	void MyOnClick( GameObject obj )
	{
		Debug.Log( obj.name );
	}
}
