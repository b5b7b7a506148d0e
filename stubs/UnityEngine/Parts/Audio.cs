// Stand-in for the Unity engine (AudioSource, AudioClip): playback state only; nothing is heard. A non-looping sound stops after its clip's length in real time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_StartedAt, m_PausedAt;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		float Elapsed { get { return (m_Paused ? m_PausedAt : Time.realtimeSinceStartup) - m_StartedAt; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Elapsed <= (clip != null ? clip.length : 0f)); } }
		public void Play() { m_Playing = true; m_Paused = false; m_StartedAt = Time.realtimeSinceStartup; }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.realtimeSinceStartup; } }
		public void UnPause() { if (m_Paused) { m_Paused = false; m_StartedAt += Time.realtimeSinceStartup - m_PausedAt; } }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
