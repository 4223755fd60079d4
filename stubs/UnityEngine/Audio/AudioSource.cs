// Stand-in for UnityEngine (AudioSource): holds clip/volume/loop/pitch; Play sets isPlaying, which ends after clip.length. No sound.
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private float _volume = 1f;
        private float _elapsed;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            _elapsed = 0f;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            _elapsed = 0f;
        }

        /// <summary>Fire-and-forget in Unity; does not change clip or isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        // Called by the engine loop each frame. Sound runs in real time, unaffected by timeScale.
        private void Update()
        {
            if (!isPlaying || loop || clip == null || clip.length <= 0f) return;
            _elapsed += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (_elapsed >= clip.length) Stop();
        }
    }
}
