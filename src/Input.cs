using UnityEngine;

/// <summary>
/// 入力管理. Shadows UnityEngine.Input for the game's code: the mouse calls answer only while
/// input is enabled; keys and positions pass straight through.
/// </summary>
public static class Input
{
	private static int disableCount_ = 0;	// enable = false の数（true で一つ戻す）
	private static int forceCount_ = 0;		// forceEnable の数

	/// <summary>
	/// Counted: each false must be matched by a true. A forceEnable still outstanding keeps input on.
	/// </summary>
	public static bool enable
	{
		get { return disableCount_ <= 0 || forceCount_ > 0; }
		set
		{
			if (!value) disableCount_++;
			else if (disableCount_ > 0) disableCount_--;
		}
	}

	/// <summary>
	/// Forces input on whatever the count; returns the count to hand to revertForceEnable.
	/// </summary>
	public static int forceEnable()
	{
		return ++forceCount_;
	}

	/// <summary>
	/// Undoes the forceEnable that returned count, and any taken after it.
	/// </summary>
	public static void revertForceEnable(int count)
	{
		forceCount_ = Mathf.Max(0, count - 1);
	}

	/// <summary>
	/// 強制的に入力を許可する（数をすべて戻す）
	/// </summary>
	public static void resetCount()
	{
		disableCount_ = 0;
		forceCount_ = 0;
	}

	public static bool multiTouchEnabled
	{
		get { return UnityEngine.Input.multiTouchEnabled; }
		set { UnityEngine.Input.multiTouchEnabled = value; }
	}

	public static Vector3 mousePosition
	{
		get { return UnityEngine.Input.mousePosition; }
	}

	public static bool GetMouseButton(int button)
	{
		return enable && UnityEngine.Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return enable && UnityEngine.Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return enable && UnityEngine.Input.GetMouseButtonUp(button);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return UnityEngine.Input.GetKeyDown(key);
	}

	public static bool GetKeyUp(KeyCode key)
	{
		return UnityEngine.Input.GetKeyUp(key);
	}
}
