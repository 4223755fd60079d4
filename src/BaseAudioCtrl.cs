using System.Collections.Generic;
using EntitiesNS;
using UnityEngine;

/// <summary>
/// Plays an entity's sounds by key ("hurt", "die", "attack", ...). Each PlayAudio gets its own
/// AudioSource on this object, so sounds may overlap; finished ones are removed by
/// CheckAudioSources.
/// </summary>
public class BaseAudioCtrl : MonoBehaviour
{
    [System.Serializable]
    public class AudioEntry
    {
        public string key;
        public List<AudioClip> clips = new List<AudioClip>();
    }

    public Entity entity;

    /// <summary>
    /// The clips under each key, set in the inspector.
    /// </summary>
    public List<AudioEntry> audioClips = new List<AudioEntry>();

    protected List<AudioSource> sources = new List<AudioSource>();

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        CheckAudioSources();
    }

    /// <summary>
    /// Destroys the sources made by PlayAudio that have stopped playing.
    /// </summary>
    protected void CheckAudioSources()
    {
        foreach (AudioSource source in sources.ToArray())
        {
            if (!source || !source.isPlaying)
            {
                sources.Remove(source);
                if (source)
                {
                    Destroy(source);
                }
            }
        }
    }

    /// <summary>
    /// Plays clip index of the key, or a random one of its clips when index is -1 (or out of
    /// range). Always returns a source, also for a key without clips (which then does not play),
    /// since callers set loop and volume on it. The bool is the source's loop flag: the callers
    /// that pass it pass false and still clear loop themselves.
    /// </summary>
    public AudioSource PlayAudio(string key, int index = -1, bool loop = false)
    {
        AudioEntry entry = audioClips.Find(e => e.key == key);
        AudioClip clip = null;
        if (entry != null && entry.clips.Count > 0)
        {
            bool inRange = index >= 0 && index < entry.clips.Count;
            clip = entry.clips[inRange ? index : Random.Range(0, entry.clips.Count)];
        }

        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.Play();
        sources.Add(source);
        return source;
    }

    public void StopAudio(AudioSource source)
    {
        if (!source)
        {
            return;
        }
        source.Stop();
        if (sources.Remove(source))
        {
            Destroy(source);
        }
    }
}
