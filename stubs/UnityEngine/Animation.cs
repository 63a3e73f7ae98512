// Stand-in for UnityEngine.Animation and AnimationClip (Unity engine, legacy animation): no
// curves; Play plays the clip for its length (one second for a placeholder clip), isPlaying tells
// whether that time has not yet passed.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip clip_;
        float endsAt = -1f;

        public AnimationClip clip { get { return clip_; } set { clip_ = value; } }
        public bool isPlaying { get { return Time.time < endsAt; } }
        public bool Play()
        {
            if (clip_ == null) return false;
            endsAt = Time.time + clip_.length;
            return true;
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }
}
