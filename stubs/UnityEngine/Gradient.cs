// Stand-in for UnityEngine's Gradient (engine stub for the headless build): the scripts hand gradients on to
// trails and never read their keys, so it holds none.
namespace UnityEngine
{
    [System.Serializable]
    public class Gradient { }
}
