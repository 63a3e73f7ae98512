//////////////////////////////////////////////////
/// 人狼2 NGUIPositionConverter.cs
/// NGUIのカメラと、ワールド側のカメラを動かすとき、
/// NGUIはnormalizeされた座標を、ワールド側は画面サイズの座標を使うのでその変換
/////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// Static helpers; SetCamera must run before any conversion, because the fields are used without
/// null checks.
/// </summary>
public class NGUIPositionConverter : MonoBehaviour {

	private static Camera _worldCamera;
	private static Camera _nguiCamera;
	
	private static NGUIUtilScalableUIRoot uiRootScript_;

	public static void SetCamera ( Camera worldCamera, Camera nguiCamera, NGUIUtilScalableUIRoot uiRootScript ) {
		_worldCamera = worldCamera;
		_nguiCamera = nguiCamera;

		uiRootScript_ = uiRootScript;
	}

	public static Vector3 NGUIfromWorld ( Vector3 worldPosition ) {
		Vector3 pos_from_ws;
		Vector3 pos_from_sw;
	
		pos_from_ws = _worldCamera.WorldToScreenPoint ( worldPosition );
		// z is set to 0, so the result lies on the NGUI camera's near plane whatever the world
		// depth.
		pos_from_sw = _nguiCamera.ScreenToWorldPoint ( new Vector3 ( pos_from_ws.x, pos_from_ws.y, 0 ) );

		return pos_from_sw;
	}


	public static Vector3 NGUIfromWorld ( Camera worldCam, Vector3 worldPosition ) {

		Vector3 pos_ws;
		Vector3 pos_sw;
	
		pos_ws = worldCam.WorldToScreenPoint ( worldPosition );

		pos_sw = _nguiCamera.ScreenToWorldPoint ( new Vector3 ( pos_ws.x, pos_ws.y, 0 ) );

 		// Dividing by the root scale turns the NGUI world position into root-local units, e.g. x
 		// 0.5 with scale 0.0025 gives 200.
 		pos_sw = new Vector3 ( pos_sw.x / uiRootScript_.transform.localScale.x, pos_sw.y / uiRootScript_.transform.localScale.y, 0 );
		

		return pos_sw;
	}

	public static Vector3 WorldfromNGUI ( Vector3 nguiPosition ) {

		Vector3 pos_ws;
		Vector3 pos_sw;
	
		// The point goes through the world camera and the NGUI camera in the same order as
		// NGUIfromWorld. Screen z is kept here and then cleared.
		pos_ws = _worldCamera.WorldToScreenPoint ( nguiPosition );
		pos_sw = _nguiCamera.ScreenToWorldPoint ( pos_ws );
		pos_sw.z = 0.0f;

		pos_sw = new Vector3 ( pos_sw.x / uiRootScript_.transform.localScale.x, pos_sw.y / uiRootScript_.transform.localScale.y, 0 );

		return pos_sw;
	}	
}
