/*
 * Hides the object tagged PauseGame if there is one, then passes the scene name to the
 * SceneChangingManager on the object tagged LoaderManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneScript : MonoBehaviour
{
    
    private GameObject _loaderManager;
    

    public void ChangeScene(string sceneName)
    {
        var pauseObject = GameObject.FindGameObjectWithTag("PauseGame");
        pauseObject?.SetActive(false);
        
        var loaderManager = GameObject.FindGameObjectWithTag("LoaderManager");
        var loader = loaderManager.GetComponent<SceneChangingManager>();
        
        loader.LoadScene(sceneName);
        
        
    }
}
