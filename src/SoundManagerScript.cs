using UnityEngine;

public class SoundManagerScript : MonoBehaviour
{

    public static AudioClip playerHit;
    private static AudioSource audiosrc;
    // Start is called before the first frame update
    void Start()
    {
        playerHit = Resources.Load<AudioClip>("swoosh");
        audiosrc = GetComponent<AudioSource>();

    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Only "hit" plays anything, and only after Start has set audiosrc and playerHit.
    /// </summary>
    public static void PlaySound (string clip)
    {
        if (clip == "hit")
        {
            audiosrc.PlayOneShot(playerHit);
        }
    }
}
