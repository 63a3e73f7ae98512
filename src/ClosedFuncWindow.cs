/*
 * Singleton that reports whether a function is closed by server status and shows a one-button
 * notice when the player reaches one. initialize must run before open, because the window is built
 * lazily on the first open from the stored UI root and text source, and is then reused.
 * openAndCloseWait lets a caller yield until the player dismisses the notice.
 */
using UnityEngine;
using System.Collections;

public class ClosedFuncWindow : MonoBehaviour{
	private Transform uiParent_;
	private MenuParts_CommonWindow window_ = null;
	private TextMessage textMsg_ = null;

	// ---------------------------------------
	// Singleton
	
	private static ClosedFuncWindow instance_ = null;
	
	public static ClosedFuncWindow Instance
	{
		get
		{
			return instance_;
		}
	}
	
	private void Awake()
	{
		// A second instance destroys its own GameObject so that Instance keeps pointing at the
		// first.
		if (instance_ == null)
		{
			instance_ = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
	}
	
	public void initialize(Transform uiRoot)
	{
		uiParent_   = uiRoot;
		textMsg_    = TextMessage.Instance;
	}

	void setupUI(){
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Battle/Panel_common_window")) as GameObject;
		Utility.setParent(obj, uiParent_);
		obj.GetComponent<UIPanel>().depth = 610;
		obj.transform.localPosition = new Vector3(0f, 0f, -50f);
		window_ = obj.AddComponent<MenuParts_CommonWindow>();
		StartCoroutine(window_.InitializeParts(null));
		window_.ChangePatten_1Button("common_button_02");
		window_.SetButtonText(MenuParts_CommonWindow.eCommonWindowButtonType.Button_Ok, textMsg_.getMessage(1328));
	}

	/// <summary>
	/// 共通ウィンドウ閉じるまで待つ.
	/// </summary>
	public Coroutine openAndCloseWait()
	{
		this.open();
		return StartCoroutine(closeWait());
	}

	/// <summary>
	/// ウィンドウが閉じるまで待つ.
	/// </summary>
	private IEnumerator closeWait()
	{
		while(isOpen())
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// ウィンドウが開いているかどうか.
	/// </summary>
	public bool isOpen()
	{
		if(window_ == null){
			return false;
		}
		// The window counts as open while its GameObject is active. Before the first open it does
		// not exist and reads as closed.
		return window_.gameObject.activeSelf;
	}

	/// <summary>
	/// ウィンドウを開く.
	/// </summary>
	private void open()
	{
		if(window_ == null)
		{
			setupUI();
		}
		window_.SetWindowMainText(textMsg_.getMessage(1999), string.Empty); //開放後の機能です。
		StartCoroutine(window_.AppearCommonWindowPopUp(true));
	}

	public bool isClosedFunc(CommonDefine.Function_Manage_Define func_id){
		return this.isClosedFunc((int)func_id);
	}
	public bool isClosedFunc(int func_id){
		return GetServer_FunctionStatusMng.isClosedFunction(func_id);
	}

	public void CloseMarkEnable(Transform parentTrans)
	{
		// A parent without a child named stop is left unchanged.
		Transform _stop = parentTrans.FindChild("stop");
		if (_stop == null)
		{
			return;
		}
		_stop.gameObject.SetActive(true);
	}
}
