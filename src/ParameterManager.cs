/*
 * Caches a JSON parameter array read from Resources through JsonParamBase.parce_basic and hands it
 * back cast to the requested element type.
 */
using System;
using System.IO;

using UnityEngine;

public class ParameterManager {
	
    public static void DebugLogDrawParameter<T>(T[] param) where T : JsonParamBase
    {
    }

	class Parameters<Type> where Type : JsonParamBase {
		Type[] paramData_;
		
		
		public bool LoadJsonParam<T>(string jsonPath) where T : JsonParamBase
		{
			var name = System.IO.Path.GetFileName(jsonPath);
			
			// Loads only while nothing is cached; a second call logs failure and returns false
			// without reloading.
			if( this.paramData_ == null ) {
				
				var temp = Resources.Load<TextAsset>(jsonPath);
				T[] jsonData;
				if( JsonParamBase.parce_basic<T>( out jsonData, temp.text, name ) ) {
					// T must be Type or derive from it for this as-cast to keep the array;
					// otherwise the cast gives null.
					paramData_ = jsonData as Type[];
					Debug.Log( "json [" + name + "] load success" );
					return true;
				}
			}
			
			Debug.Log( "json [" + name + "] load failed" );
			return false;
		}
		
		public T[] GetJsonParam<T>() where T : JsonParamBase {
			return this.paramData_ as T[];
		}
	}
	
	
	
}
