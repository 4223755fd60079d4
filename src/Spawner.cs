/*
 * Spawns one enemy at Start. The enemy is picked by weight, with entries matching favouredEmotion
 * boosted, and is given its entry's emotion. It is placed outside the bounds of the first child
 * collider, in a random direction. Each Update deactivates this spawner once that enemy has been
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using EmotionNS;

public class Spawner : MonoBehaviour
{
    public Emotion favouredEmotion;
    public List<GameObject> enemyPool;

    public List<SpawnableEntity> SpawnableEntities;

    private GameObject currentEnemy;

    void Start()
    {
        SpawnEnemy();
    }

    void Update()
    {
        CheckIfEnemyIsDead();
    }

    private void SpawnEnemy()
    {
        SpawnableEntity spawnEntity = SelectEnemyBasedOnEmotion();
        currentEnemy = Instantiate(spawnEntity.prefab);
        currentEnemy.transform.SetParent(transform);
        currentEnemy.GetComponent<BaseEnemyEntity>().CurrentEmotion = spawnEntity.emotion;


        // Searches this object first and then its children, which now include the new enemy.
        Collider2D collider = GetComponentInChildren<Collider2D>();

        Vector3 center = collider.bounds.center;
        Vector3 extents = collider.bounds.extents;

        Vector3 spawnPosition = currentEnemy.transform.position;

        int randAngle = Random.Range(0, 360);

        Vector2 offsetDirection = new Vector2(Mathf.Cos(randAngle), Mathf.Sin(randAngle)).normalized;

        // Distance from the centre is both half-extents plus 5. Half-extents of 2 and 3 put the
        // enemy 10 units from the centre.
        float offsetMagnitude = extents.x + extents.y + 5;

        spawnPosition = center + (Vector3)(offsetDirection * offsetMagnitude);

        currentEnemy.transform.position = spawnPosition;
    }

    private SpawnableEntity SelectEnemyBasedOnEmotion()
    {
        int totalWeight = 0;
        foreach (SpawnableEntity entity in SpawnableEntities)
        {
            if(entity.emotion == favouredEmotion)
            {
                // Adds 10 to each favoured entry's stored weight. With weights 3 and 5 and the
                // second entry favoured, the roll covers 0–17 and picks the second entry for 3–17.
                entity.weight += 10;
            }

        }
        foreach (SpawnableEntity entity in SpawnableEntities)
        {
            totalWeight += entity.weight;


        }

        int randomWeight = Random.Range(0, totalWeight);

        // This walks the cumulative weights. With weights 3 and 5 (total 8), rolls 0–2 pick the
        // first entry and 3–7 the second.
        foreach (SpawnableEntity entity in SpawnableEntities)
        {
            if(randomWeight < entity.weight)
            {
                return entity;
            }

            randomWeight -= entity.weight;
        }

        // Reached when the list is empty or every weight is zero.
        return null;
    }

    private void CheckIfEnemyIsDead()
    {
        if(currentEnemy == null)
        {
            gameObject.SetActive(false);
        }
    }


}
