/*
 * Loads assets by type name, first through ResourceManager's downloaded cache and otherwise from
 * Unity's built-in Resources, and hands each result to a callback. Calls go through the single
 * Loader instance as coroutines. A static flag makes them run one at a time, since ResourceManager
 * reports its results through shared static fields.
 */
using System;
using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour
{
	public static Loader Instance
	{
		get
		{
			return Loader.instance;
		}
	}

	// Use this for initialization
	private void Awake()
	{
		// The first Loader to wake becomes the shared instance, and any later copy destroys its
		// own GameObject.
		if(Loader.instance == null)
		{
			Loader.instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
	
	public Coroutine load<T>(string path, Action<T> action) where T : UnityEngine.Object
	{
		return base.StartCoroutine(this.loadRoutine<T>(path, action));
	}

	private IEnumerator loadRoutine<T>(string path, Action<T> action) where T : UnityEngine.Object
	{
		// Waits a frame at a time while another load holds the flag, and each exit path clears it
		// again.
		while (Loader.bLoading)
		{
			yield return null;
		}
		Loader.bLoading = true;
		string typename = typeof(T).Name;
		string filename = System.IO.Path.GetFileName(path);
		T result = null;
		switch (typename)
		{
		case "TextResource":
			yield return base.StartCoroutine(ResourceManager.Instance.load(filename));
			if (ResourceManager.result)
			{
				action(new TextResource(ResourceManager.data) as T);
				Loader.bLoading = false;
				yield break;
			}
			break;
		case "Texture2D":
			yield return base.StartCoroutine(ResourceManager.Instance.loadTexture(filename));
			if (ResourceManager.result)
			{
				result = (ResourceManager.texture as T);
			}
			break;
		case "GameObject":
			yield return base.StartCoroutine(ResourceManager.Instance.loadAssetBundle(filename));
			if (ResourceManager.result)
			{
				AssetBundle ab = ResourceManager.assetBundle;
				result = (ab.mainAsset as T);
				// Unloading with false frees the bundle but keeps the prefab already taken from
				// it.
				ab.Unload(false);
				if (this.font_ == null)
				{
					this.font_ = Resources.Load<GameObject>("Font/font_00").GetComponent<UIFont>();
				}
				UILabel[] labels = ((GameObject)((object)result)).GetComponentsInChildren<UILabel>(true);
				foreach (UILabel label in labels)
				{
					label.bitmapFont = this.font_;
				}
			}
			break;
		}
		if (result != null)
		{
			action(result);
		}
		else if (typename == "TextResource")
		{
			// Text that was neither cached nor downloaded comes from Resources, and a missing
			// asset gives empty text rather than null.
			Debug.Log(string.Concat(" path = ",path));
			TextAsset ta = Resources.Load<TextAsset>(path);
			action(new TextResource((ta != null) ? ta.text : string.Empty) as T);
		}
		else
		{
			action(Resources.Load<T>(path));
		}
		Loader.bLoading = false;
		yield break;
	}

	private static bool bLoading;

	private UIFont font_;

	private static Loader instance = null;
}
