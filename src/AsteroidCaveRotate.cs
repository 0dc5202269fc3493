using UnityEngine;

public class AsteroidCaveRotate : MonoBehaviour
{
    private Vector3 rotateMultipliers;
    private float speed;

    // Start is called before the first frame update
    void Start()
    {
        speed = 10f;
        // Each axis spins at 1 to 20 degrees per second (0.1 to 2 times a speed of 10). The rate
        // is picked once per rock.
        rotateMultipliers = new Vector3(Random.Range(0.1f, 2f), Random.Range(0.1f, 2f), Random.Range(0.1f, 2f));
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotateMultipliers * speed * Time.deltaTime);
    }
}
