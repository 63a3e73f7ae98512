/*
 * Raises UIRoot's manual height when the screen is taller than the manualWidth:manualHeight base.
 * Half of the extra height is kept in a static offset that other UI can read to shift toward the
 * top or bottom edge.
 */
using UnityEngine;

//引き延ばし
[ExecuteInEditMode]
public class NGUIUtilScalableUIRoot : MonoBehaviour {
	private UIRoot uiRoot_;

	public int manualWidth = 480;
	public int manualHeight = 720;

	private static int uiOffsetY = 0;

	// Use this for initialization
	void Awake () {
		uiRoot_ = GetComponent<UIRoot>();
		uiOffsetY = (uiRoot_.manualHeight-manualHeight)/2;
	}
	
	// Update is called once per frame
	void Update () {
		if(!uiRoot_)return;
		int nHeight = manualHeight;	//ベース
		// For a base of 480x720 on a 1080x2340 screen, aspect is 2340*480/(1080*720), about 1.444,
		// so nHeight becomes 1040 and the offset becomes 160.
		float aspect = (float)(Screen.height * manualWidth)/(float)(Screen.width * manualHeight);
		if(aspect > 1f)nHeight = Mathf.RoundToInt(nHeight * aspect);	//ベースより縦長なら
		if(uiRoot_.manualHeight != nHeight)
		{
			uiRoot_.manualHeight = nHeight;
			uiOffsetY = (nHeight-manualHeight)/2;
		}
	}

	public static int offsetTop()	{return uiOffsetY;}
	public static int offsetBottom(){return -uiOffsetY;}
}
