/*
 * Base for pooled enemies. OnSpawn sets the enemy up for each life: on reuse it restores health
 * and shield captured in Start, moves it along -z at a speed read from velocityCurve at its z
 * position (refreshed by a coroutine), and plays a flash tinted with enemyColor. DestroySelf is
 * guarded by the dead flag. It frees attached transforms and stops coroutines. Unless the
 * destroyer caused the death, it also spawns debris, plays the death sound and may add score. It
 * then removes the enemy from the spawner's currentEnemies and passes on to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : Ship, IPooleable
{
    [HideInInspector] public ScoreManager scoreManager;
    [HideInInspector] public EnemiesSpawner enemiesSpawner;
    [HideInInspector] public AnimationCurve velocityCurve;
    [HideInInspector] public List<Transform> stickedStuff;

    [SerializeField] protected GameObject enterParticles;
    [SerializeField] protected GameObject debrisPref;
    [SerializeField] protected GameObject explosionPref;
    public Color enemyColor;
    public bool addScore;
    public bool breakCombo;
    public int lane;
    public float damage;

    protected float initialHealth;
    protected float initialShield;
    /// <summary>
    /// Counts OnSpawn calls; while it is 0 the enemy is on its first life and keeps its configured
    /// health and shield.
    /// </summary>
    protected float respawns;

    /// <summary>
    /// Set when DestroySelf runs and cleared in OnSpawn, so a second DestroySelf call in the same
    /// life does nothing.
    /// </summary>
    protected bool dead;

    Rigidbody rb;

    public virtual void OnSpawn()
    {
        if (respawns > 0)
        {
            health = initialHealth;
            shield = initialShield;
        }
        rb = GetComponent<Rigidbody>();
        // Speed depends on depth: if velocityCurve gives 5 at z = 20, velocity becomes (0, 0, -5).
        rb.velocity = -Vector3.forward * velocityCurve.Evaluate(transform.position.z);
        StartCoroutine(UpdateVelocityCoroutine());
        dead = false;
        // Particles
        if (enterParticles != null)
        {
            GameObject flash = Instantiate(enterParticles, transform.position, Quaternion.identity);
            ParticleSystemRenderer flashRend = flash.GetComponent<ParticleSystemRenderer>();
            flashRend.material.color = enemyColor;
            flashRend.material.SetColor("_EmissionColor", enemyColor);
            Destroy(flash, 2f);
            // The material read through .material is this renderer's own instance, so it is
            // destroyed with the flash.
            Destroy(flashRend.material, 2f);
        }

        // This is the base class's Start, not Enemy.Start, so initialHealth and initialShield are
        // not recaptured on respawn.
        base.Start();
        respawns += 1;
    }

    public override void Start()
    {
        // Captured once so later lives can reset to these values in OnSpawn.
        initialHealth = health;
        initialShield = shield;
        base.Start();
    }
    IEnumerator UpdateVelocityCoroutine()
    {
        yield return null;
        rb.velocity = -Vector3.forward * velocityCurve.Evaluate(this.transform.position.z);

        // Runs until DestroySelf calls StopAllCoroutines, updating speed every 0.1 s as z changes.
        while (true)
        {
            rb.velocity = -Vector3.forward * velocityCurve.Evaluate(this.transform.position.z);
            yield return new WaitForSeconds(.1f);
        }

    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            col.GetComponent<PlayerShip>().Hit(damage);
            DestroySelf(false);
        }
    }

    public override void DestroySelf(bool byDestroyer)
    {
        if (!dead)
        {
            // Transforms parented to this enemy are detached, keeping their world position, so
            // they are not carried back into the pool; null entries are skipped.
            if (stickedStuff.Count > 0)
            {
                foreach (Transform stuff in stickedStuff)
                {
                    if (stuff != null)
                    {
                        stuff.SetParent(null, true);
                    }
                }
            }
            StopAllCoroutines();
            dead = true;

            // A destroyer death skips debris, sound and score, but the enemy is still removed from
            // the spawner's list below.
            if (!byDestroyer)
            {
                SpawnDebris();
                enemiesSpawner.sfxDeath();
                if (addScore)
                {
                    scoreManager.AddScore(true, transform);
                }
            }
            enemiesSpawner.currentEnemies.Remove(transform);
            base.DestroySelf(byDestroyer);
        }
    }
    public override void Hit(float damage)
    {
        enemiesSpawner.sfxHit();
        base.Hit(damage);
    }
    void SpawnDebris()
    {
        GameObject debris = null;
        GameObject explosion = null;
        if (debrisPref != null)
        {
            debris = Instantiate(debrisPref, transform.position, Quaternion.identity);
        }
        if (explosionPref != null)
        {
            explosion = Instantiate(explosionPref, transform.position, Quaternion.identity);
        }
        if (debris != null)
        {
            var rends = debris.GetComponentsInChildren<ParticleSystemRenderer>();
            foreach (ParticleSystemRenderer rend in rends)
            {
                // Every debris particle renderer takes the material of this enemy's first child
                // Renderer, so the debris matches the enemy's look.
                rend.material = GetComponentInChildren<Renderer>().material;
            }

        }
        if (debris != null)
        {
            Destroy(debris, 4f);
        }
        if (explosion != null)
        {
            Destroy(explosion, 4f);
        }
    }
}
