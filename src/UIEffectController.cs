/*
 * Pools UI-layer effects under the given UI transform, like BattleEffectController but with one
 * preloaded effect, Ef_Healing01, loaded by an explicit prefab name. play returns null for an id
 * never created, reuses the first inactive instance or clones one, and converts the world position
 * to NGUI space.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEffectController : MonoBehaviour {

	private Transform 				cacheTransform_;
	private Dictionary<CommonDefine.Effect, List<GameObject> > effectDictionary_ = new Dictionary<CommonDefine.Effect, List<GameObject> >();

	public void initialize( Transform uiPart_Transform )
	{
		cacheTransform_ = transform;
		cacheTransform_.parent = uiPart_Transform;
		cacheTransform_.localScale = Vector3.one;
		createEffect( CommonDefine.Effect.Ef_Healing01, "Ef_Healing01" );
	}

	void createEffect( CommonDefine.Effect id, string name )
	{
		if ( !effectDictionary_.ContainsKey( id ) ) {
			GameObject go = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/effect/" + name ) );
			go.transform.parent = cacheTransform_;
			go.transform.localScale = Vector3.one;
			// No Initialize here, so BattleEffect's Start records the cache as home the first time
			// the object becomes active.
			go.AddComponent<BattleEffect>();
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
		// Clones keep the cache as parent and unit scale so they match the first instance.
		GameObject gameObject = ( GameObject )GameObject.Instantiate( effectDictionary_[id][0] );
		gameObject.transform.parent = cacheTransform_;
		gameObject.transform.localScale = Vector3.one;
		effectDictionary_[id].Add( gameObject );
		return gameObject;
	}

	public GameObject play( CommonDefine.Effect id, Vector3 pos, bool isSetPos = true)
	{
		if ( !effectDictionary_.ContainsKey( id ) )
		{
			return null;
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
		// Without this, pos is ignored and the instance keeps its previous position.
		if ( isSetPos ) 
			gameObject.transform.position = NGUIPositionConverter.NGUIfromWorld( pos ); 

		return gameObject;
	}
}
