/*
 * Fires the "Start" trigger on the assigned Animator once, at Start.
 */
using UnityEngine;

public class FadeIn : MonoBehaviour
{

    public Animator haveFun;
    void Start()
    {
        haveFun.SetTrigger("Start");
    }

}
