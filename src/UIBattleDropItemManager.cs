/*
 * Plays item pickup feedback: each pickup gets a sound and a count update on the top controller,
 * and certain item types also get a flying drop animation. Drop views come from a pool of
 * UIBattleItemDropController instances, which reuses an idle one and grows by one when all are
 * busy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleDropItemManager : MonoBehaviour 
{
	private const float POS_DELTA_Y = 30f;
	private ArrayList /* of UIBattleItemDropController */ _drops;
	private Transform _transform;
	private UIBattleTopController _topController;
	public float LAST_X_MOVE_SPEED = 3.0f;
		
	public void Initialize(UIBattleTopController top)
	{
		_topController = top;
		_transform = transform;
		// Shifts the whole drop layer up by POS_DELTA_Y (30) each time Initialize is called.
		_transform.localPosition += POS_DELTA_Y * Vector3.up;
		_drops = new ArrayList();
		// One controller is created up front, so the first drop can use it without adding one.
		AddDropController();
	}

	public IEnumerator Play(QuestGetItemData adds , Vector3 pos)
	{
		//アイテムを取得した際の音を再生
		switch(adds.type)
		{
			case CommonDefine.Object_Type_Data.Object_Type_Bell:
				Sound.Instance.playSe(eSe.b_se31);
				break;
			default:
				Sound.Instance.playSe(eSe.b_se30);
				break;
		}

		_topController.AddNum(adds);

		//eggとbellは引いてくるように
		if(
			(CommonDefine.Object_Type_Data.Object_Type_Bell == adds.type)||
			(CommonDefine.Object_Type_Data.Object_Type_Unit_Egg == adds.type) ||
			(CommonDefine.Object_Type_Data.Object_Type_Crane_Capsule == adds.type) ||
			(CommonDefine.Object_Type_Data.Object_Type_Evolution_Stone == adds.type) ||
			(CommonDefine.Object_Type_Data.Object_Type_Scrap == adds.type) )
		{
			// Only bells, eggs, capsules, evolution stones and scrap are animated, and the
			// coroutine waits for that animation to finish.
			yield return StartCoroutine(AvairableDropController().Play(adds,pos));
		}
	}

	/// <summary>
	/// Returns the first controller whose _isPlay is false; otherwise it adds a new one.
	/// </summary>
	private UIBattleItemDropController AvairableDropController()
	{
		for(int i = 0; i < _drops.Count; i++)
		{
			UIBattleItemDropController drop = (UIBattleItemDropController)_drops[i];
			if(! drop._isPlay)
			{
				return drop;
			}
		}
		return AddDropController();
	}

	private UIBattleItemDropController AddDropController()
	{
		//追加読み込み
		GameObject addObject = (GameObject)Instantiate(Resources.Load("Prefabs/GUI/Battle/ItemDrop"));
		Utility.setParent(addObject , _transform);
		//リストに入れる
		_drops.Add(addObject.AddComponent<UIBattleItemDropController>());
		// The new controller is the last list entry, and it is initialized with this manager and
		// the top controller before it is returned.
		UIBattleItemDropController add = (UIBattleItemDropController)_drops[_drops.Count - 1];
		add.Initialize(this,_topController);
		return add;
	}
}
