/*
 * Plays one of the assigned hurt clips, picked at random, at this object's position with volume
 * 0.6 whenever a collider tagged Bullet enters its 2D trigger.
 */
using Managers;
using UnityEngine;
using yaSingleton;

public class GetHit : MonoBehaviour
{
    public AudioSource[] GracieHurtAudio;

    private int pickRandomClip()
    {
        return Random.Range(0, GracieHurtAudio.Length);
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Bullet")
        {
            Singleton<AudioManager>.Instance.Play(GracieHurtAudio[pickRandomClip()].clip, transform, 0.6f);
        }
    }
}
