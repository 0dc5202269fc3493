/*
 * Builds one particle system per material listed in the current level. The prefab's emission rate
 * is divided among them and scaled by the level's cave speed. Later calls toggle emission on, or
 * set the z velocity of, every ParticleSystem under this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CaveParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem particleSystemPrefab;
    [SerializeField] private List<Material> particleMats;

    private void Start()
    {
		// Example: a prefab rate of 30 with 3 materials and caveSpeed 2 gives 30 / 3 * 2 * 1.5 =
		// 30 per system.
		float emission = particleSystemPrefab.emission.rateOverTime.constant;
        emission /= GameManager.actualLevel.caveParticles.Count;
        emission *= (GameManager.actualLevel.caveSpeed * 1.5f);
        bool first = true;
        foreach (int mat in GameManager.actualLevel.caveParticles)
        {
            // The first material reuses the referenced system, and each later one is a clone
            // parented to this transform.
            ParticleSystem temp = particleSystemPrefab;
            if (!first)
            {
                temp = Instantiate(particleSystemPrefab, transform);
            }
            temp.GetComponent<ParticleSystemRenderer>().material = particleMats[mat];
            ParticleSystem.EmissionModule em = temp.emission;
            em.rateOverTime = emission;
            first = false;
        }
    }

    public void SetEmission(bool set)
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = set;
        }
    }

    public void SetParticleSpeed(float velocity)
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.VelocityOverLifetimeModule vo = ps.velocityOverLifetime;
            // Negated so particles travel toward -z, the same direction the caves move.
            vo.zMultiplier = velocity * -1;
        }
    }
}
