/*
 * Base ship where shield absorbs damage before health. Start marks a zero shield as already
 * broken, Hit subtracts damage from whichever pool is active, and falling to zero health
 * deactivates the object.
 */
using UnityEngine;

public abstract class Ship : MonoBehaviour {

	[Header ("Ship Class")]
	public float health;
	public float shield;
	public Transform shieldVisual;

	protected PlayerController playerController;

	protected bool shieldBroken;

	public virtual void Start () {
		playerController = FindObjectOfType <PlayerController> ();
		if (shield == 0) {
			shieldBroken = true;
		} else {
			shieldBroken = false;
		}
	}

	/// <summary>
	/// Example: shield 5 hit for 8 drops to 0 and breaks, and the excess 3 is not passed to health.
	/// The next hit of 8 takes 8 from health.
	/// </summary>
	public virtual void Hit (float damage) {
		shield -= damage;
		if ((shield <= 0) && (!shieldBroken)) {
			shield = 0;
			shieldBroken = true;
			if (shieldVisual != null) {
				DestroyShield ();
			}
		} else if (shieldBroken) {
			health -= damage;
			if (health <= 0) {
				DestroySelf (false);
			}
		}
	}

	public virtual void DestroyShield () {
		shieldBroken = true;
		Destroy (shieldVisual.gameObject);
	}

	public virtual void DestroySelf (bool byDestroyer) {
        gameObject.SetActive(false);
    }
}
