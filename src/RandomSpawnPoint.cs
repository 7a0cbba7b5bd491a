/*
 * On start, hides every spawn point. Then, unless the stop conditions are satisfied, it activates
 * one spawn point chosen at random.
 */
using System;
using UnityEngine;

public class RandomSpawnPoint : MonoBehaviour
{
    [SerializeField]
    private Transform[] spawnPoints;

    [SerializeField]
    private Conditions stopConditions;

    [SerializeField]
    private int spawnPointIndex = -1;

    private bool ShouldStop()
    {
        var stop = false;

        if (stopConditions != null)
        {
            stop = stopConditions.IsSatisfied();
        }

        return stop;
    }

    private void Start()
    {
        Array.ForEach(spawnPoints, spawnPoint =>
        {
            spawnPoint.gameObject.SetActive(false);
        });

        if (ShouldStop())
        {
            return;
        }

        spawnPointIndex = -1;
        // Random.Range with int arguments excludes the maximum, so with three points the index is
        // 0, 1 or 2. With no points, the index stays -1.
        if (spawnPoints.Length > 0)
        {
            spawnPointIndex = UnityEngine.Random.Range(0, spawnPoints.Length);
            spawnPoints[spawnPointIndex].gameObject.SetActive(true);
        }
    }
}
