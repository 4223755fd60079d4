using System.Collections;
using UnityEngine;

public class Timer : MonoBehaviour
{

    bool timerActive;
    bool timerFinished;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The object switches itself off about 20 scaled seconds after it is enabled. Deactivating
        // it also stops its coroutines.
        timerActive = gameObject.activeSelf;

        if (timerActive)
        {
            ActivateTimer();
        }

        if (timerFinished)
        {
            gameObject.SetActive(false);
            timerFinished = false;
        }
    }

    public void ActivateTimer()
    {
        StartCoroutine(StartTimer());
    }

    public IEnumerator StartTimer()
    {
        // This uses scaled time, so the wait holds while the game is paused at time scale 0.
        yield return new WaitForSeconds(20);
        timerActive = false;
        timerFinished = true;
    }  
}
