using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns each pulse of the level on its beat tick, shows warning particles one tick ahead, and
/// ends the level after the last pulse once every live enemy is gone.
/// </summary>
public class EnemiesSpawner : MonoBehaviour{

    [Header("Dependencies")]
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private GameObject preSpawnParticles;
    [SerializeField] private GameSceneSFX sfx;
    [SerializeField] private MetronomePro metronomePro;
    [SerializeField] private GameObject trackerPrefab;
    [SerializeField] private LayerMask enemiesLayerMask;

    [Header("Lists")]
    public Transform[] grid;
    public Transform[] enemyTypes;
    public Enemy[] enemyTypeScripts;

    [Header("Play Lists")]
    public List<Transform> currentEnemies = new List<Transform>();
    public List<Transform> currentTrackers = new List<Transform>();
    // Dificultad
    public Vector2[] enemyVelocityEasy = new Vector2[2];
    public Vector2[] enemyVelocityMedium = new Vector2[2];
    public Vector2[] enemyVelocityHard = new Vector2[2];
    // Internal
    private Vector2[] enemyVelocity = new Vector2[2];
    private float initialDelay;
    private int tickCount;
    private int nextSpawnTick;
    private int pulseListCounter;
    private List<GameObject> activePreSpawnParticles = new List<GameObject>();
    private Color[] enemyTypeColors;


    void Start() {
        pulseListCounter = 0;
        tickCount = 0;
        // Reads pulse 0 without a check, so a level needs at least one pulse.
        nextSpawnTick = GameManager.actualLevel.pulseList[0].spawnTick;
        GameManager.beat1 += TickCounter;
        //Spawn de enemigos
        //Setear las velocidades según la dificultad
        if (GameManager.actualLevel.difficulty == LevelDifficulty._easy) 
        {
            enemyVelocity[0] = new Vector2(enemyVelocityEasy[0].x, enemyVelocityEasy[0].y);
            enemyVelocity[1] = new Vector2(enemyVelocityEasy[1].x, enemyVelocityEasy[1].y);
        }
        else if (GameManager.actualLevel.difficulty == LevelDifficulty._medium) 
        {
            enemyVelocity[0] = new Vector2(enemyVelocityMedium[0].x, enemyVelocityMedium[0].y);
            enemyVelocity[1] = new Vector2(enemyVelocityMedium[1].x, enemyVelocityMedium[1].y);
        }
        else if (GameManager.actualLevel.difficulty == LevelDifficulty._hard)
        {
            enemyVelocity[0] = new Vector2(enemyVelocityHard[0].x, enemyVelocityHard[0].y);
            enemyVelocity[1] = new Vector2(enemyVelocityHard[1].x, enemyVelocityHard[1].y);
        }

        // Colours are cached per type so the warning particles can be tinted without reading
        // prefabs every beat.
        enemyTypeColors = new Color[enemyTypes.Length];

        for (int i = 0; i < enemyTypes.Length; i++)
        {
            enemyTypeColors[i] = enemyTypes[i].GetComponent<Enemy>().enemyColor;
        }
    }

    /// <summary>
    /// Returns one (lane, z) pair per live enemy, in spawn order.
    /// </summary>
    public List<Vector2> EnemyLanesAndPos()
    {
        List<Vector2> realTimeLanes = new List<Vector2>();

        foreach(Transform enemy in currentEnemies)
        {
            Enemy auxEnemy = enemy.GetComponent<Enemy>();
            realTimeLanes.Add(new Vector2(auxEnemy.lane, enemy.position.z));
        }
        return realTimeLanes;
    }

