/*
 * Spawns an enemy that splits into left and right duplicates through the spawner unless the
 * destroyer removed it.
 */
using UnityEngine;

public class EnemySplitter : Enemy
{
    [SerializeField] private GameObject duplicatePrefabR;
    [SerializeField] private GameObject duplicatePrefabL;

    public override void DestroySelf(bool byDestroyer)
    {
        // Duplicates appear only for a byDestroyer of false. They are spawned before the base
        // cleanup runs, from this transform.
        if(!byDestroyer)
        {
            Duplicate();
        }

        base.DestroySelf(byDestroyer);
    }

    private void Duplicate()
    {
       enemiesSpawner.SpawnSpliterDuplicates(duplicatePrefabL, duplicatePrefabR, this.transform);
    }
}
