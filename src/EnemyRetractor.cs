/*
 * Runs a core enemy that spawns two orbs, hides its core while they are out, and retracts them
 * when one is destroyed. The orbs come from SpawnOrbs, which picks their lanes from the enemy's
 * own lane, lights the matching arrow renderers and registers each orb in orbList. Hitting the
 * exposed core while orbs exist hides the core and sends the orbs out to their lanes. Destroying
 * an orb calls back into RetractCores. The core only takes damage once orbList is empty, and the
 * enemy destroys itself when the last orb goes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyRetractor : Enemy
{
    
    [Header("Enemy Retractor")]

    [SerializeField] private Transform orbPrefab;
    [SerializeField] private Transform centralCore;
    [SerializeField] private Collider sphereCollider;
    [SerializeField] private Renderer arrowRight1;
    [SerializeField] private Renderer arrowRight2;
    [SerializeField] private Renderer arrowLeft1;
    [SerializeField] private Renderer arrowLeft2;
    [SerializeField] private Material arrowLit;
    [SerializeField] private Material arrowUnlit;

    /// <summary>
    /// True only while the core is exposed: set by ExposeCentralCore and cleared by
    /// HideCentralCore. Hit ignores every hit while it is false.
    /// </summary>
    private bool isHitteable;
    /// <summary>
    /// Holds the live orbs. An orb removes itself in its own DestroySelf before calling
    /// RetractCores, so an empty list means every orb has been destroyed.
    /// </summary>
    [HideInInspector] public List<EnemyRetractorOrb> orbList = new List<EnemyRetractorOrb>();

    public override void OnSpawn()
    {
        // On a respawn, Start does not run again, so the orbs are spawned again here with the same
        // short delay.
        if(respawns > 0)
        {
            Invoke("SpawnOrbs", 0.1f);
        }

        base.OnSpawn();
    }

    public override void Start()
    {
        // Spawning waits 0.1 s before the orbs read enemiesSpawner.grid and lane.
        Invoke("SpawnOrbs", 0.1f);
        base.Start();
    }

    public override void Hit(float damage)
    {
        // A core hit with orbs still alive does no damage. It hides the core and pushes the orbs
        // out, where each becomes hittable after its move.
        if(isHitteable && orbList.Count > 0)
        {
            StartCoroutine(HideCentralCore());
            ExtendCores();
        }
        else if(isHitteable && orbList.Count <= 0)
        {
            base.Hit(damage);
        }
    }

    private void SpawnOrbs()
    {
        // Starts each spawn from an empty list. This matters on respawn, where SpawnOrbs runs
        // again.
        orbList.Clear();

        StartCoroutine(ExposeCentralCore());
        
        int orb1Lane = 0;
        int orb2Lane = 0;

        UnlitAllLights();

        // Lanes 1, 4 and 7 send the orbs to the next two lane numbers, e.g. lane 4 gives 5 and 6.
        // Lanes 2, 5 and 8 send them to the numbers on either side. Lanes 3, 6 and 9 send them to
        // the two lower numbers.
        if (lane == 1 || lane == 4 || lane == 7) 
        {
            arrowRight1.material = arrowLit;
            arrowRight2.material = arrowLit;

            if (lane == 1)
            {
                orb1Lane = 2; orb2Lane = 3;
            }
            else if (lane == 4)
            {
                orb1Lane = 5; orb2Lane = 6;
            }
            else if (lane == 7)
            {
                orb1Lane = 8; orb2Lane = 9;
            }
        }
        else if(lane == 8 || lane == 5 || lane == 2)
        {
            arrowLeft1.material = arrowLit;
            arrowRight1.material = arrowLit;

            if (lane == 8)
            {
                orb1Lane = 7; orb2Lane = 9;
            }
            else if(lane == 5)
            {
                orb1Lane = 4; orb2Lane = 6;
            }
            else if(lane == 2)
            {
                orb1Lane = 1; orb2Lane = 3;
            }
        }
        else if(lane == 9 || lane == 6 || lane == 3) 
        {
            arrowLeft1.material = arrowLit;
            arrowLeft2.material = arrowLit;

            if (lane == 9)
            {
                orb1Lane = 8; orb2Lane = 7;
            }
            else if (lane == 6)
            {
                orb1Lane = 5; orb2Lane = 4;
            }
            else if (lane == 3)
            {
                orb1Lane = 2; orb2Lane = 1;
            }
        }

        Debug.Log("Orb 1 Lane: " + orb1Lane);
        Debug.Log("Orb 2 Lane: " + orb2Lane);

        // Each orb starts as a child at the core's position. Activate only stores its lane and
        // sets its scale to zero, so it stays invisible until ExtendCores runs.
        for (int i = 0; i < 2; i++)
        {
            Transform newOrb = Instantiate(orbPrefab, transform.position, Quaternion.identity, transform);
            EnemyRetractorOrb orbScript = newOrb.GetComponent<EnemyRetractorOrb>();
            orbScript.grid = enemiesSpawner.grid;
            orbScript.enemyRetractor = this;
            orbScript.enemiesSpawner = enemiesSpawner;
            orbList.Add(orbScript);

            if(i == 0)
            {
                orbScript.Activate(orb1Lane);
            }

            if(i == 1)
            {
                orbScript.Activate(orb2Lane);
            }
        }
    }

    private void UnlitAllLights()
    {
        arrowLeft1.material = arrowUnlit;
        arrowLeft2.material = arrowUnlit;
        arrowRight1.material = arrowUnlit;
        arrowRight2.material = arrowUnlit;
    }

    private void ExtendCores()
    {
        if(orbList.Count > 0)
        {
            foreach(EnemyRetractorOrb orb in orbList)
            {
                orb.Extend();
            }
        }
    }

    public void RetractCores()
    {
        // With orbs left, they are pulled back to the core's lane and the core is exposed again
        // for the next hit. With none left, the enemy ends itself.
        if(orbList.Count > 0)
        {
            foreach (EnemyRetractorOrb orb in orbList)
            {
                orb.Retract();
            }

            StartCoroutine(ExposeCentralCore());
        }
        else
        {
            DestroySelf(false);
        }
    }

    IEnumerator ExposeCentralCore()
    {
        // Turns the collider and the hit flag on first, then grows the core's scale from 0 towards
        // 1 over 0.2 s of frame time.
        sphereCollider.enabled = true;
        isHitteable = true;

        float counter = 0f;
        float duration = 0.2f;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            centralCore.localScale = Vector3.one * (counter / duration);

            yield return null;
        }
    }

    IEnumerator HideCentralCore()
    {
        // Turns off hits at once and shrinks the core from 1 towards 0 over 0.2 s.
        sphereCollider.enabled = false;
        isHitteable = false;

        float counter = 0f;
        float duration = 0.2f;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            centralCore.localScale = Vector3.one * (1 - (counter / duration));

            yield return null;
        }
    }

    public override void DestroySelf(bool byDestroyer)
    {
        // Destroy is used here rather than the orbs' DestroySelf, so no orb calls back into
        // RetractCores and orbList is not changed during this loop.
        foreach(EnemyRetractorOrb orb in orbList)
        {
            Destroy(orb.gameObject);
        }

        base.DestroySelf(byDestroyer);
    }
}
