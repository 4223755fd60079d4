/*
 * Each frame shows the level manager's teddieCount in the first child's TextMeshPro text.
 */
using TMPro;
using UnityEngine;

public class CounterUI : MonoBehaviour
{
    public GracieLevelManager levelManager;
    public int counter;

    private void Update()
    {
        counter = levelManager.teddieCount;
        transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = counter.ToString();
    }
}
