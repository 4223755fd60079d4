using UnityEngine;
using UnityEngine.SceneManagement;

public class SkipToNextScene : MonoBehaviour
{

    public GameObject[] toHide;
    public GameObject loading;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    void Update()
    {
        // F7 shows the loading view and hides the listed objects, skipping null entries, before it
        // loads "AvaPart1" directly.
        if (Input.GetKeyDown(KeyCode.F7))
        {
            loading.SetActive(true);
            foreach (GameObject objectToHide in toHide)
            {
                if (objectToHide != null)
                {
                    objectToHide.SetActive(false);
                }
            }
            SceneManager.LoadScene("AvaPart1");
        }
        
    }
}
