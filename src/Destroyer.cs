/*
 * Trigger volume that, on contact, deactivates caves and removes enemies or energy-orb
 * projectiles, as chosen by the inspector flags. Start fills in missing ScoreManager and
 * EnemiesSpawner references by searching the scene, while HUD comes only from the inspector. When
 * givePoints is off, a removed object whose breakCombo is set resets the combo through
 * ScoreManager.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour {

    [Header("Dependencies")]
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private EnemiesSpawner enemiesSpawner;
    [SerializeField] private HUDManager HUD;

    [Header("What to kill?")]
    public bool caves;
    public bool enemies;
    public bool bullets;

    [Space(20)]
    public bool givePoints;

    private void Start()
    {
        // FindObjectOfType takes the first active instance in the scene, so an assigned reference
        // always takes precedence.
        if (scoreManager == null)
        {
            scoreManager = FindObjectOfType<ScoreManager>();
        }

        if (enemiesSpawner == null)
        {
            enemiesSpawner = FindObjectOfType<EnemiesSpawner>();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (caves && col.CompareTag("Cave")) //Destruir cuevas
        {
            col.gameObject.SetActive(false);
        }

        if (enemies && col.CompareTag("Enemy")) //Destruir enemigos
        {
            var auxEnemy = col.GetComponent<Enemy>();

            if (givePoints) { auxEnemy.DestroySelf(false); }
            else
            {
                auxEnemy.DestroySelf(true);

                if (auxEnemy.breakCombo)
                {
                    // After game over the HUD is not told about the missed lane, but the combo is
                    // still reset.
                    if (!scoreManager.gameOver) { HUD.EnemyMissed(auxEnemy.lane); } 
                    scoreManager.ResetCombo();
                }
            }
        }
        else if (bullets && col.name.Contains("Orb")) //Destruir el proyectil-enemigo orbe de energia
        {
            // Orbs are matched by a name containing "Orb", not by tag. This else follows the enemy
            // test, so an Enemy-tagged collider handled above never reaches it. A match without
            // EnemyEnergyOrb is ignored.
            var auxEnergyOrb = col.GetComponent<EnemyEnergyOrb>();
            if (auxEnergyOrb != null)
            {
                if (givePoints) { auxEnergyOrb.DestroySelf(false); }
                else
                {
                    auxEnergyOrb.DestroySelf(true);

                    if (auxEnergyOrb.breakCombo)
                    {
                        if (!scoreManager.gameOver) { HUD.EnemyMissed(auxEnergyOrb.lane); }
                        scoreManager.ResetCombo();
                    }
                }
            }
        }
    }
}
