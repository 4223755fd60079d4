using UnityEngine;

/// <summary>
/// Puts the player back at a saved position on Start when the HasDied pref is "true".
/// </summary>
public class CheckpointManager : MonoBehaviour
{
    private GameObject player;
   
    public bool HasDied = false;

    float x, y, z; 
    // Start is called before the first frame update
   
    void Start()
    {
        // Needs a scene object named exactly "Player".
        player = GameObject.Find("Player");
   
        if(PlayerPrefs.GetString("HasDied") == "true")
        {
            x = PlayerPrefs.GetFloat("xPosition");
            y = PlayerPrefs.GetFloat("yPosition");
            z = PlayerPrefs.GetFloat("zPosition");
            player.transform.position = new Vector3(x, y, z);

            HasDied = false;
            // Used once: later loads start where their scene puts the player.
            PlayerPrefs.SetString("HasDied", "false");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only sets the flag; the position keys have to be saved elsewhere for the restore to
        // work.
        if(HasDied)
        {
            PlayerPrefs.SetString("HasDied", "true");
        }
    }
}
