/*
 * Fills arrays of JsonParamBase subclasses from JSON text by reflection. The generic parce_basic
 * decodes the text and finds the named table, then hands it to the non-generic parce_basic. That
 * method picks the field list, and setObjects creates one instance per table entry. Fields of type
 * int, string, bool and float are read by their field name, while other field types are parsed
 * recursively as nested tables. Fields named with "array_" are filled from numbered keys.
 * LAST_TABLE_NAME is static state that only the generic entry sets, so warnings from nested parses
 * name the outer table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

public abstract class JsonParamBase{
	/// <summary>
	/// DeclaredOnly limits GetFields to fields declared on the inspected type itself, not inherited
	/// ones.
	/// </summary>
	const BindingFlags BindFlag = (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
	
	protected JsonParamBase(){
	}

	static string LAST_TABLE_NAME;
	public static bool parce_basic<Type>(out Type[] dat,string jsonText,string tableName)
	where Type : JsonParamBase
	{
		System.Type t = typeof(Type);
		LAST_TABLE_NAME = tableName;
		dat = null;
		JsonDic arReader = new JsonDic (jsonText);
		if (arReader == null) {
			Debug.LogWarning ("[json error] failed decode " + tableName);
			Debug.Log(jsonText);
			return false;
		}
		JsonList table = arReader.getJsonList(tableName);
		if (table == null) {
			// A table key holding a single object instead of a list is wrapped as a one-element
			// list, so it parses the same way.
			if (arReader.jsonObj.Contains(tableName)){
				//単体時補正
				table = new JsonList(new List<object> {arReader.jsonObj[tableName]});
			}else{
				Debug.LogWarning ("[json error] unknown table name " + tableName);
				Debug.Log(jsonText);
				return false;
			}
		}
		JsonParamBase[] asJson = null;
		bool result = JsonParamBase.parce_basic(ref asJson,t,table);
		if (asJson == null) return false;
		int num = asJson.Length;
		dat = new Type[num];
		for(int i = 0; i < num; ++i){
			// Each element is created with Activator.CreateInstance(t), so the as-cast keeps every
			// instance.
			dat[i] = asJson[i] as Type;
		}
		return result;
	}

	/// <summary>
	/// On failure dat is null rather than an empty list.
	/// </summary>
	public static bool parce_basic<Type>(out List<Type> dat,string jsonText,string tableName)
	where Type : JsonParamBase
	{
		Type[] temp = null;
		bool result = parce_basic<Type>(out temp,jsonText,tableName);
		if(result){
			dat = new List<Type>(temp);
		}else{
			dat = null;
		}
		return result;
	}

	public static bool parce_basic(ref JsonParamBase[] dat,Type t,JsonList table)
	{
		if (table == null) return false;
		if (!t.IsSubclassOf(typeof(JsonParamBase))) return false;
		
		FieldInfo[] members;
		// Fields come only from the class directly beneath JsonParamBase. For example, with C : B
		// : JsonParamBase, parsing C walks up to B and reads only B's fields, so fields declared
		// on C are never filled.
		if(t.BaseType.Equals(typeof(JsonParamBase))){
			members = t.GetFields(BindFlag);
		}else{
			Type baseType = t;
			while(!baseType.BaseType.Equals(typeof(JsonParamBase)))baseType = baseType.BaseType;
			members = baseType.GetFields(BindFlag);
		}
		
		int num = table.getJsonDicCount();
		if(table == null || num <= 0){
			// An empty table gives a zero-length array of t and counts as success.
			dat = (JsonParamBase[])System.Array.CreateInstance(t,0);
			return true;
		}
		dat = new JsonParamBase[num];

		// The array is passed as object[] so that setObjects can store the instances it creates
		// into it.
		object[] tempDat = dat;
		bool result = setObjects(ref tempDat,t,table,num,members);
		return result;
	}

	/// <summary>
	/// Builds an array from numbered keys. For array_score the name becomes "score". If "score_1"
	/// exists, the keys read are score_1, score_2 and so on; otherwise they are score1, score2 and
	/// so on. With keys score_1, score_2 and score_3, end stops at 4 and the array has 3 elements.
	/// Element types other than int, string, float and bool are left at their default values.
	/// </summary>
	private static Array parce_user_array(JsonDic elm,Type type,string array_name){
		string head = array_name;
		int end = 1;

		//"array_" から始まるフィールド名は配列対応データとして解釈する
		if (elm.isExistKey(head + "_1")) {
			head = head + "_";
		}

		while(elm.isExistKey(head + end.ToString()))end++;
    
	    Type element_type = type.GetElementType();
		// If the first numbered key is missing, end stays 1 and the result is a zero-length array.
		Array dat = Array.CreateInstance(element_type,end-1);
		{
			if(element_type == typeof(int) || element_type == typeof(int))for(int i = 1; i < end; ++i){
	            string param_name = head+i.ToString();
	            dat.SetValue(elm.getInt(param_name),i-1);
			}
			
			            //string
			 else if(element_type == typeof(string))for(int i = 1; i < end; ++i){
	            string param_name = head+i.ToString();
	            dat.SetValue(elm.getString(param_name),i-1);
			}

			            //float
			 else if(element_type == typeof(float))for(int i = 1; i < end; ++i){
	            string param_name = head+i.ToString();
	            dat.SetValue(elm.getFloat(param_name),i-1);
			}

			            //bool
			 else if(element_type == typeof(bool))for(int i = 1; i < end; ++i){
	            string param_name = head+i.ToString();
	            dat.SetValue(elm.getBool(param_name),i-1);
			}

		}
		return dat;
	}

	protected static bool setObjects(ref object[] dat,Type t,JsonList entry,int num_results){
		return setObjects(ref dat,t,entry,num_results,null);
	}

	/// <summary>
	/// Creates an instance of t for each of the first num_results entries and sets each member from
	/// that entry's keys. The loop always ends with a return of true.
	/// </summary>
	protected static bool setObjects(ref object[] dat,Type t,JsonList entry,int num_results,FieldInfo[] members){
		for (int k = 0;k < num_results;++k){
			JsonDic elm = entry.getJsonDic(k);
			dat[k] = Activator.CreateInstance(t);
			JsonParamBase[] subT = null;
			
			foreach (FieldInfo memberInfo in members){
				//存在しないフィールドに配列があるか確認
				if( !elm.isExist(memberInfo.Name) 
					&& memberInfo.FieldType.IsArray 
					&& memberInfo.Name.IndexOf("array_") >= 0){
					// Replace removes every "array_" in the name, not just a prefix.
					string excluded_name = memberInfo.Name.Replace("array_",string.Empty);
					Array data = parce_user_array(elm,memberInfo.FieldType,excluded_name);
					if(data != null)memberInfo.SetValue(dat[k],data);
					continue;
				}

				// For array fields, array_check becomes the element type, which is the type used
				// for the recursive parse.
				Type array_check = memberInfo.FieldType;
				if(array_check.IsArray){
					array_check = array_check.GetElementType();
				}
				bool oneResult = false;
				object response = null;
				if(memberInfo.FieldType == typeof(int)){
						oneResult = true;
						response = elm.getInt(memberInfo.Name);
				}

				if(memberInfo.FieldType == typeof(int)){
							oneResult = true;
							response = elm.getInt(memberInfo.Name);
				}				//string
								else if(memberInfo.FieldType == typeof(string)){
							oneResult = true;
							response = elm.getString(memberInfo.Name);
				}				//bool
								else if(memberInfo.FieldType == typeof(bool)){
							oneResult = true;
							response = elm.getBool(memberInfo.Name);
				}				//float
								else if(memberInfo.FieldType == typeof(float)){
							oneResult = true;
							response = elm.getFloat(memberInfo.Name);
				}				else{
							// Any other field type is read as a nested table of array_check
							// objects. This parse returns false when the key is absent or
							// array_check does not derive from JsonParamBase.
							JsonList obj = elm.getJsonList(memberInfo.Name);
							
							if (obj == null && elm.jsonObj.Contains(memberInfo.Name)){
								//単体時補正
								obj = new JsonList(new List<object> {elm.jsonObj[memberInfo.Name]});
							}

							oneResult = JsonParamBase.parce_basic(ref subT,array_check,obj);
							// A non-array field takes only the first parsed element.
							response = (subT != null && subT.Length > 0) ? subT[0] : null;
				}

				if(oneResult){
					if(memberInfo.FieldType.IsArray){
						// subT is a JsonParamBase[], so it is copied into a new array of the
						// field's element type before assignment.
						Array temp = Array.CreateInstance(array_check,subT.Length);
						for(int i = 0; i < subT.Length; ++i){
							temp.SetValue(subT[i],i);
						}
						memberInfo.SetValue(dat[k],temp);
					}else{
						memberInfo.SetValue(dat[k],response);
					}
				}else{
					// If nothing parsed, a method named parce_ex on the field type is invoked with
					// no instance. It is passed the object being filled and the entry, and its
					// return value replaces that object.
					MethodInfo methodInfo = memberInfo.FieldType.GetMethod("parce_ex");
					if(methodInfo != null){
						object[] param = new object[2]{dat[k],elm};
						dat[k] = methodInfo.Invoke(null,param);
					}else{
						JsonDic memberDic = elm.getJsonDic(memberInfo.Name);
						// The warning is logged only when the key holds a dictionary whose
						// num_results is above 0.
						if(memberDic != null && memberDic.getInt("num_results") > 0)Debug.LogWarning("[json error] unknown member : " + LAST_TABLE_NAME+":"+memberInfo.Name);
					}
				}
			}
		}
		return true;
	}
}
