/*
 * Builds Base64 HMAC-SHA1 signatures keyed by appver, unixtime and secret concatenated from the
 * app parameters. Request signatures cover the headers, sorted case-insensitively by key. Response
 * signatures cover the JSON wrapped as res="...". A static helper converts a timestamp string to
 * Unix seconds.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Security.Cryptography; // HMACSHA1を使用するのに必要
using System;
using System.Collections.Generic;

public class NetworkSignature {
	
	private bool echoFlag;
	
	/// <summary>
	/// リクエストのシグネチャを生成する
	/// </summary>
	public string createRequestSig(Hashtable appparam,Hashtable reqhead){
		
		string str ;
		string value;
		
		echoLine("----------------------------------");
		string appver    = (string)appparam["appver"];
		string unixtime  = (string)appparam["unixtime"];
		string secret    = (string)appparam["secret"];
		
		str = appver + unixtime + secret;
		// Only the key's length is logged, not the key itself.
		echoLine( "[***],len="+str.Length );
		
		value = createRequestStr(reqhead);
		echoLine( "["+value+"],len="+value.Length );
		
		string sig = hmacSha1Base64(value, str);
		echoLine( "["+sig+"],len="+sig.Length );
		
		return sig;
	}
	
	/// <summary>
	/// レスポンスのシグネチャを生成する
	/// </summary>
	public string createResponseSig(Hashtable appparam, string json){
		
		string str="";
		string value;
		
		echoLine("----------------------------------");
		string appver    = (string)appparam["appver"];
		string unixtime  = (string)appparam["unixtime"];
		string scecret  = (string)appparam["secret"];
		
		str = appver + unixtime + scecret;
		echoLine( "[***],len="+str.Length );
		
		value = createJsonStr(json);
		echoLine( "["+value+"],len="+value.Length );
		
		string sig = hmacSha1Base64(value, str);
		echoLine( "["+sig+"],len="+sig.Length );
		
		return sig;
	}
	
	private string createJsonStr(string json){
		string value = "res=\""+json+"\"";
		return value;
	}

	private string createRequestStr(Hashtable reqhead){
		
		string value = "";
		// ヘッダー
		SortedList sl = new SortedList(reqhead, new CaseInsensitiveComparer());
		foreach(string key in sl.Keys){
			// Each pair becomes key="value", with a comma after every pair including the last; for
			// example, {b:2, A:1} gives A="1",b="2",.
			value += key+"=\""+sl[key]+"\",";
		}
		return value;
	}
	
	private string hmacSha1Base64(String planeStr, String key) {
		byte[] result = hmacSha1(planeStr, key);
		return Convert.ToBase64String(result);
	}
	private byte[] hmacSha1(String planeStr, String key) {
		
		UTF8Encoding ue = new UTF8Encoding();
		
		byte[] src = ue.GetBytes(planeStr);
		byte[] k  = ue.GetBytes(key);
		
		HMACSHA1 hmacsha1 = new HMACSHA1(k);
		byte[] hash = hmacsha1.ComputeHash(src);
		return hash;
	}
	
	public void setEchoFlag(bool flag){
		this.echoFlag = flag;
	}
	private void echoLine(string str){
		if(echoFlag){
			Debug.Log(str);
		}
	}
	public static int Str2Unixtime(string tmstr){
		
		// Parsing is culture-invariant and throws FormatException unless the text matches the
		// pattern exactly.
		DateTime dateTime = DateTime.ParseExact(tmstr, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		int unix = datetime2unixtime(dateTime);
		return unix;
	}
	
	private static int datetime2unixtime(DateTime date){
		
		// The parsed value has Unspecified kind, so it is treated as local time when converted to
		// UTC; the difference is floored to whole seconds before the int cast.
		DateTime UTC =  TimeZoneInfo.ConvertTimeToUtc(date);
		DateTime base1970 = new DateTime(1970,1,1,0,0,0,0);
		int unixtime = (int)Math.Floor((UTC - base1970).TotalSeconds);
		
		return unixtime;
	}
}
