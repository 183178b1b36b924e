// Stand-in for UnityEngine (not the engine): audio without sound. An AudioSource keeps its settings and plays for
// its clip's length (unscaled time), or until stopped when looping; one-shots count while they last.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public AudioClip() { frequency = 44100; channels = 1; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0, channels = channels, frequency = frequency };
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause;
		public float volume = 1, pitch = 1, spatialBlend;
		public int priority = 128;
		[System.NonSerialized] float m_Start = -1, m_PausedAt = -1, m_OneShotEnd;
		[System.NonSerialized] bool m_Paused;

		static float Now { get { return Time.unscaledTime; } }
		public float time { get { return m_Start < 0 ? 0 : (m_Paused ? m_PausedAt : Now) - m_Start; } set { if (m_Start >= 0) m_Start = (m_Paused ? m_PausedAt : Now) - value; } }
		public bool isPlaying { get { return m_Start >= 0 && !m_Paused && clip != null && (loop || time < clip.length) || Now < m_OneShotEnd; } }

		public void Play() { if (clip == null) return; m_Start = Now; m_Paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); m_Start += delay; }
		public void Stop() { m_Start = -1; m_Paused = false; m_OneShotEnd = 0; }
		public void Pause() { if (isPlaying) { m_Paused = true; m_PausedAt = Now; } }
		public void UnPause() { if (m_Paused) { m_Start += Now - m_PausedAt; m_Paused = false; } }
		// one-shots mix over the source without changing its clip; the source plays while one lasts
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Now + clip.length); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
