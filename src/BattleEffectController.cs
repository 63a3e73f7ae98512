/*
 * Keeps a pool of effect instances for each CommonDefine.Effect, loaded from Prefabs/effect by
 * enum name and parked inactive under one of two caches chosen by the prefab's layer: the 3D cache
 * transform or a 2D cache object on the NGUIFrontUI layer. initialize must run first, since it
 * sets the layer and both caches and preloads a fixed set. The play methods hand out the first
 * inactive instance and clone a new one when all are busy, so a pool grows to the peak number
 * played at once. Each BattleEffect then deactivates itself and returns to its cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEffectController : MonoBehaviour {
	public Transform 				_2dCacheTrans {
		get;
		private set;
	}
	private Transform 				_3dCacheTrans;
	private int						_2dLayer;
	/// <summary>
	/// Index 0 of each list is the template cloned by duplicateEffect; lists are never shrunk.
	/// </summary>
	private Dictionary<CommonDefine.Effect, List<GameObject> > effectDictionary_ = new Dictionary<CommonDefine.Effect, List<GameObject> >();

	public void initialize( Transform case_posTransform, Transform uiPart_Transform )
	{
		_2dLayer = LayerMask.NameToLayer("NGUIFrontUI");

		_3dCacheTrans = transform;
		GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/BattleEffectController_UI" ) );
		obj.layer = _2dLayer;
		_2dCacheTrans = obj.transform;
		// The 3D cache follows the given case transform and the 2D cache sits under the UI part,
		// with unit scale so NGUI children keep prefab size.
		_3dCacheTrans.parent = case_posTransform;
		_2dCacheTrans.parent = uiPart_Transform;
		_2dCacheTrans.localScale = Vector3.one;
		createEffect( CommonDefine.Effect.Ef_Fire );
		createEffect( CommonDefine.Effect.Ef_Grass );
		createEffect( CommonDefine.Effect.Ef_Water );
		createEffect( CommonDefine.Effect.Ef_Light );
		createEffect( CommonDefine.Effect.Ef_Dark );
		createEffect( CommonDefine.Effect.Ef_Firebig );
		createEffect( CommonDefine.Effect.Ef_Grassbig );
		createEffect( CommonDefine.Effect.Ef_Waterbig );
		createEffect( CommonDefine.Effect.Ef_Lightbig );
		createEffect( CommonDefine.Effect.Ef_Darkbig );
		createEffect( CommonDefine.Effect.Ef_Mskill_Afire );
		createEffect( CommonDefine.Effect.Ef_Mskill_Agrass );
		createEffect( CommonDefine.Effect.Ef_Mskill_Awater );
		createEffect( CommonDefine.Effect.Ef_Mskill_Alight );
		createEffect( CommonDefine.Effect.Ef_Mskill_Adark );
		createEffect( CommonDefine.Effect.Ef_Bullet01 );
		createEffect( CommonDefine.Effect.Ef_Eattack01 );
		createEffect( CommonDefine.Effect.Ef_Healing01 );
		createEffect( CommonDefine.Effect.Ef_Healing_Gauge );
		createEffect( CommonDefine.Effect.Ef_Poison );
	}

	void createEffect( CommonDefine.Effect id )
	{
		// Calling it for an id already present adds one more inactive clone instead of reloading
		// the prefab.
		if ( !effectDictionary_.ContainsKey( id ) ) {
			GameObject go = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/effect/" + id.ToString() ) );
			if (go.layer != _2dLayer) {
				go.transform.parent = _3dCacheTrans;
			} else {
				go.transform.parent = _2dCacheTrans;
				go.transform.localScale = Vector3.one;
			}
			// The home parent handed to BattleEffect is the cache just chosen, so finished effects
			// come back here even after playOnParent moved them.
			go.AddComponent<BattleEffect>().Initialize(go.transform.parent);
			go.SetActive( false );
			List<GameObject >list = new List<GameObject>();
			list.Add( go );
			effectDictionary_[id] = list;
		}
		else
		{
			GameObject go = duplicateEffect( id );
			go.SetActive(false);
		}
	}

	GameObject duplicateEffect( CommonDefine.Effect id )
	{
		// Clones the first pooled instance into the 2D or 3D cache by its layer, as createEffect
		// does, even while the first instance plays under another parent.
		GameObject gameObject = ( GameObject )GameObject.Instantiate( effectDictionary_[id][0] );
		gameObject.transform.parent = gameObject.layer != _2dLayer ? _3dCacheTrans : _2dCacheTrans;
		if (gameObject.layer == _2dLayer) gameObject.transform.localScale = Vector3.one;
		gameObject.GetComponent<BattleEffect>().Initialize(gameObject.transform.parent);
		effectDictionary_[id].Add( gameObject );
		return gameObject;
	}

	public GameObject play( CommonDefine.Effect id, Vector3 pos, bool isSetPos = true)
	{
		if ( !effectDictionary_.ContainsKey( id ) )
		{
			createEffect( id );
		}

		GameObject gameObject = null;
		// Active objects count as in use; the first inactive one is reused.
		foreach ( GameObject go in effectDictionary_[id] ) {
			if ( go.activeSelf ) continue;
			gameObject = go;
			break;
		}
		if ( gameObject == null  ) {
			gameObject = duplicateEffect( id );
		}
		gameObject.SetActive( true );
		if ( isSetPos )
			gameObject.transform.position = pos;

		return gameObject;
	}


	public GameObject playOnParent( CommonDefine.Effect id, Transform parent, bool bClearLocalTransform = true)
	{
		if ( !effectDictionary_.ContainsKey( id ) )
		{
			createEffect( id );
		}

		GameObject gameObject = null;
		foreach ( GameObject go in effectDictionary_[id] ) {
			if ( go.activeSelf ) continue;
			gameObject = go;
			break;
		}
		if ( gameObject == null  ) {
			gameObject = duplicateEffect( id );
		}
		gameObject.SetActive( true );
		// Moves the instance under the caller's transform; the BattleEffect sends it back to the
		// cache when it stops.
		Utility.setParent( gameObject, parent, bClearLocalTransform );

		return gameObject;
	}


	public GameObject play2D( CommonDefine.Effect id, Vector3 pos, bool from2d = true, bool isSetPos = true)
	{
		if ( !effectDictionary_.ContainsKey( id ) )
		{
			createEffect( id );
		}

		GameObject gameObject = null;
		foreach ( GameObject go in effectDictionary_[id] ) {
			if ( go.activeSelf ) continue;
			gameObject = go;
			break;
		}
		if ( gameObject == null  ) {
			gameObject = duplicateEffect( id );
		}
		gameObject.SetActive( true );
		if ( isSetPos ) {
			// With from2d false the position is taken as world space and converted to NGUI space
			// before assignment.
			if (!from2d) pos = NGUIPositionConverter.NGUIfromWorld( pos ); 
			gameObject.transform.position = pos;
		}
		return gameObject;
	}
}
