/*
 * An enemy that leaves a lane locker behind when it dies, unless the destroyer caused the death.
 * The locker receives the grid and lane, is activated and detached. A later spawn makes a new
 * child locker if the old one is gone or no longer a child.
 */
using UnityEngine;

public class EnemyDisabler : Enemy
{
    [Header("Enemy Disabler")]
    [SerializeField] private Animator anim;
    [SerializeField] private Transform laneLockerPrefab;
    [SerializeField] private Transform laneLockerCurrent;
    public override void OnSpawn()
    {
        // Later lives make a new locker once the last one was left behind. The first life uses the
        // serialized laneLockerCurrent.
        if (respawns > 0 && (laneLockerCurrent == null || laneLockerCurrent.parent != transform))
        {
            // The new locker is parented to the enemy at its position.
            laneLockerCurrent = Instantiate(laneLockerPrefab, transform.position, Quaternion.identity, transform);
        }
        base.OnSpawn();
    }
    public override void Start()
    {
        base.Start();
    }

    public override void DestroySelf(bool byDestroyer)
    {
        // On a destroyer death the locker stays a child, so the next spawn finds it still parented
        // and reuses it.
        if (!byDestroyer)
        {
            EnemyDisablerLocker locker = laneLockerCurrent.GetComponent<EnemyDisablerLocker>();
            locker.grid = enemiesSpawner.grid;
            locker.deathLane = lane;
            locker.Activate();
            laneLockerCurrent.parent = null;
        }
        base.DestroySelf(byDestroyer);
    }

}
