/*
 * Wraps a decoded JSON list so that each element can be read by index as a JsonDic, with a count
 * for looping over it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JsonList{

	IList jsonObj;

	public JsonList(IList list){
		jsonObj = list;
	}

	public JsonDic getJsonDic(int index){
		return new JsonDic((IDictionary)jsonObj[index]);
	}

	public int getJsonDicCount(){
		return jsonObj.Count;
	}

}
