using UnityEngine;

public class AudioOverlapPlayer : MonoBehaviour
{
    /// <summary>
    /// -1 means idle. A clip index set here plays once on the next Update. The fraction is
    /// truncated, so 1.7 plays clip 1 and -0.5 plays clip 0.
    /// </summary>
    public float soundToPlay = -1;
    public AudioClip[] audioClip;
    AudioSource audio;
    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (soundToPlay > -1) {
            PlaySound((int)soundToPlay, 1f);
            soundToPlay = -1;
        }
    }

    private void PlaySound(int clipIndex, float volumeScale)
    {
        // clipIndex must be a valid index into audioClip.
        audio.PlayOneShot(audioClip[clipIndex], volumeScale);
    }
}
