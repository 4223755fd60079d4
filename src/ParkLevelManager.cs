/*
 * Starts a new run by clearing the saved room outcomes, unlock flags and counters. It then lets
 * the player leave for the credits only after the ava and gracie dialogue triggers have both
 * fired.
 */
using UnityEngine;
using SignalBusNS;
using Cinemachine;
using UnityEngine.SceneManagement;


public class ParkLevelManager : MonoBehaviour
{
    public GameObject ava;
    public GameObject gracie;
    private bool swapScene = false;

    // Start is called before the first frame update
    void Start()
    {
        

        // Empty outcomes mean later levels restore no room emotion, and the SetEmo scripts fall
        // back to NEUTRAL.
        PlayerPrefs.SetString("Room1", "");
        PlayerPrefs.SetString("Room2", "");
        PlayerPrefs.SetString("emotionsInfinite", "");
       
        PlayerPrefs.SetString("spUse", "");
        PlayerPrefs.SetString("hpUse","");
        PlayerPrefs.SetString("infiniteEmotions","");
        PlayerPrefs.SetString("joyUnlocked", "");
        PlayerPrefs.SetString("angerUnlocked", "");
        PlayerPrefs.SetString("fearUnlocked", "");
        PlayerPrefs.SetString("sadUnlocked", "");
        PlayerPrefs.SetFloat("difficulty", 1.0f);
        PlayerPrefs.SetInt("anger",0);
        PlayerPrefs.SetInt("joy", 0);
        PlayerPrefs.SetInt("sad", 0);
        PlayerPrefs.SetInt("fear", 0);
        ava.GetComponent<DialogueTrigger>();
        gracie.GetComponent<DialogueTrigger>();
    }

    void Update() {
        if(ava.GetComponent<DialogueTrigger>().isTriggered && gracie.GetComponent<DialogueTrigger>().isTriggered) {
            // Never reset, so the exit stays open once both dialogues have run.
            swapScene = true;
        }
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        Debug.Log(other.name);
        // Needs a 2D trigger collider on this object; any other entrant is only logged.
        if(other.CompareTag("Player") && swapScene) {
            Debug.Log("Swapping Scenes");
            GameObject loader = GameObject.FindGameObjectWithTag("LoaderManager");
            SceneChangingManager sceneChangingManager = loader.GetComponent<SceneChangingManager>();
            sceneChangingManager.LoadScene("Credits");
        }
    }

}
