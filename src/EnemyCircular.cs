/*
 * An enemy that hops between lanes on the beat. Lanes are 1-based indices into the spawner's grid.
 * Beats alternate between two steps: one picks the next lane through UpdatePreviewLane, the next
 * commits it through UpdateMainLane, but only when no enemy overlaps the preview sphere. If an
 * enemy does overlap it, the commit is retried on the next beat. FixedUpdate eases the enemy
 * toward its lane and the sphere toward the preview lane, and the line renderer joins the center
 * to the sphere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCircular : Enemy
{
    [SerializeField] protected Animator anim;
    [SerializeField] protected LineRenderer lineRend;
    [SerializeField] protected LayerMask enemiesLayerMask;
    [SerializeField] protected Transform center, previewSphere;
    [SerializeField] protected float laneChangeSpd;

    protected Transform[] grid;
    /// <summary>
    /// False means the next beat picks a preview lane; true means it tries to move to it.
    /// </summary>
    protected bool state;
    protected int previewLane = 5;
    public override void OnSpawn()
    {
        if (respawns > 0)
        {

        }
        StartCoroutine(OnSpawnCoroutine());
        base.OnSpawn();
    }

    public override void Start()
    {
        grid = enemiesSpawner.grid;
        base.Start();
    }
    IEnumerator OnSpawnCoroutine()
    {
        yield return null;
        SuscribeChangeLane();
        state = false;
        previewLane = lane;
        // Detached so the sphere can move independently; DestroySelf parents it back.
        previewSphere.SetParent(null);
        previewSphere.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - .2f);
        // Runs the first step at once, so a preview lane is chosen at spawn rather than on the
        // next beat.
        UpdateState();
    }
    void SuscribeChangeLane()
    {
        if (gameObject.activeSelf)
        {
            GameManager.beat1 += new Beat(UpdateState);
        }
    }

    private void FixedUpdate()
    {
        Vector3 gridPos = new Vector3(grid[lane - 1].position.x, grid[lane - 1].position.y, transform.position.z);
        // Within 0.05 units the enemy snaps to its lane. Otherwise it closes a laneChangeSpd
        // fraction of the gap each step: 0.2 closes 20%. Depth is left to the rigidbody velocity.
        if ((gridPos - transform.position).magnitude > .05f)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(gridPos.x, gridPos.y, transform.position.z), laneChangeSpd);
        }
        else
        {
            transform.position = gridPos;
        }

        // The preview target sits 0.2 above the lane center, at the enemy's depth.
        Vector3 previewPos = new Vector3(grid[previewLane - 1].position.x, grid[previewLane - 1].position.y + .2f, transform.position.z);
        if ((previewPos - previewSphere.position).magnitude > .05f)
        {
            previewSphere.position = Vector3.Lerp(new Vector3(previewSphere.position.x, previewSphere.position.y, transform.position.z - .2f), new Vector3(previewPos.x, previewPos.y, transform.position.z), laneChangeSpd);
        }
        else
        {
            previewSphere.position = previewPos;
        }
        lineRend.SetPosition(0, center.position);
        lineRend.SetPosition(1, previewSphere.position);
    }

    void UpdateState()
    {
        if (gameObject.activeSelf)
        {
            if (!state)
            {
                state = !state;
                UpdatePreviewLane();
            }
            else
            {
                // If the spot is blocked, state stays true and the move is retried on the next
                // beat.
                if (CheckPreviewLane())
                {
                    state = !state;
                    UpdateMainLane();
                }
            }
        }
        else
        {
            // An inactive enemy drops its own beat subscription.
            GameManager.beat1 -= new Beat(UpdateState);
        }
    }
    public virtual void UpdateMainLane()
    {

    }
    public virtual void UpdatePreviewLane()
    {

    }
    public bool CheckPreviewLane()
    {
        // Any collider in enemiesLayerMask within 0.3 of the sphere blocks the move.
        Collider[] enemiesInSphere = Physics.OverlapSphere(new Vector3(previewSphere.position.x, previewSphere.position.y, previewSphere.position.z), .3f, enemiesLayerMask);
        if (enemiesInSphere.Length > 0)
        {
            return false;
        }
        return true;
    }

    public override void DestroySelf(bool byDestroyer)
    {
        {
            // Returns the sphere to the enemy and parents it, so it travels with the pooled
            // object.
            previewSphere.position = transform.position;
            previewSphere.SetParent(transform);
            GameManager.beat1 -= new Beat(UpdateState);
            base.DestroySelf(byDestroyer);
        }
    }
}
