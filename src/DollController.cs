/*
 * Spawns doll prefabs at shuffled spawn points when the scene starts, keeps a list of the points
 * that hold a doll, and counts collected codes. MoveDoll moves a doll to the first free point.
 * DollLaughed adds one code, shows a counter for two seconds, and sets canEscape once the count
 * reaches the target. Start sets that target from numberOfDollsToSpawn after spawning.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DollController : MonoBehaviour
{
    [SerializeField] private int numberOfDollsToSpawn;
    [SerializeField] private GameObject[] dollPrefabs;
    [SerializeField] private List<Transform> possibleSpawnLocations;
    /// <summary>
    /// Spawn points that currently hold a doll; FindUnoccupiedSpawnPoint checks it by reference,
    /// while MoveDoll removes entries by position.
    /// </summary>
    private List<Transform> occupiedSpawnPoints = new List<Transform>();

    [SerializeField] private TextMeshProUGUI pagesFoundText;
    public bool canEscape;
    public int codesCollected;
    public int numberOfCodesNeeded;

    void Start()
    {
        SpawnDolls();
        // The code target is the serialized doll count, read after SpawnDolls has run.
        numberOfCodesNeeded = numberOfDollsToSpawn;
    }

    private void SpawnDolls()
    {
        if (dollPrefabs == null || possibleSpawnLocations.Count == 0)
        {
            return;
        }

        occupiedSpawnPoints.Clear();

        // After the shuffle, taking the first N entries picks N distinct random points.
        ShuffleSpawnPoints();

        // Stops at whichever is smaller, the doll count or the number of points; for example, 5
        // dolls and 3 points spawn 3 dolls.
        for (int i = 0; i < numberOfDollsToSpawn && i < possibleSpawnLocations.Count; i++)
        {
            Transform spawnLocation = possibleSpawnLocations[i];
            // Prefab i goes to point i, so every index below the spawn count needs a prefab.
            Instantiate(dollPrefabs[i], spawnLocation.position, spawnLocation.rotation);

            occupiedSpawnPoints.Add(spawnLocation);
        }
    }

    private void ShuffleSpawnPoints()
    {
        int n = possibleSpawnLocations.Count;
        while (n > 1)
        {
            n--;
            // Fisher–Yates: k is drawn from 0 to n inclusive, so an entry may stay where it is;
            // with 4 points, n runs 3, 2, 1.
            int k = Random.Range(0, n + 1);
            Transform temp = possibleSpawnLocations[k];
            possibleSpawnLocations[k] = possibleSpawnLocations[n];
            possibleSpawnLocations[n] = temp;
        }
    }

    public void MoveDoll(Transform interactedObjectTransform)
    {
        Transform newSpawnLocation = FindUnoccupiedSpawnPoint();

        if (newSpawnLocation != null)
        {
            // Frees the doll's old point by matching position, because the list holds spawn
            // points, not dolls.
            occupiedSpawnPoints.RemoveAll(spawnPoint => spawnPoint.position == interactedObjectTransform.position);
            interactedObjectTransform.position = newSpawnLocation.position;
            interactedObjectTransform.rotation = newSpawnLocation.rotation;
            occupiedSpawnPoints.Add(newSpawnLocation);
        }
        else
        {
            Debug.LogWarning("No unoccupied spawn points available.");
        }
    }

    private Transform FindUnoccupiedSpawnPoint()
    {
        foreach (Transform spawnLocation in possibleSpawnLocations)
        {
            if (!occupiedSpawnPoints.Contains(spawnLocation))
            {
                return spawnLocation;
            }
        }
        return null;
    }

    public void DollLaughed()
    {
        codesCollected++;
        StartCoroutine(PageFoundPopUp());
        // Exact equality, so canEscape turns on at the call that brings the count up to the
        // target.
        if(codesCollected == numberOfCodesNeeded)
        {
            canEscape = true;
        }
    }

    private IEnumerator PageFoundPopUp()
    {
        pagesFoundText.gameObject.SetActive(true);

        pagesFoundText.text = $"Codes found {codesCollected} / {numberOfCodesNeeded}";

        yield return new WaitForSeconds(2f);

        pagesFoundText.gameObject.SetActive(false);
    }

}
