using UnityEngine;

public static class Debug
{
    static bool isValid()
    {
        return isDebugBuild;
    }

    public static bool isDebugBuild
    {
        get
        {
            #if UNITY_EDITOR//通常のエディタビルドのみ有効
            return true;
            #else
            return false;
            #endif
        }
    }

    public static void Break()
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.Break();
    }
    public static void Log(object message, UnityEngine.Object context)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.Log (message,context);
    }

    public static void Log(object message)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.Log (message);
    }


    public static void LogError(object message, UnityEngine.Object context)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.LogError (message,context);
    }

    public static void LogError(object message)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.LogError (message);
    }


    public static void LogWarning(object message, UnityEngine.Object context)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.LogWarning (message,context);
    }

    public static void LogWarning(object message)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.LogWarning (message);
    }

    public static void DrawLine(Vector3 start, Vector3 end)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.DrawLine (start,end);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
        if (!isValid())
        {
            return;
        }
        UnityEngine.Debug.DrawLine (start,end,color);
    }

}
