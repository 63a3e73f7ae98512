/*
 * Static helpers that read one typed value by key from a decoded JSON dictionary. When the
 * dictionary or value is null they return a fallback: -1 for numbers, false for bool, null for
 * lists and an empty string for strings. Numbers are parsed from the value's ToString text.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MiniJsonRap{
	public MiniJsonRap(){
	}

	public static int getInt(IDictionary jsonObj, String key){
		if(jsonObj == null)return -1;
		
		object obj = jsonObj[key];
		
		if(obj == null) return -1;
		
		return int.Parse(obj.ToString());
	}

	public static float getFloat(IDictionary jsonObj, String key){
		if(jsonObj == null)return -1;
		
		object obj = jsonObj[key];
		
		if(obj == null) return -1;
		
		return float.Parse(obj.ToString());
	}

	public static bool getBool(IDictionary jsonObj, String key){
		if(jsonObj == null)return false;
		
		object obj = jsonObj[key];
		
		if(obj == null) return false;
		
		string str = obj.ToString();
		
		// Only these five spellings count as true, so "1" or "yes" return false.
		if(str == "True" || str == "T" || str == "true" || str == "t" || str == "TRUE")return true;
		
		return false;
	}

	public static ArrayList getArrayList(IDictionary jsonObj, String key){
		if(jsonObj == null)return null;
		
		object obj = jsonObj[key];
		
		if(obj == null) return null;
		
		// The direct cast throws if the value is not an ArrayList, whereas getIList uses as and
		// returns null instead.
		return (ArrayList)obj;
	}

	public static IList getIList(IDictionary jsonObj, String key){
		if(jsonObj == null)return null;
		
		object obj = jsonObj[key];
		
		if(obj == null) return null;

		return obj as IList;
	}
	public static String getString(IDictionary jsonObj, String key){
		if(jsonObj == null)return string.Empty;
		
		object obj = jsonObj[key];
		
		if(obj == null) return string.Empty;
		
		String str = obj.ToString();
		
		return str;
	}
}
