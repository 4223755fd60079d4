/*
 * Waits rollingWaitTime seconds (46 by default) on the shared timer, then finds the object tagged
 * LoaderManager and has its SceneChangingManager load the Menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsManager : MonoBehaviour
{
    public float rollingWaitTime = 46.0f;
    private TimerInstance creditsTimer;

    // Start is called before the first frame update
    void Start()
    {
        creditsTimer = GameManager.Timer.SetTimeout(() => {
            GameObject loader = GameObject.FindGameObjectWithTag("LoaderManager");
            SceneChangingManager sceneChangingManager = loader.GetComponent<SceneChangingManager>();
            sceneChangingManager.LoadScene("Menu");
        }, rollingWaitTime);
    }


}
