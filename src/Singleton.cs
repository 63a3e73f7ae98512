using UnityEngine;

/// <summary>
/// A component of which the scene holds one: Instance is that component, or null while there is
/// none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance_ = null;

	public static T Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = (T)FindObjectOfType(typeof(T));
			}
			return instance_;
		}
	}
}
