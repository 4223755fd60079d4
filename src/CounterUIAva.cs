/*
 * Each frame shows the classroom level manager's letterCount in the first child's TextMeshPro
 * text.
 */
using TMPro;
using UnityEngine;

public class CounterUIAva : MonoBehaviour
{
    public ClassroomLevelManager levelManager;
    public int counter;

    private void Update()
    {
        counter = levelManager.letterCount;
        transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = counter.ToString();
    }
}