    private void TickCounter()
    {
        //Fijarse si es hora de spawnear
        if (tickCount == nextSpawnTick)
        {
            List<Transform> enemiesSpawned = SpawnEnemies(GameManager.actualLevel.pulseList[pulseListCounter]);
            currentTrackers.Add(SpawnTracker(enemiesSpawned));

            pulseListCounter++;

            //Masomenos lo mismo que dentro de la corutina, no deberian
            //spawnearse partículas PreSpawn si el nivel terminó.
            if(pulseListCounter >= GameManager.actualLevel.pulseList.Count)
            {
                // Unsubscribing first stops further ticks, so later beat1 calls fired by
                // LevelClearCall do not re-enter this method.
                GameManager.beat1 -= TickCounter;
                PreSpawnParticlesCheck(true);
                GameManager.gameIsOver = true;
                // The level is only cleared after the coroutine sees the enemy list empty.
                StartCoroutine(LevelClearCall());
            }
            else
            {
                //Actualizar la nextSpawnTick ya que existen más pulsos
                nextSpawnTick = GameManager.actualLevel.pulseList[pulseListCounter].spawnTick;
                PreSpawnParticlesCheck(true);
            }            
        }

        // Warning particles show one tick before the spawn; with the next spawn at tick 8 they
        // appear on tick 7.
        if (tickCount+1 == nextSpawnTick)
        {
            PreSpawnParticlesCheck();
        }

        tickCount++;
    }    

    public void TrackingSetActive(bool active)
    {
        foreach (Transform tracker in currentTrackers)
        {
            tracker.GetComponent<EnemyTracker>().track = active;
        }
    }

    /// <summary>
    /// After the last pulse, keeps firing beats on the metronome interval so beat-driven enemies
    /// keep acting until all are gone.
    /// </summary>
    IEnumerator LevelClearCall()
    {
        // Waits a frame so this starts after the current beat callback has finished.
        yield return null;

        int currentExtraShoot = 0;
        //Hasta que los enemigos existentes sean matados, seguir llamando
        //a los beats cada intervalo del metrónomo
        while (currentEnemies.Count > 0)
        {
            currentExtraShoot++;

            yield return new WaitForSeconds((float)metronomePro.interval);

            Debug.Log("Disparo extra en: " + Time.time);

            if (GameManager.beat1 != null) { GameManager.beat1.Invoke(); }
            // beat2 and beat2alt alternate: even counts fire beat2, odd counts fire beat2alt.
            if (currentExtraShoot % 2 == 0)
            { 
                if(GameManager.beat2 != null) { GameManager.beat2.Invoke(); } 
            }
            else
            { 
                if(GameManager.beat2alt != null) { GameManager.beat2alt.Invoke(); } 
            }

            yield return null;
        }

        //Esto va a ser una verificación en si el nivel finalizó realmente
        if (!PlayerController.playerIsDead) 
        {
            Debug.Log("EnemySpawner level cleared call");
            scoreManager.PublicLevelCleared(4f);
        }
        else
        {
            Debug.Log("EnemySpawner level cleared but player dead");
        }

    }


    /// <summary>
    /// Each ppt is (lane, type), both 1-based; type 0 or above the type count is skipped, so the
    /// warning particle is the only mark of that slot.
    /// </summary>
    private List<Transform>  SpawnEnemies(Pulse current){

        List<Transform> enemiesSpawned = new List<Transform>();

        foreach (Vector2 ppt in current.pptList)
        {
            if (ppt[1] != 0 && ppt[1] <= enemyTypes.Length)
            {
                //Declarar lane y posicion a spawnear
                int lane = Mathf.FloorToInt(ppt[0]);
                int type = Mathf.FloorToInt(ppt[1]);
                // Lane is not range-checked; it must be 1 to grid.Length.
                Vector3 spawnPos = new Vector3(grid[lane - 1].position.x, grid[lane - 1].position.y, grid[lane - 1].position.z);

                //Instanciar enemigo
                GameObject auxEnemy = ObjectPooler.Spawn(enemyTypes[type - 1].gameObject, spawnPos, Quaternion.Euler(0, 0, 0));

                //Asignar valores al script del enemigo --> Ahora podemos hacerlo desde aqui pues son 2 scripts en uno solo
                Enemy auxEnemyScript = auxEnemy.GetComponent<Enemy>();
                auxEnemyScript.scoreManager = scoreManager;
                auxEnemyScript.enemiesSpawner = this;
                auxEnemyScript.lane = lane;
                //Velocidad mediante animCurve
                auxEnemyScript.velocityCurve.AddKey(enemyVelocity[0].x, enemyVelocity[0].y);
                auxEnemyScript.velocityCurve.AddKey(enemyVelocity[1].x, enemyVelocity[1].y);

                //A la lista de enemigos actuales nuevo
                currentEnemies.Add(auxEnemy.transform);
                enemiesSpawned.Add(auxEnemy.transform);
            }
        }
        return enemiesSpawned;
    }

