/*
 * Keeps a queue of inactive copies of afterImagePrefab, parented under this object, for
 * SpriteAfterImage to reuse. Start fills it with poolSize copies, PopFromPool activates and
 * returns the oldest copy, and PushToPool deactivates a copy and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class AfterImagePool : MonoBehaviour
{
    protected Queue<GameObject> objectQueue = new Queue<GameObject>();
    public GameObject afterImagePrefab;
    public int poolSize = 5;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    private void Start()
    {
        GrowPool();
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void GrowPool()
    {
        AddToPool(poolSize);
    }

    public void AddToPool(int amt)
    {
        for (int i = 0; i < amt; i++)
        {
            var instance = Instantiate(afterImagePrefab);
            SpriteAfterImage afterImage = instance.GetComponent<SpriteAfterImage>();
            if(afterImage)
            {
                // Gives the after-image this pool, so it can return itself through PushToPool when
                // its fade ends.
                afterImage.pool = this;
            }
            instance.transform.SetParent(transform);
            PushToPool(instance);
        }
    }

    public void PushToPool(GameObject inst)
    {
        objectQueue.Enqueue(inst);
        inst.SetActive(false);
    }

    public GameObject PopFromPool()
    {
        // An empty queue grows by another poolSize copies before dequeuing. With poolSize 0
        // nothing is added, and Dequeue throws on the empty queue.
        if (objectQueue.Count <= 0)
        {
            GrowPool();
        }
        GameObject popped = objectQueue.Dequeue();
        popped.SetActive(true);
        return popped;
    }
}
