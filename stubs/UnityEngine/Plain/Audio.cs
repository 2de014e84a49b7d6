// Stand-in for the Unity engine (audio): plays nothing; a source is playing until its clip's length has passed.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, spatialBlend, minDistance = 1, maxDistance = 500;
        [System.NonSerialized] float m_start = -1;

        public bool isPlaying { get { return m_start >= 0 && clip != null && (loop || Time.realtimeSinceStartup - m_start < clip.length); } }
        public void Play() { m_start = Time.realtimeSinceStartup; }
    }
}
