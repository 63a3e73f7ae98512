// Stand-in for UnityEngine.ParticleSystem (Unity engine): no particles; it keeps its settings and
// whether it plays. It plays from its creation (play on awake), and stops after its duration
// unless it loops.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing = true, paused;
        float startedAt = Time.time;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float time { get { return Time.time - startedAt; } set { startedAt = Time.time - value; } }
        public bool isPlaying { get { return playing && !paused && (loop || time < duration); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!paused) startedAt = Time.time;
            playing = true; paused = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            playing = false; paused = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            paused = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Pause(false);
        }
    }
}
