/*
 * A pooled player projectile. It flies along +z, steers in x and y toward a lane point from the
 * EnemiesSpawner grid, and finds enemies with a sphere cast that spans the z distance travelled
 * since the last check, so fast shots do not pass through targets between frames. A hit damages
 * the Enemy, sticks particles to it and deactivates the projectile. Start initialises the first
 * life, and OnSpawn resets later lives.
 */
using UnityEngine;
using System.Collections;

public class Projectile : MonoBehaviour, IPooleable {
	
	public LayerMask enemiesLayerMask;
	public GameObject laserHitParticles;
	public Material particleMat;
	public TrailRenderer trailRenderer;
	[Space (20)]
	public float laneLockSpeed;
	[Range (0, 2)] public float laneLockDecider;
	public float proyectileSpeed;
	public float proyectileDamage;

	/// <summary>
	/// Counts spawns, so OnSpawn can tell the first spawn, which Start already covers, from reuse.
	/// </summary>
	protected float respawns;

	// Se activa cuando el proyectil sale de la pool.
	// En este caso, he dejado que solo se reseteen los valores a partir del primer spawn,
	// para que no jodan la inicialización en el start.
	public virtual void OnSpawn () {
		if (respawns > 0) {
			hittedSomething = false;
			StartCoroutine (LaneLock (LaneDecider ()));
			// Besides checking for hits at the spawn point, this updates lastZ so the next frame's
			// cast starts from here.
			HitScan ();
			trailRenderer.Clear ();
		}
		respawns++;
	}

	protected bool hittedSomething;

	protected PlayerController pc;
	protected Transform [] grid;

	public virtual void Start () {
		grid = FindObjectOfType<EnemiesSpawner> ().grid;
		pc = FindObjectOfType<PlayerController> ();
		lastZ = 0;
		hittedSomething = false;
		GetComponent <Rigidbody> ().velocity = Vector3.forward * proyectileSpeed;
		StartCoroutine (LaneLock (LaneDecider ()));
	}

	public float rayCastLengthForward = 4;
	public float rayCastLengthBackward = 4;
	public float rayCastRadius = 0.3f;

	public virtual void FixedUpdate () {
		// Leaving the play area at z 80 ends the projectile's life without a hit.
		if (transform.position.z > 80) {
			hittedSomething = true;
			StopAllCoroutines ();
			gameObject.SetActive (false);
		}
	}

	private float lastZ;
	public virtual void LateUpdate () {
		HitScan ();
	}

	public void HitScan () {
		RaycastHit hit;
		float deltaZ = transform.position.z - lastZ;
		// Example: z 10, lastZ 8 and both lengths 4 give an origin at z 4 and a cast length of 4 +
		// 2 + 4 = 10, covering z 4 to 14.
		Vector3 origin = new Vector3 (transform.position.x, transform.position.y, transform.position.z - deltaZ - rayCastLengthBackward);
		if (Physics.SphereCast (origin, rayCastRadius, Vector3.forward, out hit, rayCastLengthBackward + deltaZ + rayCastLengthForward, enemiesLayerMask)) {
			Hit (hit.collider);
		}
		lastZ = transform.position.z;
	}
	
	/// <summary>
	/// Returns the grid lane whose x/y point is closest. When that differs from the player's input
	/// lane, the input lane is kept if it is at most laneLockDecider farther away. Example: closest
	/// 0.5, input lane 1.2 and decider 1 give 0.7 &lt;= 1, so the input lane is chosen.
	/// </summary>
	private int LaneDecider () {
		float minDist = 100;
		// With an empty grid both distances stay 100, so the input lane is returned.
		int closestTarget = 4;
		float positionTargetDist = 100;
		int targetPos = pc.newInputPos;
		for (int cGrid = 0; cGrid < grid.Length; cGrid++) {
			float currentDist = Mathf.Sqrt (Mathf.Pow (grid [cGrid].position.x - transform.position.x, 2) + Mathf.Pow (grid [cGrid].position.y - transform.position.y, 2));
			// Using <= means that on equal distances the later grid index wins.
			if (currentDist <= minDist) {
				minDist = currentDist;
				closestTarget = cGrid;
			}
			if (targetPos == cGrid) {
				positionTargetDist = currentDist;
			}
		}
		if (closestTarget == targetPos) {
			return closestTarget;
		} else {
			float dist = positionTargetDist - minDist;
			if (dist <= laneLockDecider) {
				return (targetPos);
			} else {
				return (closestTarget);
			}
		}
	}

	/// <summary>
	/// Each frame the projectile moves a fraction laneLockSpeed of the remaining x/y offset. The
	/// target is read again every frame, so a moving grid point is followed. The loop stops once
	/// the offset is 0.01 or less.
	/// </summary>
	private IEnumerator LaneLock (int lane) {
		Vector2 targetPos = new Vector2 (grid [lane].position.x, grid [lane].position.y);
		Vector2 myPos = new Vector2 (transform.position.x, transform.position.y);
		Vector2 direction = targetPos - myPos;
		yield return null;
		while (direction.magnitude > 0.01f) {
			targetPos = new Vector2 (grid [lane].position.x, grid [lane].position.y);
			myPos = new Vector2 (transform.position.x, transform.position.y);
			direction = targetPos - myPos;
			transform.position = new Vector3 (myPos.x + direction.x * laneLockSpeed, myPos.y + direction.y * laneLockSpeed, transform.position.z);
			yield return null;
		}
		yield return null;
	}

	private void Hit (Collider col) {
		// hittedSomething stops a second enemy, or a second cast in the same frame, from taking
		// damage in one life.
		if (col.CompareTag ("Enemy") && !hittedSomething) {
			transform.position = col.transform.position + Vector3.back * 0.5f;
			hittedSomething = true;
			GameObject laserParticles = Instantiate (laserHitParticles, transform.position, Quaternion.identity);
			laserParticles.GetComponentInChildren <ParticleSystemRenderer> ().material = particleMat;
			// Parenting makes the particles move with the enemy. They are also listed in
			// stickedStuff and destroyed after 2 seconds.
			laserParticles.transform.parent = col.transform;
			Destroy (laserParticles, 2);
			Enemy currentEnemy = col.GetComponent <Enemy> ();
			currentEnemy.stickedStuff.Add (laserParticles.transform);
			currentEnemy.Hit (proyectileDamage);
			//Pool code
			StopAllCoroutines ();
			gameObject.SetActive (false);
		}
	}
}
