/*
 * A pooled hit-scan laser. On each use it sweeps a sphere along world +Z against the enemy layer
 * mask, damages an enemy-tagged collider if one is hit, and draws a two-point beam whose width
 * follows an animation curve. When the animation ends, the object deactivates itself. Start
 * handles the first use and OnSpawn the later ones; both reset the width and the hit flag before
 * calling HitScan.
 */
using UnityEngine;
using System.Collections;

public class Laser : MonoBehaviour, IPooleable
{
    [Header("Dependencies")]
    [SerializeField] private LayerMask enemiesLayerMask;
    [SerializeField] private GameObject laserHitParticles;
    [SerializeField] private Material particleMat;
    [SerializeField] private LineRenderer lr;

    [Header("Variables")]
    [SerializeField] private AnimationCurve laserWidthAnim;
    [SerializeField] private float laserWidthAnimDuration;
    [SerializeField] private float damage;
    [SerializeField] private float rayCastLengthForward = 4;
    [SerializeField] private float rayCastLengthBackward = 4;
    [SerializeField] private float rayCastRadius = .3f;

    /// <summary>
    /// Counts OnSpawn calls. It is read only to tell the first spawn from later ones.
    /// </summary>
    private float respawns;

    /// <summary>
    /// Set by Hit so one scan damages at most once. Cleared before every scan.
    /// </summary>
    private bool hittedSomething;

    public virtual void OnSpawn()
    {
        // The first spawn is skipped because Start, which runs after it, does the scan for that
        // use.
        if (respawns > 0)
        {
            lr.widthMultiplier = 0f;
            hittedSomething = false;
            HitScan();
        }
        respawns++;
    }

    public virtual void Start()
    {
        lr.widthMultiplier = 0f;
        hittedSomething = false;
        HitScan();
    }

    public void HitScan()
    {
        // The sweep starts rayCastLengthBackward behind the laser and runs the sum of both
        // lengths. For example, z = 10 with both lengths at 4 sweeps from z = 6 to z = 14.
        Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z-rayCastLengthBackward);
        if (Physics.SphereCast(pos, rayCastRadius, Vector3.forward, out RaycastHit hit, rayCastLengthBackward+rayCastLengthForward, enemiesLayerMask))
        {
            Hit(hit.collider);
            // The beam is drawn to the collider's transform position, not to the hit point.
            StartCoroutine(Animation(hit.collider.transform.position));
        }
        else
        {
            StartCoroutine(Animation(null));
        }
    }

    private IEnumerator Animation(Vector3? enemyPos)
    {
        Vector3 origin = transform.position;
        Vector3 end;
        if (enemyPos != null)
        {
            // Only z comes from the enemy, so the beam stays parallel to the Z axis at the laser's
            // x and y.
            end = new Vector3(origin.x, origin.y, ((Vector3)enemyPos).z);
        }
        else
        {
            // With no hit the beam ends rayCastLengthForward ahead of the origin.
            end = new Vector3(origin.x, origin.y, origin.z + rayCastLengthForward);
        }
        Vector3[] positions = new Vector3[2] { origin, end };

        lr.SetPositions(positions);
        lr.widthMultiplier = 0f;

        float counter = 0f;
        // The elapsed time is normalised to counter / duration. With a duration of zero the loop
        // never runs and the width stays 0.
        while (counter < laserWidthAnimDuration)
        {
            counter += Time.deltaTime;
            lr.widthMultiplier = laserWidthAnim.Evaluate(counter / laserWidthAnimDuration);
            yield return null;
        }
        yield return null;
        // Deactivation leaves the object inactive until its next OnSpawn.
        DestroySelf();
    }

    private void Hit(Collider col)
    {
        if (col.CompareTag("Enemy") && !hittedSomething)
        {
            hittedSomething = true;
            // Particles are placed half a unit toward -Z from the enemy's centre.
            Vector3 particlesPos = new Vector3(col.transform.position.x, col.transform.position.y, col.transform.position.z - .5f);
            #region tail particles
            GameObject par = Instantiate(laserHitParticles, particlesPos, Quaternion.identity);
            par.GetComponentInChildren<ParticleSystemRenderer>().material = particleMat;
            // Parented so they follow the enemy, and destroyed after 2 seconds.
            par.transform.parent = col.transform;
            Destroy(par, 2f);
            #endregion

            // The tagged collider is expected to carry an Enemy component. The particle transform
            // is added to its stickedStuff before damage is applied.
            Enemy enemy = col.GetComponent<Enemy>();
            enemy.stickedStuff.Add(par.transform);
            enemy.Hit(damage);
        }
    }

    private void DestroySelf()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }
}
