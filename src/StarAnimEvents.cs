/*
 * Plays a particle system assigned in the Inspector when ParticleBurst is called, and exposes a
 * public lit flag.
 */
using UnityEngine;

public class StarAnimEvents : MonoBehaviour {

	[SerializeField]
	ParticleSystem partySystem;

	public bool lit;

	public void ParticleBurst () {
		partySystem.Play();
	}
}
