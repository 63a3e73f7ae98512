/*
 * Keeps the server the game connects to as a scene component. Instance caches the first one that
 * wakes, or looks one up in the scene when it is read before any has woken.
 */
using UnityEngine;

/// <summary>
/// 接続先サーバーの選択. シーンに置かれ、URL.cs が参照する.
/// </summary>
public class URLObject : MonoBehaviour {
	/// <summary>
	/// 接続先サーバー
	/// </summary>
	public enum ServerURL {
		Dev1,
		Dev2,
		Dev3,
		DevMirror,
		Staging1,
		Staging2,
		StagingMirror,
		Product,
	}

	/// <summary>
	/// 現在の接続先
	/// </summary>
	public ServerURL server_url_ = ServerURL.Product;

	private static URLObject instance_ = null;
	public static URLObject Instance {
		get {
			if (instance_ == null) {
				instance_ = FindObjectOfType(typeof(URLObject)) as URLObject;
			}
			return instance_;
		}
	}

	private void Awake() {
		if (instance_ == null) {
			instance_ = this;
		}
	}
}
