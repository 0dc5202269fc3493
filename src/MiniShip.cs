/*
 * Defines a serializable grouping of a transform with forward and backward line renderers. The
 * MiniShip component beside it declares no members.
 */
using UnityEngine;

[System.Serializable]
public struct MiniShipStruct
{
    public Transform transform;
    public LineRenderer lrForward;
    public LineRenderer lrBackward;

    /// <summary>
    /// Stores the three given references unchanged.
    /// </summary>
    public MiniShipStruct(Transform _transform, LineRenderer _lrForward, LineRenderer _lrBackward)
    {
        transform = _transform;
        lrForward = _lrForward;
        lrBackward = _lrBackward;
    }
}

public class MiniShip : MonoBehaviour
{

}
