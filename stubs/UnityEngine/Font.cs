// Stand-in for UnityEngine.Font (Unity engine): a blank font asset.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
