/*
 * An enemy that takes damage only while its doors are open. Each beat1 event calls ToggleDoor,
 * which fires the open or close animation trigger half a beat interval later. The interval comes
 * from MetronomePro on the first life. Each spawn starts with the doors closed, schedules an
 * opening, and subscribes to the beat after 0.1 s.
 */
using UnityEngine;

public class EnemyAlternator : Enemy
{
    [Header("Enemy Alternator")]
    [SerializeField] private Animator anim;
    [HideInInspector] public bool doorIsOpen;

    double interval;

    public override void OnSpawn()
    {
        if (respawns > 0)
        {
            // A reused alternator drops any subscription of its last life; the beat one follows
            // below.
            GameManager.beat1 -= new Beat(ToggleDoor);
        }
        else if (respawns <= 0)
        {
            // Only the first life reads the interval; later lives keep the stored value.
            FindInterval();
        }
        doorIsOpen = false;
        // With doorIsOpen just cleared, this schedules OpenDoors.
        ToggleDoor();
        Invoke("SuscribeToBeat", .1f);
        base.OnSpawn();
    }

    private void FindInterval()
    {
        interval = FindObjectOfType<MetronomePro>().interval;
    }
    private void SuscribeToBeat()
    {
        GameManager.beat1 += new Beat(ToggleDoor);
    }

    private void DoorIsOpenTrue()
    {
        doorIsOpen = true;
    }

    private void DoorIsOpenFalse()
    {
        doorIsOpen = false;
    }
    // Animations called
    public void ToggleDoor()
    {
        if (doorIsOpen)
        {
            // With an interval of 0.5, the trigger fires 0.25 s after the beat.
            Invoke("CloseDoors", (float)interval / 2);
        }
        else
        {
            Invoke("OpenDoors", (float)interval / 2);
        }
    }

    private void OpenDoors()
    {
        anim.SetTrigger("OpenDoor");
    }

    private void CloseDoors()
    {
        anim.SetTrigger("CloseDoor");
    }

    public override void Hit(float damage)
    {
        // A hit while the doors are closed is ignored entirely, including the hit sound in
        // Enemy.Hit.
        if (doorIsOpen)
        {
            base.Hit(damage);
        }
    }

    public override void DestroySelf(bool byDestroyer)
    {
        GameManager.beat1 -= new Beat(ToggleDoor);
        base.DestroySelf(byDestroyer);
    }
}