    /// <summary>
    /// One tracker follows all enemies of a pulse from the centre lane, grid[4], so the grid needs
    /// at least five entries.
    /// </summary>
    private Transform SpawnTracker(List<Transform> enemiesToTrack)
    {
        //Creo que el tracker siempre debería de crearse en la lane central
        Vector3 spawnPos = new Vector3(grid[4].position.x, grid[4].position.y + 0.25f, grid[4].position.z);

        //Instanciar
        GameObject auxTracker = ObjectPooler.Spawn(trackerPrefab, spawnPos, Quaternion.Euler(0, 0, 0));

        //Setear valores
        EnemyTracker auxTrackerScript = auxTracker.GetComponent<EnemyTracker>();
        auxTrackerScript.velocityCurve.AddKey(enemyVelocity[0].x, enemyVelocity[0].y);
        auxTrackerScript.velocityCurve.AddKey(enemyVelocity[1].x, enemyVelocity[1].y);
        auxTrackerScript.beenTracked = enemiesToTrack;
        auxTrackerScript.raycastCheck = false;

        // Tracking is on only when the stored preference is the exact string "true".
        if(PlayerPrefs.GetString("depthPerception") == "true")
        {
            auxTrackerScript.track = true;
        }
        else
        {
            auxTrackerScript.track = false;
        }

        // Para no usar raycast mientras que en la lista de enemigos no hay ninguno que se separe,
        // pues de esta forma se evitan errores de detección incorrectos por las partículas de la estela del enemigo
        foreach (Transform enemy in enemiesToTrack)
        {
            if (enemy.GetComponent<EnemySplitter>() != null)
            {
                auxTrackerScript.raycastCheck = true;
                break;
            }
        }

        //Retornar tracker
        return auxTracker.transform;
    }

    /// <summary>
    /// Sends the two halves of a split enemy to two different free lanes; nothing spawns if either
    /// prefab is null or fewer than two lanes are free.
    /// </summary>
    public void SpawnSpliterDuplicates(GameObject left, GameObject right, Transform origin)
    {
        //When the enemy is destroyed, this spawn method will be called
        //2 enemies must be spawned in a random lane, but both must be different lanes
        Debug.Log("Detecting enemies before splitting");

        if(left != null && right != null)
        {
            List<int> lanes = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

            // The box is centred on the middle lane at the origin's depth, so only enemies near
            // that row block lanes.
            Collider[] lastEnemies = Physics.OverlapBox(new Vector3(grid[4].position.x, grid[4].position.y, origin.position.z), new Vector3(1.5f, 1.5f, 1), Quaternion.identity, enemiesLayerMask);

            //If there are already enemies in the check zone, get their lanes and remove from list the list of possible spawns
            if(lastEnemies.Length > 0)
            {
                foreach (Collider col in lastEnemies)
                {
                    // Every collider in the enemies layer must carry Enemy, or this throws.
                    lanes.Remove(col.GetComponent<Enemy>().lane);
                }
            }

            if (lanes.Count >= 2)
            {
                //Random pick from first lane and remove it to pick the other one
                int randMinus1 = Random.Range(0, lanes.Count);
                int finalLane1 = lanes[randMinus1];
                // Removing the first pick guarantees the second lane differs.
                lanes.Remove(finalLane1);

                //Random pick from second lane to get the other free lane
                randMinus1 = Random.Range(0, lanes.Count);
                int finalLane2 = lanes[randMinus1];

                //Limpiar lista
                lanes.Clear();

                GameObject duplicate1 = ObjectPooler.Spawn(left, origin.position, Quaternion.identity);
                GameObject duplicate2 = ObjectPooler.Spawn(right, origin.position, Quaternion.identity);

                Enemy enemy1 = duplicate1.GetComponent<Enemy>();
                Enemy enemy2 = duplicate2.GetComponent<Enemy>();

                enemy1.scoreManager = scoreManager;
                enemy1.enemiesSpawner = this;

                enemy2.scoreManager = scoreManager;
                enemy2.enemiesSpawner = this;

                //Explicitly setting target lane for duplecates
                EnemySplitter_Duplicate auxSplitterScript1 = duplicate1.GetComponent<EnemySplitter_Duplicate>();
                auxSplitterScript1.target = new Vector3(grid[finalLane1 - 1].position.x, grid[finalLane1 - 1].position.y, 0);

                EnemySplitter_Duplicate auxSplitterScript2 = duplicate2.GetComponent<EnemySplitter_Duplicate>();
                auxSplitterScript2.target = new Vector3(grid[finalLane2 - 1].position.x, grid[finalLane2 - 1].position.y, 0);

                enemy1.lane = finalLane1;
                enemy2.lane = finalLane2;
                //Velocity is handled by an animationCurve instead of a simple float, so now we set some points of the 
                //animcurve based of the easy/medium/hard vector2 settings
                enemy1.velocityCurve.AddKey(enemyVelocity[0].x, enemyVelocity[0].y);
                enemy1.velocityCurve.AddKey(enemyVelocity[1].x, enemyVelocity[1].y);

                enemy2.velocityCurve.AddKey(enemyVelocity[0].x, enemyVelocity[0].y);
                enemy2.velocityCurve.AddKey(enemyVelocity[1].x, enemyVelocity[1].y);

                //Añadir enemigos spawneados a la currentEnemyList
                currentEnemies.Add(duplicate1.transform);
                currentEnemies.Add(duplicate2.transform);
            }
        } 
    }

