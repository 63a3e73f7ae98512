using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 汎用処理
/// </summary>
public static class Utility
{
	/// <summary>
	/// 親子付け. The local position, rotation and scale are kept with bKeepLocal, else reset to
	/// the parent's origin.
	/// </summary>
	public static void setParent(GameObject obj, Transform parent, bool bKeepLocal = false)
	{
		Transform t = obj.transform;
		t.SetParent(parent, false);
		if (!bKeepLocal)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// 空のオブジェクトを parent の下に作る（レイヤーは親と同じ）
	/// </summary>
	public static GameObject createObject(string name, Transform parent)
	{
		GameObject obj = new GameObject(name);
		obj.layer = parent.gameObject.layer;
		setParent(obj, parent);
		return obj;
	}

	public static void setLayer(GameObject obj, string layerName)
	{
		obj.layer = LayerMask.NameToLayer(layerName);
	}

	/// <summary>
	/// obj と子すべてのレイヤーを設定
	/// </summary>
	public static void setLayerChildAll(GameObject obj, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// ボタン登録. Each object under root (root too; inactive ones with includeInactive) for which
	/// target has a handler OnClick_/OnPress_/OnRelease_ plus the object's name gets that handler
	/// on the trigger, through its UIEventTrigger. Registering twice adds nothing.
	/// </summary>
	public static UIEventTrigger[] setupButton(GameObject root, bool includeInactive, eButtonTrigger trigger, MonoBehaviour target)
	{
		return join(root, includeInactive, trigger, target, false, null);
	}

	/// <summary>
	/// As setupButton, with the one handler methodName (MyOnClick/MyOnPress/MyOnRelease when null) for
	/// every object, given the object itself (a handler without a parameter gets nothing).
	/// </summary>
	public static UIEventTrigger[] setupButtonWithArgument(GameObject root, bool includeInactive, eButtonTrigger trigger, MonoBehaviour target, string methodName = null)
	{
		return join(root, includeInactive, trigger, target, true, methodName ?? "MyOn" + trigger);
	}

	private static UIEventTrigger[] join(GameObject root, bool includeInactive, eButtonTrigger trigger, MonoBehaviour target, bool withArgument, string handler)
	{
		List<UIEventTrigger> joined = new List<UIEventTrigger>();
		// A button that is a direct child is looked up by its handler's name first.
		string prefix = "On" + trigger + "_";
		if (!withArgument)
		{
			for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name.StartsWith(prefix)) root.transform.Find(m.Name.Substring(prefix.Length));
		}
		foreach (Transform t in root.GetComponentsInChildren<Transform>(includeInactive))
		{
			GameObject button = t.gameObject;
			string methodName = withArgument ? handler : "On" + trigger + "_" + button.name;
			if (!hasMethod(target.GetType(), methodName))
				continue;

			UIEventTrigger eventTrigger = button.GetComponent<UIEventTrigger>();
			if (eventTrigger == null)
				eventTrigger = button.AddComponent<UIEventTrigger>();
			EventDelegate del = new EventDelegate(target, methodName);
			if (del.parameters.Length == 1)
				del.parameters[0].value = button;
			switch (trigger)
			{
			case eButtonTrigger.Click: EventDelegate.Add(eventTrigger.onClick, del); break;
			case eButtonTrigger.Press: EventDelegate.Add(eventTrigger.onPress, del); break;
			case eButtonTrigger.Release: EventDelegate.Add(eventTrigger.onRelease, del); break;
			default: continue;
			}
			joined.Add(eventTrigger);
		}
		return joined.ToArray();
	}

	private static bool hasMethod(Type type, string methodName)
	{
		for (; type != null; type = type.BaseType)
		{
			if (type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
				return true;
		}
		return false;
	}

	/// <summary>
	/// 画面タップ待ち: ends at the first release of the mouse button after the frame it starts in.
	/// </summary>
	public static IEnumerator clickCoroutine()
	{
		yield return null;
		while (!Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
	}

	/// <summary>
	/// UNIX時間を日本時間（UTC+9）の日時に変換
	/// </summary>
	public static DateTime unixTimeToDateTime_Japan(double unixTime)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified).AddSeconds(unixTime).AddHours(9);
	}
}
