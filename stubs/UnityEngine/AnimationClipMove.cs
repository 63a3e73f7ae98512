// Stand-in for an animation clip that moves its object (Unity engine): the clip's curves are not
// here, so a prefab names the bool of the object's Animator that plays the clip and the local
// positions it runs between; while that bool is set and the Animator is enabled, the object goes
// from `from` to `to` in `time` seconds.
namespace UnityEngine
{
    public class AnimationClipMove : MonoBehaviour
    {
        public string parameter = "";
        public Vector3 from, to;
        public float time = 1f;
        float played;

        void Update()
        {
            var animator = GetComponent<Animator>();
            if (!animator.enabled || !animator.Bool(parameter)) { played = 0f; return; }
            played += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(from, to, played / time);
        }
    }
}
