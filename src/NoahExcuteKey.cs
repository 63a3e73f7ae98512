/*
 * Holds the Noah app, secret and action identifiers as private static read-only strings and
 * exposes each one through a read-only static property.
 */
using UnityEngine;

//公開できない情報をクラス化しているだけ。
public class NoahExcuteKey
{
	private static readonly string NOAH_APP_ID = "YOUR_NOAH_APP_ID";
	private static readonly string NOAH_SECRET_ID = "YOUR_NOAH_SECRET_KEY";
	private static readonly string NOAH_ACTION_ID = "YOUR_NOAH_ACTION_ID";

	public static string ConsumerKey {
		get { return NOAH_APP_ID; }
	}
	
	public static string SecretKey {
		get { return NOAH_SECRET_ID; }
	}
	
	public static string ActionId {
		get { return NOAH_ACTION_ID; }
	}
}
