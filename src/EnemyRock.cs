/*
 * Spawns a rock enemy with a random orientation: each axis gets a multiple of 90 degrees.
 */
using UnityEngine;

public class EnemyRock : Enemy
{
    [HeaderAttribute("Rock Class")]
    [SerializeField] private Transform rotationTransform;

    public override void OnSpawn()
    {
        // Integer Random.Range excludes the upper bound, so each value lies in -3 to 2, which
        // gives -270 to 180 degrees.
        int dirX = Random.Range(-3, 3);
        int dirY = Random.Range(-3, 3);
        int dirZ = Random.Range(-3, 3);

        rotationTransform.rotation = Quaternion.Euler(90 * dirX, 90 * dirY, 90 * dirZ);

        base.OnSpawn();
    }

    public override void Start ()
	{
        base.Start();
	}
}
