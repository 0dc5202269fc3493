/*
 * Runs one satellite orb of the retractor enemy. It moves between its assigned lane and the
 * retractor's lane, and can only be damaged while extended. The retractor sets grid,
 * enemyRetractor and the lane through Activate. Extend and Retract then run MoveToLane, which
 * scales the orb and sets whether it can be hit. Its DestroySelf removes it from the retractor's
 * list and triggers a retract.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyRetractorOrb : Enemy
{
    [HideInInspector] public EnemyRetractor enemyRetractor;
    [HideInInspector] public Transform[] grid;

    [Header("Enemy Retractor Orb")]

    [SerializeField] private Collider sphereCollider;

    [SerializeField] private AnimationCurve deploymentMovement;
    [SerializeField] private float deploymentDuration;

    private bool canBeHit;
    private int myLane;

    /// <summary>
    /// Leaves the orb unhittable at zero scale with its target lane stored. Nothing moves until
    /// Extend is called.
    /// </summary>
    public void Activate(int laneToMoveTo)
    {
        IsHitteable(false);
        myLane = laneToMoveTo;
        transform.localScale = Vector3.zero;
    }

    public void Extend()
    {
        // Coroutines cannot start on an inactive object, so extend and retract are skipped for an
        // inactive orb.
        if(gameObject.activeSelf)
        {
            StartCoroutine(MoveToLane(myLane, true));
        }
    }

    public void Retract()
    {
        IsHitteable(false);

        if(gameObject.activeSelf)
        {
            StartCoroutine(MoveToLane(enemyRetractor.lane, false));
        }
    }

    IEnumerator MoveToLane(int laneToMoveTo, bool grow)
    {
        float counter = 0f;
        Vector3 initialPos = transform.position;
        // Lanes are 1-based, so lane 3 reads grid[2].
        Vector3 finalPos = grid[laneToMoveTo-1].position;
        Vector3 dir = finalPos - initialPos;

        while(counter < deploymentDuration)
        {
            counter += Time.deltaTime;
            float completion = counter / deploymentDuration;
            // The curve maps time completion in 0 to 1 to the fraction of the path covered. Only x
            // and y are moved, and z is kept as it was.
            Vector3 newPos = initialPos + dir * deploymentMovement.Evaluate(completion);
            transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);

            if(grow)
            {
                transform.localScale = new Vector3(completion, completion, completion);
            }
            else
            {
                transform.localScale = new Vector3(1-(completion), 1-(completion), 1-(completion));
            }

            yield return null;
        }

        if(grow)
        {
            // Becomes hittable only when the full extend has finished, never during the move.
            IsHitteable(true);
        }
        else
        {
            IsHitteable(false);
        }
    }

    void IsHitteable(bool isHitteable)
    {
        if(isHitteable)
        {
            sphereCollider.enabled = true;
            canBeHit = true;
        }
        else
        {
            sphereCollider.enabled = false;
            canBeHit = false;
        }
    }

    public override void Hit(float damage)
    {
        if(canBeHit)
        {
            base.Hit(damage);
        }
    }

    public override void DestroySelf(bool byDestroyer)
    {
        // Removing itself before RetractCores lets the retractor see an empty list and destroy
        // itself once the last orb goes.
        enemyRetractor.orbList.Remove(this);
        enemyRetractor.RetractCores();

        base.DestroySelf(byDestroyer);
    }
}
