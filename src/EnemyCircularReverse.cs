/*
 * Moves the circular enemy around the cycle 1→4→7→8→9→6→3→2→1, firing one animation trigger per
 * step. Steps 1→4 and 4→7 fire upRot, 7→8 and 8→9 fire rRot, 9→6 and 6→3 fire dwnRot, and 3→2 and
 * 2→1 fire lRot. The preview uses the same cycle, so it always shows the lane the next move will
 * take.
 */
using UnityEngine;

public class EnemyCircularReverse : EnemyCircular
{
    public override void UpdateMainLane()
    {
        switch (lane)
        {
            case 1:
                lane = 4;
                anim.SetTrigger("upRot");
                break;
            case 4:
                lane = 7;
                anim.SetTrigger("upRot");
                break;
            case 7:
                lane = 8;
                anim.SetTrigger("rRot");
                break;
            case 8:
                lane = 9;
                anim.SetTrigger("rRot");
                break;
            case 9:
                lane = 6;
                anim.SetTrigger("dwnRot");
                break;
            case 6:
                lane = 3;
                anim.SetTrigger("dwnRot");
                break;
            case 3:
                lane = 2;
                anim.SetTrigger("lRot");
                break;
            case 2:
                lane = 1;
                anim.SetTrigger("lRot");
                break;

            // Any lane outside the cycle jumps to lane 1 with dwnRot.
            default:
                lane = 1;
                anim.SetTrigger("dwnRot");
                break;
        }
    }
    /// <summary>
    /// This must give the same next lane as UpdateMainLane, because CheckPreviewLane only tests the
    /// previewed spot. A mismatch would move the enemy into a lane that was never checked.
    /// </summary>
    public override void UpdatePreviewLane()
    {
        switch (lane)
        {
            case 1:
                previewLane = 4;
                break;
            case 4:
                previewLane = 7;
                break;
            case 7:
                previewLane = 8;
                break;
            case 8:
                previewLane = 9;
                break;
            case 9:
                previewLane = 6;
                break;
            case 6:
                previewLane = 3;
                break;
            case 3:
                previewLane = 2;
                break;
            case 2:
                previewLane = 1;
                break;
            default:
                previewLane = 1;
                break;

        }
    }
}
