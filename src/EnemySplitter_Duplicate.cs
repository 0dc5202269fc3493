using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Piece of a split enemy that slides sideways to target while keeping its own depth.
/// </summary>
public class EnemySplitter_Duplicate : Enemy
{
    [SerializeField] private ParticleSystem chunks;
    /// <summary>
    /// Lerp factor per second; each frame covers this times deltaTime of the remaining gap, so
    /// movement slows as the piece nears the target.
    /// </summary>
    [SerializeField] private float laneSwitchSpeed = 7;
    public Vector3 target;

    public override void OnSpawn()
    {
        if (respawns > 0)
        {
            StartCoroutine(LaneSwitch());
        }

        base.OnSpawn();
    }

    public override void Start()
	{
        StartCoroutine(LaneSwitch());
        // A respawn does not run Start again, so the 0.65 shrink is applied once only.
        transform.localScale *= 0.65f;

        base.Start();
    }

    IEnumerator LaneSwitch()
    {
        // Waits a frame so the spawner can set target before it is read.
        yield return null;
		
        while((new Vector3(target.x, target.y, transform.position.z) - transform.position).magnitude > 0.01f)
		{
            transform.position = Vector3.Lerp(transform.position, new Vector3(target.x, target.y, transform.position.z), laneSwitchSpeed * Time.deltaTime);
            yield return null;
		}

		// Snaps to the target exactly once the remaining gap is under 0.01.
		transform.position = new Vector3(target.x, target.y, transform.position.z);
		 
		yield return new WaitForSeconds(0.2f);
		chunks.Stop();
    }
}
