/*
 * Spins the object about its Y axis. SpinToWin jumps to twenty times the base speed, which then
 * falls linearly back to the base speed over 1.25 seconds; for example, a base of 10 starts at 200
 * and drops by 152 per second.
 */
using UnityEngine;

public class ShipRotation : MonoBehaviour
{
    [SerializeField] float rotSpeed = 0;

    float currentSpeed;
    float factor;
    
    void Update()
    {
        transform.Rotate(new Vector3(0, currentSpeed * Time.deltaTime, 0));
        if(currentSpeed > rotSpeed)
        {
            currentSpeed -= factor * Time.deltaTime;
        }
        if(currentSpeed < rotSpeed)
        {
            currentSpeed = rotSpeed;
        }
    }

    public void SpinToWin()
    {
        currentSpeed = rotSpeed * 20;
        factor = (currentSpeed - rotSpeed) / 1.25f;
    }
}
