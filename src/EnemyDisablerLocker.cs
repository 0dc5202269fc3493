/*
 * Once activated by its enemy, a lane locker that moves along z on a curve, spins faster and
 * faster, and sphere-casts each frame to hit the player once for 1 damage. It counts beat1 events,
 * and on the fourth beat it stops its particles, shrinks and destroys itself after 1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyDisablerLocker : MonoBehaviour
{
    [Header("From Parent")]
    public Transform[] grid;
    public int deathLane;
    [Header("Own")]

    [SerializeField] private float rayRadious = 0.25f;
    [SerializeField] private float rayLength = 1.5f;
    [SerializeField] private AnimationCurve translationAnimationCurve;
    [SerializeField] private float translationDuration;
    [SerializeField] private float rotationAcceleration;
    [SerializeField] private float rotationMaxSpeed;
    [SerializeField] private LayerMask playerShipLayerMask;

    [SerializeField] private ParticleSystem[] particles;
    [SerializeField] private TrailRenderer[] trails;
    private bool hitscaning;

    /// <summary>
    /// Beats counted since Activate.
    /// </summary>
    private int beatCounter;

    public void Activate()
    {
        GameManager.beat1 += new Beat(BeatCounter);
        StartCoroutine(MoveToZValue());
        StartCoroutine(Rotation());
        hitscaning = true;
    }

    public void BeatCounter()
    {
        beatCounter += 1;
        // Beats 1 to 3 do nothing; the fourth destroys the locker and unsubscribes it.
        if(beatCounter > 3)
        {
            DestroySelf();
            GameManager.beat1 -= new Beat(BeatCounter);
            hitscaning = false;
        }
    }

    void LateUpdate()
    {
        if (hitscaning)
        {
            // The cast starts 2 units behind the locker and runs 1.5 units toward +z, so it sweeps
            // the stretch just behind it.
            Vector3 checkPos = new Vector3(transform.position.x, transform.position.y, transform.position.z - 2f);
            if (Physics.SphereCast(checkPos, rayRadious, Vector3.forward,out RaycastHit hit, rayLength, playerShipLayerMask))
            {
                if (hit.collider.CompareTag("Player"))
                {
                    hit.collider.GetComponent<PlayerShip>().Hit(1);
                    // Cleared after one hit, so each activation damages the player at most once.
                    hitscaning = false;
                }
            }
        }
    }
    IEnumerator MoveToZValue()
    {
        float counter = 0;
        float initialZ = transform.position.z;
        while(counter < translationDuration)
        {
            counter += Time.deltaTime;
            // The curve scales the starting depth: with initialZ 10, a curve value of 0.4 at half
            // time puts z at 4.
            float newZ =  translationAnimationCurve.Evaluate(counter / translationDuration) * initialZ;
            transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
            yield return null;
        }
        yield return null;
    }

    IEnumerator Rotation()
    {
        float rotationSpeed = 0;
        while (true)
        {
            // Speed grows by rotationAcceleration on each resume, up to rotationMaxSpeed, and is
            // not scaled by time.
            rotationSpeed += rotationAcceleration;
            if(rotationSpeed >= rotationMaxSpeed)
            {
                rotationSpeed = rotationMaxSpeed;
            }
            transform.Rotate(0, 0, rotationSpeed);
            yield return new WaitForSeconds(.00001f);
        }
    }

    private void DestroySelf()
    {
        foreach(ParticleSystem part in particles)
        {
            part.Stop();
        }
        foreach(TrailRenderer trail in trails)
        {
            trail.time = .1f;
        }
        // Matches the 1 s shrink duration below.
        Destroy(gameObject, 1);
        StartCoroutine(DestroySelfAnimation(1));
    }
    IEnumerator DestroySelfAnimation(float duration)
    {
        float counter = 0;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            // Each frame multiplies the current scale, so the shrink compounds: at t = 0.5 the
            // scale halves on top of the earlier reductions.
            transform.localScale = new Vector3((1 - (counter)/duration) * transform.localScale.x, (1 - (counter)/duration) * transform.localScale.y, (1 - (counter)/duration) * transform.localScale.z);
            yield return null;
        }
        yield return null;
    }
}
