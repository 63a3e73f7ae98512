// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): the phone's Java side is not here; the
// game only declares a field of this type.
namespace UnityEngine
{
    public class AndroidJavaObject { }
}
