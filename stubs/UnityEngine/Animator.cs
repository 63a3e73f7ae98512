// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine): no animation data; it
// keeps its parameters and the state last played, which lasts one second (the length of an empty
// state), then the animator is back in its unnamed default state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        const float stateLength = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float stateStart;

        public float speed { get; set; } = 1f;
        public bool isPlayingBack { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateStart = Time.time - normalizedTime * stateLength;
        }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        internal bool Bool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void StartPlayback() { isPlayingBack = true; }
        public void StopPlayback() { isPlayingBack = false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float t = (Time.time - stateStart) * speed / stateLength;
            if (t >= 1f) return new AnimatorStateInfo("", stateLength, 0f);
            return new AnimatorStateInfo(state, stateLength, t);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        internal AnimatorStateInfo(string name, float length, float normalizedTime) { this.name = name; this.length = length; this.normalizedTime = normalizedTime; }
        public float length { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) { return this.name == name; }
    }
}
