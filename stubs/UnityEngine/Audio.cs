// Stand-in for Unity's AudioSource and AudioClip: they keep what plays, volume, pitch, loop and position; nothing sounds.
// A clip plays for its length (a blank clip has none) unless it loops.
using System;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		float[] _data;
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
		public AudioClipLoadType loadType { get; set; }
		public bool preloadAudioData { get; set; } = true;
		public bool loadInBackground { get; set; }
		public bool isReadyToPlay => loadState == AudioDataLoadState.Loaded;
		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
		public bool GetData(float[] data, int offsetSamples) { if (_data != null) Array.Copy(_data, offsetSamples, data, 0, Math.Max(0, Math.Min(data.Length, _data.Length - offsetSamples))); return true; }
		public bool SetData(float[] data, int offsetSamples) { _data ??= new float[samples * channels]; Array.Copy(data, 0, _data, offsetSamples, Math.Max(0, Math.Min(data.Length, _data.Length - offsetSamples))); return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, samples = Math.Max(0, lengthSamples), channels = Math.Max(1, channels), frequency = Math.Max(1, frequency) };
	}

	public class AudioSource : Behaviour
	{
		bool _playing, _paused;
		float _start, _offset, _pausedAt;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool bypassEffects { get; set; }
		/// <summary>The clips PlayOneShot was given, in order.</summary>
		public System.Collections.Generic.List<AudioClip> oneShots { get; } = new System.Collections.Generic.List<AudioClip>();

		float Elapsed => _paused ? _pausedAt : _offset + (Time.unscaledTime - _start) * pitch;
		public bool isPlaying => _playing && !_paused && clip != null && (loop || Elapsed < clip.length);
		public float time
		{
			get { if (!_playing || clip == null) return 0f; float e = Elapsed; float len = clip.length; return len <= 0f ? 0f : loop ? e % len : Mathf.Min(e, len); }
			set { _offset = value; _start = Time.unscaledTime; if (_paused) _pausedAt = value; }
		}
		public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set { if (clip != null) time = (float)value / clip.frequency; } }

		public void Play() { _playing = true; _paused = false; _offset = 0f; _start = Time.unscaledTime; }
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) { Play(); _offset = -delay * pitch; }
		public void PlayScheduled(double time) => Play();
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
		public void Stop() { _playing = false; _paused = false; }
		public void Pause() { if (_playing && !_paused) { _pausedAt = Elapsed; _paused = true; } }
		public void UnPause() { if (_paused) { _offset = _pausedAt; _start = Time.unscaledTime; _paused = false; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
