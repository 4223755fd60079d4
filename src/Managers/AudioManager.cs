using UnityEngine;
using yaSingleton;

namespace Managers
{
    /// <summary>
    /// Plays one-shot sounds that belong to no scene object.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// Plays the clip once on a new object at the position of at, not parented to it, so the
        /// sound outlives its caller (a picked-up pack) and destroying it (the "RunningAudio" tag)
        /// never destroys the caller. The object is destroyed when the clip ends, after
        /// clip.length / |pitch| seconds.
        /// </summary>
        public AudioSource Play(AudioClip clip, Transform at, float volume = 1f, float pitch = 1f)
        {
            GameObject obj = new GameObject(clip ? "Audio " + clip.name : "Audio");
            obj.transform.position = at.position;

            AudioSource source = obj.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.pitch = pitch;
            source.Play();

            float length = clip ? clip.length : 0f;
            // At pitch 0 the clip would never end; the object then lasts the clip's plain length.
            float speed = Mathf.Abs(pitch);
            float lifetime = speed > 0f ? length / speed : length;
            // The object's own timer, in unscaled time as sound plays on while the game is paused.
            obj.AddComponent<TimerManager>().SetTimeout(() => Destroy(obj), lifetime, TimeProcessMode.UNSCALED);
            return source;
        }
    }
}
