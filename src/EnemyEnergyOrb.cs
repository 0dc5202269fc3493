/*
 * An enemy that ignores hits and, on touching the player, destroys itself without dealing damage;
 * as a non-destroyer death it still gets debris, sound and score.
 */
using UnityEngine;

public class EnemyEnergyOrb : Enemy
{
    public override void OnSpawn()
    {
        if (respawns > 0)
        {
        }
        base.OnSpawn();
    }
    public override void Start()
    {
        base.Start();
    }

    public override void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            DestroySelf(false);
        }
    }

    public override void Hit(float damage)
    {

    }

    public override void DestroySelf(bool byDestroyer)
    {
        base.DestroySelf(byDestroyer);
    }
}
