// Stand-in for the Unity engine (host): AudioSource, AudioClip, AudioListener (keep values, play nothing).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		bool playing;
		float playStarted;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public int priority { get; set; } = 128;
		// a clip "plays" for its length (forever when looping); nothing is heard
		public bool isPlaying => playing && (loop || clip != null && Time.time - playStarted < clip.length);
		public void Play() { playing = true; playStarted = Time.time; }
		public void Pause() => playing = false;
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
