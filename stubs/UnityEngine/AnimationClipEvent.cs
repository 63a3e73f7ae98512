// Stand-in for an event of the animation clip that an Animator plays as its object is enabled
// (Unity engine; an Animator starts its clip again each time its object comes back): the clip's art
// is not here, so a prefab names the event, and `time` seconds after the object is enabled the
// message `function` goes to the object, as Unity sends it to the Animator's object.
using System.Collections;

namespace UnityEngine
{
    public class AnimationClipEvent : MonoBehaviour
    {
        public string function = "";
        public float time;

        void OnEnable() { StartCoroutine(Fire()); }

        IEnumerator Fire()
        {
            yield return new WaitForSeconds(time);
            SendMessage(function, SendMessageOptions.DontRequireReceiver);
        }
    }
}
