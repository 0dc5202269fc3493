/*
 * Keeps a static table of object queues keyed by prefab name and hands out instances from it.
 * CreatePool fills a queue with disabled copies. Spawn reuses the head of the queue when it is
 * inactive: it moves and enables it, notifies it through IPooleable, and puts it back at the tail.
 * Otherwise Spawn instantiates a new copy that joins the queue. OnSceneChange empties the table,
 * so later spawns rebuild their pools.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Keyed by prefab.name, so two different prefabs with the same name share one queue.
    /// </summary>
    public static Dictionary<string, Queue<GameObject>> poolDic = new Dictionary<string, Queue<GameObject>>();
    
    public static void OnSceneChange(Scene current, Scene next)
    {
        poolDic.Clear();
    }
    
    /// <summary>
    /// Returns the new instances, or null without creating anything when a pool with this name
    /// already exists; a size of zero or less registers an empty queue.
    /// </summary>
    public static List<GameObject> CreatePool(GameObject prefab, int stimatedSize)
    {
        if (!poolDic.ContainsKey(prefab.name))
        {
            Queue<GameObject> objectQueue = new Queue<GameObject>();
            List<GameObject> createdQueue = new List<GameObject>();

            for (int i = 0; i < stimatedSize; i++)
            {
                GameObject temp = Instantiate(prefab);
                temp.SetActive(false);
                objectQueue.Enqueue(temp);
                createdQueue.Add(temp);
            }

            poolDic.Add(prefab.name, objectQueue);
            
            return createdQueue;
        }
        return null;
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        if (poolDic.ContainsKey(prefab.name))
        {
            // The queue works as a ring: spawned objects go back to the tail. If the queue is empty
            // or its head is still active, every pooled object is assumed to be in use, so the pool
            // grows instead of reusing one.
            if (poolDic[prefab.name].Count > 0 && !poolDic[prefab.name].Peek().activeSelf)
            {
                GameObject temp = poolDic[prefab.name].Dequeue();
                temp.transform.position = position;
                temp.transform.rotation = rotation;
                temp.transform.parent = parent;
                temp.SetActive(true);
                
                IPooleable itemInherited = temp.GetComponent<IPooleable>();
                if (itemInherited != null)
                {
                    itemInherited.OnSpawn();
                }

                // Putting the object back at the tail keeps it tracked, and it is offered for
                // reuse again only after every other queued object has had its turn at the head.
                poolDic[prefab.name].Enqueue(temp);
                return temp;
            }
            else
            {
                GameObject temp = Instantiate(prefab, position, rotation, parent);
                
                IPooleable itemInherited = temp.GetComponent<IPooleable>();
                if (itemInherited != null)
                {
                    itemInherited.OnSpawn();
                }

                // The freshly made object also joins the queue, so the pool grows by one on each
                // spawn that finds no inactive head.
                poolDic[prefab.name].Enqueue(temp);
                return temp;
            }
        }
        else
        {
            // The new one-object pool holds an inactive copy, so the recursive call takes the
            // reuse branch and returns that copy.
            CreatePool(prefab, 1);
            return Spawn(prefab, position, rotation, parent);
        }
    }

}