    public void PreSpawnParticlesCheck()
    {
        PreSpawnParticlesCheck(false);
    }

    /// <summary>
    /// Always clears the previous warnings; with onlyClear false it then spawns warnings for the
    /// pulse at pulseListCounter.
    /// </summary>
    public void PreSpawnParticlesCheck(bool onlyClear)
    {
        //Detectar la cantidad de partículas anteriores activas y destruirlas
        if (activePreSpawnParticles.Count > 0)
        {
            foreach (GameObject go in activePreSpawnParticles)
            {
                // The short delay leaves them in place until after this frame.
                Destroy(go, 0.01f);
            }  
            activePreSpawnParticles.Clear();
        }

        if (!onlyClear)
        {
            Pulse auxPulse = GameManager.actualLevel.pulseList[pulseListCounter];

            foreach (Vector2 ppt in auxPulse.pptList)
            {
                GameObject auxParticles = Instantiate(preSpawnParticles, grid[Mathf.FloorToInt(ppt.x - 1)].position, Quaternion.Euler(0, 90, 0));
                ParticleSystem auxParticleSystem = auxParticles.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule psmain = auxParticleSystem.main;

                // Type 0 or above the type count spawns nothing (see SpawnEnemies): its warning
                // keeps the default colour.
                if (ppt.y >= 1 && ppt.y <= enemyTypeColors.Length) { psmain.startColor = enemyTypeColors[(Mathf.FloorToInt(ppt.y - 1))]; }

                auxParticleSystem.Clear();
                // Pre-simulating a full duration makes the warning appear fully formed at once.
                auxParticleSystem.Simulate(psmain.duration);
                auxParticleSystem.Play();

                activePreSpawnParticles.Add(auxParticles);
            }
        }
    }

    /// <summary>
    /// Stops spawning and disables every live enemy; the list itself is not emptied.
    /// </summary>
    public void UnsuscribeAndKillAll()
    {
        //No spawnear más
        GameManager.beat1 -= TickCounter;
        PreSpawnParticlesCheck(true);
        GameManager.gameIsOver = true;

        //Matar enemigos restantes
        foreach(Transform enemy in currentEnemies)
        {
            enemy.gameObject.SetActive(false);
        }
    }

    public void sfxHit()
    {
        sfx.HitSound();
    }
    public void sfxDeath()
    {
        sfx.EnemyDeathSound();
    }
    public void sfxBeep()
    {
        sfx.ExploderBeep();
    }
    public void sfxExplode()
    {
        sfx.ExploderExplosion();
    }
}
