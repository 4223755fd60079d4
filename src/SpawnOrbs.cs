using UnityEngine;

public class SpawnOrbs : MonoBehaviour
{
    // Array of orb prefabs with different colors
    public GameObject[] orbPrefabs;

    // Function to spawn three random orbs at a given position
    public void SpawnRandomOrbs(Vector3 position)
    {
        // Ensure there are enough prefabs to spawn
        if (orbPrefabs.Length < 3)
        {
            // With fewer than three prefabs nothing is spawned.
            return;
        }

        // Shuffle the array to ensure random selection
        ShuffleOrbPrefabs();

        // Spawn three orbs
        for (int i = 0; i < 3; i++)
        {
            // Instantiate the orb prefab at the calculated position, i steps up the diagonal
            // from the given one
            Instantiate(orbPrefabs[i], position + new Vector3(i, i, 0), Quaternion.identity);
        }
    }

    // Shuffle the orb prefabs array
    void ShuffleOrbPrefabs()
    {
        // Fisher–Yates shuffle in place, so the new order carries into later calls; the integer
        // Random.Range excludes its max, hence n + 1.
        int n = orbPrefabs.Length;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            GameObject value = orbPrefabs[k];
            orbPrefabs[k] = orbPrefabs[n];
            orbPrefabs[n] = value;
        }
    }
}
