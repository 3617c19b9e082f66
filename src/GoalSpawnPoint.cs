/*
 * Spawns a single goal item at spawnPoint when asked, shows the marker model and hands on the
 * collection callback. Any later call does nothing.
 */
using System;
using UnityEngine;

public class GoalSpawnPoint : MonoBehaviour
{
    public GameObject goalItem;
    public GameObject spawnPoint;
    public GameObject model;

    private bool spawned;

    private void Awake()
    {
        spawned = false;
        model.SetActive(false);
    }


    public void SpawnGoalItem(Action callback)
    {
        if (spawned)
        {
            return;
        }

        spawned = true;
        model.SetActive(true);
        Instantiate(goalItem, spawnPoint.transform.position, Quaternion.identity)
            .GetComponent<GoalItem>().SetCallback(callback);
    }
}
