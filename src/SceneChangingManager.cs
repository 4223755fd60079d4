/*
 * Shows a loading screen, starts loading the scene asynchronously with activation held back, and
 * fills the progress bar in random steps every 100 ms until it reaches 0.9. It then waits until
 * the real load also reports 0.9, unloads the active scene, lets the new one activate, hides the
 * loading screen and sets timeScale to 1.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneChangingManager : MonoBehaviour
{
    [SerializeField] private Slider progressBar;
    
    public GameObject[] toHide;

    public GameObject toShow;
    
    public async void LoadScene(string sceneName)
    {

        
        foreach (var o in toHide)
        {
            if (o != null)
                o.SetActive(false);
        }
        

        toShow.SetActive(true);
        
        gameObject.SetActive(true);
        
        progressBar.value = 0;
        
        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(sceneName);
        loadOperation.allowSceneActivation = false;


        
        
        float progress = 0;
        
        float fakeProgress = 0;
        
        progressBar.value = 0;

        do
        {
            await Task.Delay(100);
            // Each step adds 0.01 to 0.10, so reaching 0.9 takes at least 9 and at most 90 waits
            // of about 100 ms.
            fakeProgress += Random.Range(0.01f, 0.10f);
            progressBar.value = fakeProgress;
            
        } while (fakeProgress < 0.9f);
        
        // While activation is held back, progress stops at 0.9, not 1. Each check waits a frame, so
        // the load goes on meanwhile.
        do
        {
            await Task.Yield();
            progress = loadOperation.progress;
            
        } while (progress < 0.9f);

        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
        

        loadOperation.allowSceneActivation = true;

        toShow.SetActive(false);

        Time.timeScale = 1;
    }
    
}
