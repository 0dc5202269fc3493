/*
 * Spawns an endless chain of pooled cave segments at this position, each moving toward -z at the
 * level's caveSpeed. Start creates 4-instance pools for the level's cave types. Spawner then waits
 * out the intro and enters a loop. Each pass spawns the queued segment, peeks at the one after it,
 * queues a new random one, and waits until the gap closes, so segments meet edge to edge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaveSpawner : MonoBehaviour
{
    [SerializeField] private IntroStuff introStuff;
    [SerializeField] private Transform asteroidLastFakeCave;
    [SerializeField] private CaveParticles caveParticles;

    /// <summary>
    /// Indexed by the values in the level's caveTypes. caveTypesLenths must hold the length for the
    /// same index.
    /// </summary>
    public List<Transform> caveTypes = new List<Transform>();
    public List<float> caveTypesLenths = new List<float>();
    private float spawnDelay;

    private List<Transform> currentCaveTypes = new List<Transform>();

    private void Start()
    {
        caveParticles.SetParticleSpeed(GameManager.actualLevel.caveSpeed);
        foreach (int type in GameManager.actualLevel.caveTypes)
        {
            currentCaveTypes.Add(caveTypes[type]);
        }
        foreach (int id in GameManager.actualLevel.caveTypes)
        {
            ObjectPooler.CreatePool(caveTypes[id].gameObject, 4);
        }
        StartCoroutine(Spawner());
    }

    private IEnumerator Spawner()
    {
        // Uses scaled time, unlike the realtime waits used for captions.
        yield return new WaitForSeconds(3);
        float spacer = 10;
		// Waits until the last intro asteroid has come within the remainder plus 10 units of the
		// spawner; it does not wait while the intro animation has not started.
		while (asteroidLastFakeCave.position.z > transform.position.z - introStuff.remainder - spacer && introStuff.asterioidAnimStarted) 
			{
				yield return null;
			}

        // Keeping two entries queued means the next segment is known before the wait is computed.
        Queue<int> queue = new Queue<int>();
        queue.Enqueue(RandomCave());
        queue.Enqueue(RandomCave());

        while (true)
        {
            int current = queue.Dequeue();
            float currentCaveWidth = caveTypesLenths[current];
            SpawnCave(caveTypes[current]);
            int next = queue.Peek();
            float nextCaveWidth = caveTypesLenths[next];
            queue.Enqueue(RandomCave());
            // The centres are spaced by half of each length. For example, lengths 20 and 10 at
            // speed 5 wait (10 + 5) / 5 = 3 seconds.
            yield return new WaitForSeconds(((currentCaveWidth / 2) + (nextCaveWidth / 2)) / GameManager.actualLevel.caveSpeed);
        }
    }

    private void SpawnCave(Transform cave)
    {
        Transform inst = ObjectPooler.Spawn(cave.gameObject, transform.position, Quaternion.identity, null).transform;
        inst.GetComponent<Rigidbody>().velocity = Vector3.back * GameManager.actualLevel.caveSpeed;
        // Each segment gets a random roll about z, which varies the look of repeated types.
        inst.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
    }

    public int RandomCave()
    {
        // With a single type the random draw is skipped. An empty list makes index 0 throw.
        if (GameManager.actualLevel.caveTypes.Count > 1)
        {
            return GameManager.actualLevel.caveTypes[UnityEngine.Random.Range(0, GameManager.actualLevel.caveTypes.Count)];
        }
        return (GameManager.actualLevel.caveTypes[0]);
    }
}
