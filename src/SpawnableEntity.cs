/*
 * One weighted spawn option: the prefab, the emotion given to it and its weight.
 */
using UnityEngine;
using EmotionNS;

[System.Serializable]
public class SpawnableEntity
{
    public Emotion emotion;
    public int weight;
    public GameObject prefab;
}
